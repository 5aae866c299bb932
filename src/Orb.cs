/*
 * Drives one game piece that shows a character label and up to five dots. Start tints the body by
 * its character, spawns the label from the aTextSprite prefab and records originalColor;
 * UpdateMultiplier rebuilds the dots to match multiplier. Each FixedUpdate then runs whichever
 * flag-driven blocks are set: message fades, radial floats between rings, eased moves after
 * solving or reuse, fades out and in, and a chained title sequence in which only the first set
 * stage acts. Finished phases end by destroying the object, leaving ring.orbs, writing
 * GameScene.gs.state or calling GameScene.gs.TitleEnding.
 */
using System.Collections.Generic;
using UnityEngine;

public class Orb : MonoBehaviour {
	/// <summary>
	/// Static, so every orb shares it: it is the per-step progress of the title stages. At 0.5,
	/// anim1–anim3, anim5, anim7 and anim7r take two FixedUpdate steps, and anim0, anim4 and anim6
	/// take four.
	/// </summary>
	public static float TITLE_SPEED = 0.5f;

	public char actualChr;
	public char semiChr;
	public char chr;
	public TextSprite aTextSprite;
	public Dot aDot;
	/// <summary>
	/// UpdateMultiplier creates and destroys these, so each is null when multiplier is below its
	/// number; every fade checks for null before touching one.
	/// </summary>
	public Dot dot1;
	public Dot dot2;
	public Dot dot3;
	public Dot dot4;
	public Dot dot5;

	public TextSprite textSprite;
	public Ring ring;
	/// <summary>
	/// Each flag moves the orb 0.1 per physics step straight away from or toward the world origin
	/// until its radius test passes, then hands the orb back to physics.
	/// </summary>
	public bool floatingToRing1, floatingToRing0, floatingDownToNewRing, floatingUpToNewRing;
	public string str = string.Empty;
	public string partOfWord = string.Empty;
	public bool solved;
	public bool correct;
	/// <summary>
	/// The solved block eases toward both targets; reuse eases toward targetLocalScale only.
	/// </summary>
	public Vector3 targetLocalPosition;
	public Vector3 targetLocalScale;
	public bool phasingOut;
	public bool phasingIn;
	public bool reuse;
	/// <summary>
	/// Either flag starts the final fade that destroys the object; fallComplete also makes it drop.
	/// </summary>
	public bool phasingOutComplete;
	public bool fallComplete;
	public Color originalColor;
	/// <summary>
	/// Endpoints for the solved-and-correct phase-out, where the label's alpha weights the start
	/// against the target.
	/// </summary>
	public Vector3 phasingOutStartPosition;
	public Vector3 phasingOutTargetPosition;
	public Vector3 phasingOutStartScale;
	public Vector3 phasingOutTargetScale;

	/// <summary>
	/// Progress from 0 to 1 of the current title stage, reset to 0 between stages; a value of 0
	/// also marks a stage's first step.
	/// </summary>
	float animPct;
	public bool secondaryTitle;
	public bool anim0, anim1, anim2, anim3, anim4, anim5, anim6, anim7, anim7r;
	/// <summary>
	/// animXs is the position captured at a stage's first step; each animNe is that stage's total
	/// offset, and a zero offset leaves the position alone.
	/// </summary>
	public Vector3 animXs, anim1e, anim2e, anim3e, anim4e, anim5e, anim6e, anim7e;

	/// <summary>
	/// Number of dots UpdateMultiplier keeps; 0 removes them all.
	/// </summary>
	public int multiplier = 1;
	/// <summary>
	/// Message progress: 0–100 fades in, 100–500 holds, 500–600 fades out, and past 600 the object
	/// is destroyed; a negative start delays the fade-in.
	/// </summary>
	public float messageIdx;
	/// <summary>
	/// Body color that a non-background message fades from and back to.
	/// </summary>
	public Color messageFadedColor;
	public bool isMessage, isMessageBg;

	void Start () {
		// The label defaults to chr; a semiChr other than (char)0 replaces it.
		string s = string.Empty + chr;
		if (semiChr != (char)0) {
			s = string.Empty + semiChr; 
		}

		// Label scale factor; the two multiplier tiles shrink their label to 0.75.
		float z = 1f;
		if (chr == '\u2605') {
		} else if (chr == '\u2681') {
			chr = '⚁';
			s = "×2";
			z = 0.75f;
			Color c = GetComponent<Renderer>().material.color;
			c.b = 0.5f;
			c.g = 0.2f;
			GetComponent<Renderer>().material.color = c;
			// Multiplier tiles start with no dots: multiplier 0 makes UpdateMultiplier destroy any
			// dots already assigned.
			multiplier = 0;
			UpdateMultiplier();
		} else if (chr == '\u2682') {
			s = "×3";
			z = 0.75f;
			Color c = GetComponent<Renderer>().material.color;
			c.b = 0.5f;
			c.g = 0.2f;
			GetComponent<Renderer>().material.color = c;
			multiplier = 0;
			UpdateMultiplier();
		} else {
			// Any other tile whose actualChr is not an uppercase ASCII letter is tinted mid grey;
			// letters keep their material color.
			if (actualChr >= 'A' && actualChr <= 'Z') {
			} else {
				Color c = GetComponent<Renderer>().material.color;
				c.r = 0.5f;
				c.b = 0.5f;
				c.g = 0.5f;
				GetComponent<Renderer>().material.color = c;
			}
		}

		// The label is a fresh copy of the aTextSprite prefab, parented to this orb and offset −1
		// on local z.
		textSprite = Instantiate(aTextSprite);
		textSprite.transform.parent = transform;
		textSprite.transform.localPosition = new Vector3(0, 0, -1f);
		textSprite.GetComponentInChildren<TextSprite>().Text = s;
		// The scale factor is z·(1 + 3·sx)/4, where sx is the orb's x scale: sx 1 gives z, and sx
		// 0.5 gives 0.625·z.
		textSprite.transform.localScale = textSprite.transform.localScale * z * (1f + 3f * transform.localScale.x) / 4f;

		// Captured after the tint above, so reuse eases back to the tinted color; the
		// three-argument Color sets alpha to 1.
		originalColor = new Color(GetComponent<Renderer>().material.color.r,
		                          GetComponent<Renderer>().material.color.g,
		                          GetComponent<Renderer>().material.color.b);

		// Messages start with both body and label fully transparent; FixedUpdate fades them in.
		if (isMessage || isMessageBg) {
			Color c2 = textSprite.GetComponent<Renderer>().material.color;
			c2.a = 0f;
			textSprite.GetComponent<Renderer>().material.color = c2;

			c2 = GetComponent<Renderer>().material.color;
			c2.a = 0f;
			GetComponent<Renderer>().material.color = c2;
		}
	}

	/// <summary>
	/// Replaces whatever label Start chose (semiChr, chr or a ×N text) with actualChr and stores it
	/// in str; it relies on textSprite, which Start creates.
	/// </summary>
	public void ShowChr() {
		chr = actualChr;

		str = string.Empty + chr;
		textSprite.GetComponentInChildren<TextSprite>().Text = str;
	}
	
	void Update () {
	}

	/// <summary>
	/// Added once every step and again inside each fade window, so fades move 10 per step and the
	/// hold moves 5: about 10 steps in, 80 held and 10 out.
	/// </summary>
	public static int MESSAGE_DELTA = 5;

	void FixedUpdate() {
		if (isMessage || isMessageBg) {
			messageIdx += MESSAGE_DELTA;
			if (messageIdx >= 0f) {
				if (messageIdx <= 100f) {
					messageIdx += MESSAGE_DELTA;
					// Example: messageIdx 50 gives alpha 0.5, and a plain message body sits
					// halfway between messageFadedColor and (0, 0, 0.75).
					float alpha = messageIdx / 100f;
					float leftOver = 1f - alpha;

					Color c = textSprite.GetComponent<Renderer>().material.color;
					c.a = alpha;
					textSprite.GetComponent<Renderer>().material.color = c;

					c = GetComponent<Renderer>().material.color;
					// Background messages are forced to white and change only in alpha.
					if (isMessageBg) {
						c.r = c.g = c.b = 1f;
					} else {
						c.r = 0f * alpha + messageFadedColor.r * leftOver; 
						c.g = 0f * alpha + messageFadedColor.g * leftOver; 
						c.b = 0.75f * alpha + messageFadedColor.b * leftOver; 
					}
					c.a = alpha;		
					GetComponent<Renderer>().material.color = c;

				} else if (messageIdx <= 500f) {
				} else if (messageIdx <= 600f) {
					messageIdx += MESSAGE_DELTA;
					// alpha climbs from 0 to 1 again over 500–600 and the roles swap, so label and
					// body alpha fall to 0 and the body color returns toward messageFadedColor.
					float alpha = (messageIdx - 500f) / 100f;
					float leftOver = 1f - alpha;

					Color c = textSprite.GetComponent<Renderer>().material.color;
					c.a = leftOver;
					textSprite.GetComponent<Renderer>().material.color = c;

					c = GetComponent<Renderer>().material.color;
					if (isMessageBg) {
						c.r = c.g = c.b = 1f;
					} else {
						c.r = 0f * leftOver + messageFadedColor.r * alpha; 
						c.g = 0f * leftOver + messageFadedColor.g * alpha; 
						c.b = 0.75f * leftOver + messageFadedColor.b * alpha; 
					}
					c.a = leftOver;		
					GetComponent<Renderer>().material.color = c;
				} else {
					// Past 600 the message object is removed.
					Destroy(this.gameObject);
				}
			}
		}

		
		if (floatingToRing1) {
			// Polar step about the world origin: the radius grows by 0.1 while angle and z stay
			// the same. Example: (3, 4) has radius 5 and becomes (3.06, 4.08).
			float angle = Mathf.Atan2(transform.position.y, transform.position.x);
			float rad = Mathf.Sqrt(transform.position.y * transform.position.y + transform.position.x * transform.position.x);
			rad += 0.1f;
			float x = rad * Mathf.Cos(angle);
			float y = rad * Mathf.Sin(angle);
			transform.position = new Vector3(x, y, transform.position.z);
			// Half a unit beyond the ring, clearing isKinematic lets physics take over again.
			if (rad > ring.radius + 0.5f) {
				GetComponent<Rigidbody>().isKinematic = false;
				floatingToRing1 = false;
			}
		}

		if (floatingToRing0) {
			float angle = Mathf.Atan2(transform.position.y, transform.position.x);
			float rad = Mathf.Sqrt(transform.position.y * transform.position.y + transform.position.x * transform.position.x);
			rad -= 0.1f;
			float x = rad * Mathf.Cos(angle);
			float y = rad * Mathf.Sin(angle);
			transform.position = new Vector3(x, y, transform.position.z);
			// Stops near the origin, once inside radius 0.5.
			if (rad < 0.5f) {
				GetComponent<Rigidbody>().isKinematic = false;
				floatingToRing0 = false;
			}
		}

		if (floatingDownToNewRing) {
			float angle = Mathf.Atan2(transform.position.y, transform.position.x);
			float rad = Mathf.Sqrt(transform.position.y * transform.position.y + transform.position.x * transform.position.x);
			rad -= 0.1f;
			float x = rad * Mathf.Cos(angle);
			float y = rad * Mathf.Sin(angle);
			transform.position = new Vector3(x, y, transform.position.z);
			// Arriving at the new ring ends every float and reuse, so the eased rescale and color
			// return stop too.
			if (rad < ring.radius + 0.5f) {
				GetComponent<Rigidbody>().isKinematic = false;
				reuse = false;
				floatingToRing0 = false;
				floatingToRing1 = false;
				floatingDownToNewRing = false;
				floatingUpToNewRing = false;
			}
		}

		if (floatingUpToNewRing) {
			float angle = Mathf.Atan2(transform.position.y, transform.position.x);
			float rad = Mathf.Sqrt(transform.position.y * transform.position.y + transform.position.x * transform.position.x);
			rad += 0.1f;
			float x = rad * Mathf.Cos(angle);
			float y = rad * Mathf.Sin(angle);
			transform.position = new Vector3(x, y, transform.position.z);
			// Mirrors the downward case moving outward, and finishes once past ring.radius + 0.5.
			if (rad > ring.radius + 0.5f) {
				GetComponent<Rigidbody>().isKinematic = false;
				reuse = false;
				floatingToRing0 = false;
				floatingToRing1 = false;
				floatingDownToNewRing = false;
				floatingUpToNewRing = false;
			}
		}

		if (solved) {
			// Each step closes 10% of the remaining gap to the target position and scale; after 22
			// steps about 10% is left (0.9^22 ≈ 0.098).
			transform.localPosition = targetLocalPosition * 0.1f + transform.localPosition * 0.9f;
			transform.localScale = targetLocalScale * 0.1f + transform.localScale * 0.9f;
			Color c = GetComponent<Renderer>().material.color;
			if (correct) {
				// Color, alpha included, drifts 1% per step toward green when correct and toward
				// red otherwise.
				c = c * 0.99f + Color.green * 0.01f;
			} else {
				c = c * 0.99f + Color.red * 0.01f;
			}
			GetComponent<Renderer>().material.color = c;
		}

		if (reuse) {
			// Eases scale back to targetLocalScale and color back to originalColor at the same
			// rates as the solved block.
			transform.localScale = targetLocalScale * 0.1f + transform.localScale * 0.9f;
			Color c = GetComponent<Renderer>().material.color;
			c = c * 0.99f + originalColor * 0.01f;
			GetComponent<Renderer>().material.color = c;
		}

		if (phasingOutComplete || fallComplete) {
			// Alpha falls as a·0.95 − 0.01 per step: 1, 0.94, 0.883, and so on. The subtraction
			// lets it pass below 0 after a finite number of steps.
			Color p = textSprite.GetComponent<Renderer>().material.color;
			p.a *= 0.95f;
			p.a -= 0.01f;
			// Negative alpha is never written, so the last visible value stays until the body's
			// alpha goes negative and the object is destroyed.
			if (p.a >= 0f) {
				textSprite.GetComponent<Renderer>().material.color = p;
				if (dot1 != null) dot1.GetComponent<Renderer>().material.color = p;
				if (dot2 != null) dot2.GetComponent<Renderer>().material.color = p;
				if (dot3 != null) dot3.GetComponent<Renderer>().material.color = p;
				if (dot4 != null) dot4.GetComponent<Renderer>().material.color = p;
				if (dot5 != null) dot5.GetComponent<Renderer>().material.color = p;
			}

			p = GetComponent<Renderer>().material.color;
			p.a *= 0.95f;
			p.a -= 0.01f;
			if (p.a >= 0f) {
				GetComponent<Renderer>().material.color = p;
			}

			if (fallComplete) {
				// A falling orb also drops 0.1 local units each step while it fades.
				transform.localPosition = transform.localPosition - new Vector3(0f, 0.1f);
			}

			if (p.a < 0f) {
				DestroyObject(this.gameObject);
			}
		}
		
		if (phasingOut && !phasingOutComplete) {
			Color p = textSprite.GetComponent<Renderer>().material.color;

			// Solved orbs fade faster, as a·0.81 − 0.01 per step (1, 0.80, 0.638, …); unsolved
			// ones fade as a·0.95 − 0.01.
			if (solved) {
				p.a *= 0.9f;
				p.a *= 0.9f;
				p.a -= 0.01f;
			} else {
				p.a *= 0.95f;
				p.a -= 0.01f;
			}
			// Label alpha doubles as the blend weight: 1 keeps the start position and scale and 0
			// reaches the target, so correct orbs glide while they fade.
			if (solved && correct && p.a >= 0f) {
				Vector3 p1 = p.a * phasingOutStartPosition + (1f - p.a) * phasingOutTargetPosition;
				Vector3 s1 = p.a * phasingOutStartScale + (1f - p.a) * phasingOutTargetScale;
				transform.localPosition = p1;
				transform.localScale = s1;
			}
			// The label's alpha decides the end: a solved orb leaves ring.orbs and is destroyed,
			// and an unsolved one reports STATE_SOLVED_PHASED_OUT to GameScene.gs.
			if (p.a < 0f) {
				p.a = 0f;
				phasingOut = false;
				if (solved) {
					ring.orbs.Remove(this);
					Destroy(this.gameObject);
				} else {
					GameScene.gs.state = GameScene.STATE_SOLVED_PHASED_OUT;
				}
			}
			textSprite.GetComponent<Renderer>().material.color = p;

			// Body and dot materials fade by the same formula, but each is clamped at 0 on its own
			// and takes no part in the label's end test.
			List<Material> mats = new List<Material>();
			mats.Add(GetComponent<Renderer>().material);
			if (dot1 != null) mats.Add(dot1.GetComponent<Renderer>().material);
			if (dot2 != null) mats.Add(dot2.GetComponent<Renderer>().material);
			if (dot3 != null) mats.Add(dot3.GetComponent<Renderer>().material);
			if (dot4 != null) mats.Add(dot4.GetComponent<Renderer>().material);
			if (dot5 != null) mats.Add(dot5.GetComponent<Renderer>().material);

			foreach (Material m in mats) {
				p = m.color;

				if (solved) {
					p.a *= 0.9f;
					p.a *= 0.9f;
					p.a -= 0.01f;
				} else {
					p.a *= 0.95f;
					p.a -= 0.01f;
				}
				if (p.a < 0f) {
					p.a = 0f;
				}
				m.color = p;
			}
		}

		// Label alpha grows as a·1.05 + 0.01, and the added 0.01 lets it rise from 0 (0, 0.01,
		// 0.0205, …). Reaching 1 ends the phase-in and sets STATE_PLAY.
		if (phasingIn && !phasingOutComplete) {
			Color p = textSprite.GetComponent<Renderer>().material.color;
			p.a *= 1.05f;
			p.a += 0.01f;
			if (p.a > 1f) {
				p.a = 1f;
				phasingIn = false;
				GameScene.gs.state = GameScene.STATE_PLAY;
			}
			textSprite.GetComponent<Renderer>().material.color = p;

			List<Material> mats = new List<Material>();
			mats.Add(GetComponent<Renderer>().material);
			if (dot1 != null) mats.Add(dot1.GetComponent<Renderer>().material);
			if (dot2 != null) mats.Add(dot2.GetComponent<Renderer>().material);
			if (dot3 != null) mats.Add(dot3.GetComponent<Renderer>().material);
			if (dot4 != null) mats.Add(dot4.GetComponent<Renderer>().material);
			if (dot5 != null) mats.Add(dot5.GetComponent<Renderer>().material);
			
			// Body and dots grow at their own rate, each capped at 1; only the label decides when
			// the phase-in ends.
			foreach (Material m in mats) {
				p = m.color;
				p.a *= 1.0526316f;
				p.a += 0.01f;
				if (p.a > 1f) {
					p.a = 1f;
				}
				m.color = p;
			}
		}

		// Title sequence: an else-if chain, so only the first set flag acts each step, and each
		// stage clears its flag and sets the next once animPct reaches 1. anim0 only waits.
		if (anim0) {
			animPct += TITLE_SPEED * 0.5f;
			if (animPct >= 1f) {
				anim0 = false;
				anim1 = true;
				animPct = 0f;
			}
		} else if (anim1) {
			// The first step of a stage records the start, and the position becomes start +
			// offset·animPct, so at TITLE_SPEED 0.5 the stage moves by exactly anim1e. Assigning
			// through a Vector2 sets z to 0.
			if (animPct == 0f) {
				animXs = transform.position;
			}
			animPct += TITLE_SPEED;
			if (Vector3.zero != anim1e) {
				Vector2 v = anim1e * animPct + animXs;
				transform.position = v;
			}
			if (animPct >= 1f) {
				anim1 = false;
				anim2 = true;
				animPct = 0f;
			}
		} else if (anim2) {
			if (animPct == 0f) {
				animXs = transform.position;
			}
			animPct += TITLE_SPEED;
			if (Vector3.zero != anim2e) {
				Vector2 v = anim2e * animPct + animXs;
				transform.position = v;
			}
			if (animPct >= 1f) {
				anim2 = false;
				anim3 = true;
				animPct = 0f;
			}
		} else if (anim3) {
			if (animPct == 0f) {
				animXs = transform.position;
			}
			animPct += TITLE_SPEED;
			if (Vector3.zero != anim3e) {
				Vector2 v = anim3e * animPct + animXs;
				transform.position = v;
			}
			if (animPct >= 1f) {
				anim3 = false;
				anim4 = true;
				animPct = 0f;
			}
		} else if (anim4) {
			if (animPct == 0f) {
				animXs = transform.position;
			}
			// Half speed: four steps at TITLE_SPEED 0.5.
			animPct += TITLE_SPEED/2f;
			if (Vector3.zero != anim4e) {
				Vector2 v = anim4e * animPct + animXs;
				transform.position = v;
			}
			if (animPct >= 1f) {
				anim4 = false;
				anim5 = true;
				animPct = 0f;
			}
		} else if (anim5) {
			if (animPct == 0f) {
				animXs = transform.position;
			}
			animPct += TITLE_SPEED;
			// Clamped so the fade-in alpha, which equals animPct, never exceeds 1; the colors
			// change only when anim5e is nonzero.
			if (animPct >= 1f) animPct = 1f;
			if (Vector3.zero != anim5e) {
				Vector2 v = anim5e * animPct + animXs;
				transform.position = v;

				if (actualChr == '\u2605') {
					GetComponent<Renderer>().material.color = new Color(0.5f, 0f, 0.5f, animPct);
				} else {
					GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, animPct);
				}
				textSprite.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, animPct);
			}
			if (animPct >= 1f) {
				anim5 = false;
				anim6 = true;
				animPct = 0f;
			}
		} else if (anim6) {
			if (animPct == 0f) {
				animXs = transform.position;
			}
			animPct += TITLE_SPEED/2f;
			if (Vector3.zero != anim6e) {
				Vector2 v = anim6e * animPct + animXs;
				transform.position = v;
			}
			if (animPct >= 1f) {
				anim6 = false;
				// A secondary title stops after anim6; otherwise the fade-out anim7 follows. Each
				// orb calls TitleEnding once, when its anim6 finishes.
				anim7 = secondaryTitle ? false : true;
				animPct = 0f;
				GameScene.gs.TitleEnding();
			}
		} else if (anim7) {
			// anim7 fades body and label out to alpha 0; anim7r below fades them back in and turns
			// dot1 opaque green.
			animPct += TITLE_SPEED;
			if (animPct >= 1f) animPct = 1f;
			if (actualChr == '\u2605') {
				GetComponent<Renderer>().material.color = new Color(0.5f, 0f, 0.5f, 1f - animPct);
			} else {
				GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, 1f - animPct);
			}
			textSprite.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f - animPct);
			if (animPct >= 1f) {
				anim7 = false;
				animPct = 0f;
			}
		} else if (anim7r) {
			animPct += TITLE_SPEED;
			if (animPct >= 1f) animPct = 1f;
			if (actualChr == '\u2605') {
				GetComponent<Renderer>().material.color = new Color(0.5f, 0f, 0.5f, animPct);
			} else {
				GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f, animPct);
			}
			textSprite.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, animPct);
			if (dot1 != null) {
				dot1.GetComponent<Renderer>().material.color = new Color(0f, 1f, 0f, 1f);
			}
			if (animPct >= 1f) {
				anim7r = false;
				animPct = 0f;
			}
		}
	}

	/// <summary>
	/// Destroys dots numbered above multiplier, creates missing ones up to it from the aDot prefab
	/// as children of this orb, then lays out the dots still referenced.
	/// </summary>
	public void UpdateMultiplier() {
		if (multiplier < 1 && dot1 != null) {
			Destroy(dot1.gameObject);
		}
		if (multiplier < 2 && dot2 != null) {
			Destroy(dot2.gameObject);
		}
		if (multiplier < 3 && dot3 != null) {
			Destroy(dot3.gameObject);
		}
		if (multiplier < 4 && dot4 != null) {
			Destroy(dot4.gameObject);
		}
		if (multiplier < 5 && dot5 != null) {
			Destroy(dot5.gameObject);
		}
		if (multiplier >= 1 && dot1 == null) {
			dot1 = Instantiate (aDot);
			dot1.transform.parent = transform;
		}
		if (multiplier >= 2 && dot2 == null) {
			dot2 = Instantiate (aDot);
			dot2.transform.parent = transform;
		}
		if (multiplier >= 3 && dot3 == null) {
			dot3 = Instantiate (aDot);
			dot3.transform.parent = transform;
		}
		if (multiplier >= 4 && dot4 == null) {
			dot4 = Instantiate (aDot);
			dot4.transform.parent = transform;
		}
		if (multiplier >= 5 && dot5 == null) {
			dot5 = Instantiate (aDot);
			dot5.transform.parent = transform;
		}

		// Dots sit on an arc of radius 0.4, spaced 0.4 rad apart and centred on the top (π/2), at
		// z −0.4. Example: multiplier 3 starts k at π/2 − 0.4, giving angles π/2 − 0.4, π/2 and
		// π/2 + 0.4.
		float rad = 0.4f;
		float beta = 0.4f;

		float k = Mathf.PI/2f - (multiplier-1)*beta/2f;
		if (dot1 != null) {
			dot1.transform.localPosition = new Vector3(rad * Mathf.Cos(k), rad * Mathf.Sin(k), -0.4f);
			k += beta;
		}
		if (dot2 != null) {
			dot2.transform.localPosition = new Vector3(rad * Mathf.Cos(k), rad * Mathf.Sin(k), -0.4f);
			k += beta;
		}
		if (dot3 != null) {
			dot3.transform.localPosition = new Vector3(rad * Mathf.Cos(k), rad * Mathf.Sin(k), -0.4f);
			k += beta;
		}
		if (dot4 != null) {
			dot4.transform.localPosition = new Vector3(rad * Mathf.Cos(k), rad * Mathf.Sin(k), -0.4f);
			k += beta;
		}
		if (dot5 != null) {
			dot5.transform.localPosition = new Vector3(rad * Mathf.Cos(k), rad * Mathf.Sin(k), -0.4f);
			k += beta;
		}
	}
}
