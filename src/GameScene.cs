/*
 * Runs one Unity scene that moves between an animated title, a scrolling list of author
 * (signature) cards, a list of quote cards for the chosen category, the ring puzzle itself and
 * three scripted demos, with an optional top banner ad and a one-slot save file. The int field
 * state is the shared switch. Update reads pointer input and rebalances rings, FixedUpdate slides
 * the card lists and fires the next step once a list has left the screen, and OnGUI draws the
 * buttons for the current state. Trivia.c() holds the current category, puzzle and solved words
 * that many methods read or change. The usual path is Awake (Load), then Start, TitleEnding, a
 * signature card, a quote card and CreateGame; in play, tapping the star runs OnSolve and
 * OrderOrbs, and the next press runs PhaseIn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GoogleMobileAds.Api;

using TheNextFlow.UnityPlugins;

public class GameScene :	MonoBehaviour {
	/// <summary>
	/// The state constants are plain ints compared against state and written by Save. The groups
	/// are 0 to 2 for title and play, 11 to 13 for the solve phases, 21 for the signature list and
	/// 31 to 32 for the quote list.
	/// </summary>
	public static int STATE_PLAY = 1;
	public static int STATE_TITLE = 0;
	public static int STATE_PLAY_PRE = 2;
	
	/// <summary>
	/// The solve states run in the order PHASE_OUT, PHASED_OUT, PHASE_IN. OnSolve sets the first
	/// one, and a press in Update (or a '_' step in DemoTouch) moves PHASED_OUT on to PHASE_IN.
	/// </summary>
	public static int STATE_SOLVED_PHASE_OUT = 11;
	public static int STATE_SOLVED_PHASED_OUT = 12;
	public static int STATE_SOLVED_PHASE_IN = 13;

	public static int STATE_SIGNATURES = 21;

	public static int STATE_QUOTES = 31;
	public static int STATE_QUOTES_PRE = 32;

	/// <summary>
	/// Puzzle id returned by Load in Awake. A nonzero value makes TitleEnding resume that puzzle
	/// and then reset this field to 0, and its upper 32 bits are passed on as the category id.
	/// </summary>
	private long loadedPuzzleId;

	private BannerView bannerView;

	private bool adShown;
	/// <summary>
	/// True unless the options mark the player as ultimate or underground. It decides whether Start
	/// requests a banner and whether the GUI methods push their buttons down by the banner height.
	/// </summary>
	private bool adOn;

	// CONDITION VARB
	public int state = STATE_TITLE;

	// RINGS / SCROLLING TEXTS
	public List<Ring> rings = new List<Ring>();
	/// <summary>
	/// Text sprites ticked once per Update; each is dropped from the list as soon as its SmartTick
	/// returns true.
	/// </summary>
	public List<TextSprite> smartTexts = new List<TextSprite>();

	// TITLE-ERS
	public TextSprite aTextSprite;

	public Ring aRing;
	
	// LITE ORB-ers

	public Orb aLiteOrb;

	// SIGNATURE CARD-ers

	public SignatureCard aSignatureCard;

	// QUOTE CARD-ers

	public QuoteCard aQuoteCard;
	
	// INFO CARD-ers

	public InfoCard anInfoCard;

	/// <summary>
	/// Parent of the title letter orbs and the three info cards; PosTitle moves it only vertically,
	/// above the card lists.
	/// </summary>
	public GameObject titleOrbs;

	public GameObject secondaryTitleOrbs;

	public GameObject helpOrbs;

	public GameObject liteOrbs;

	/// <summary>
	/// Backdrop behind the quote tiles, sized by CreateTiles. Its top edge is also the line below
	/// which presses and taps in play are ignored.
	/// </summary>
	public GameObject tileOrbsBackground;

	public GameObject signatureCards;

	public GameObject quoteCards;

	/// <summary>
	/// The four rotate-hint objects are always switched on and off together, by CreateGame,
	/// CreateGameAfter and UnHint.
	/// </summary>
	public GameObject rotateHintBackground;
	public GameObject rotateHintLeftArrow;
	public GameObject rotateHintRightArrow;
	public GameObject rotateHintText;

	// static GameScene
	public static GameScene gs;
	
	// SIGNATURES-ers
	private bool signatureCardsHide;
	/// <summary>
	/// Signature list motion. While Hide is set, FixedUpdate slides the list down ever faster, and
	/// Hidden stops all motion once it is off screen. Speed is the accumulated step, MinY and MaxY
	/// are the limits it springs back to after a drag, and WantY is a nav-lock target where 0 means
	/// none.
	/// </summary>
	private bool signatureCardsHidden;
	private float signatureCardsSpeed;
	private float signatureCardsMaxY = 1000;
	private float signatureCardsMinY;
	private float signatureCardsWantY;

	// QUOTES-ers
	
	private bool quoteCardsHide;
	/// <summary>
	/// Quote-list counterparts of the signature fields above, driven by the same FixedUpdate code.
	/// </summary>
	private bool quoteCardsHidden;
	private float quoteCardsSpeed;
	private float quoteCardsMaxY = 1000;
	private float quoteCardsMinY;
	private float quoteCardsWantY;

	// BUTTON-ers
	public Sprite menuSprite;
	public Sprite resetSprite;
	public Sprite hintSprite;
	public Sprite audioSprite;

	// SCREEN-ers
	int W = Screen.width;
	int H = Screen.height;
	/// <summary>
	/// S is one twentieth of the screen width in pixels and serves as font size and button height
	/// unit; BP is a fifth of S used as padding. With a screen 1080 px wide, S = 54 and BP = 54 / 5
	/// = 10 by integer division.
	/// </summary>
	int S = Screen.width / 20;
	int BP = Screen.width / 20 / 5;
	/// <summary>
	/// Half the visible world width and height, set in Start; layouts, card widths and off-screen
	/// limits are all scaled from these.
	/// </summary>
	private float GAME_W;
	private float GAME_H;
	/// <summary>
	/// World y of the screen row 2*S pixels below the top edge; OnQuotesGUI shows BACK only while
	/// the quote list sits below it.
	/// </summary>
	private float buttonsBottomY;

	// DEMO-ers
	public int demo;
	/// <summary>
	/// 0 means no demo; 1, 2 and 3 are the About, Rules and Hints demos. wantDemo is set by tapping
	/// an info card and is copied into demo by EnterDemo once the signature cards have slid away.
	/// </summary>
	public int wantDemo;
	/// <summary>
	/// Set to 200 by a 'b' demo command and counted down once per OnGUI call while positive; while
	/// it is above 0 the demo shows flickering SAVE and RESET buttons.
	/// </summary>
	int demoButtonsCounter;

	public AudioClip aboutAudioClip;
	public AudioClip rulesAudioClip;
	public AudioClip hintsAudioClip;

	// SECONDARY TITLE-ers

	private float oneTimeButtonShowTime = 2;
	
	// TITLE ORB-ers
	private bool secondaryTitle;
	/// <summary>
	/// Unlike secondaryTitle, this stays true after RemoveSecondaryTitle, so PosTitle keeps placing
	/// the title above the card lists.
	/// </summary>
	private bool didSecondaryTitle;
	
	/// <summary>
	/// Thirteen title letter orbs plus the star orb below, built once in CreateTitle; every title
	/// animation flag is set on all fourteen of them together.
	/// </summary>
	private Orb _RingsOrb;

	private Orb _rIngsOrb;
	private Orb _riNgsOrb;
	private Orb _rinGsOrb;
	private Orb _ringSOrb;
	private Orb _oFOrb;
	private Orb _OfOrb;
	private Orb _WisdomOrb;
	private Orb _wIsdomOrb;
	private Orb _wiSdomOrb;
	private Orb _wisDomOrb;
	private Orb _wisdOmOrb;
	private Orb _wisdoMOrb;

	private Orb _starOrb;

	/// <summary>
	/// The ABOUT, RULES and HINTS cards; a tap on one selects demo 1, 2 or 3 in Update.
	/// </summary>
	private InfoCard _aboutCard;
	private InfoCard _rulesCard;
	private InfoCard _hintsCard;

	// COUNTERS
	long counter;

	// DRAGGING ON TITLE ORB-ers
	public bool dragging;
	/// <summary>
	/// Turns true once the pointer has moved past a threshold since the press. A release while it
	/// is set counts as the end of a drag, not as a tap.
	/// </summary>
	public bool draggingEnough;
	private float draggingStartX;
	private float draggingStartY;
	
	// COROUTINE ID-ers
	private int gameId;

	// SHOW BANNER WITH a HEIGHT
	int bannerHeight;

	// PLAY INTERACTION
	Orb downPlayOrb;
	/// <summary>
	/// Angles of the pointer around the world origin, from Atan2. RotateBoard turns the rings by
	/// their difference, and during a drag the down angle follows the up angle each frame so the
	/// turn stays incremental.
	/// </summary>
	float downPlayAngle;
	float upPlayAngle;
	
	// DEMO
	int demoId;
	
	// DEMO AUDIO
	AudioSource audioPlayer;
	/// <summary>
	/// True from EnterDemo until the demo clip ends or the demo is left. While true, OnDemoGUI
	/// shows a playback label and also counts demoButtonsCounter down.
	/// </summary>
	bool demoAudioOn;

	// Use this for initialization
	void Start () {

		// Get Screen Size
		GAME_W = -(Camera.main.ScreenToWorldPoint(new Vector2(0, 0)).x);
		GAME_H = -(Camera.main.ScreenToWorldPoint(new Vector2(0, 0)).y);
		buttonsBottomY = Camera.main.ScreenToWorldPoint(new Vector2(0, H - S*2)).y;
		
		// Assigned first, before any other set-up step runs.
		GameScene.gs = this;

		Options o = Options.options();

		o.initNop();

		// Both flags are read through Options.options(), which has just run initNop.
		this.adOn = !Options.options().ultimate && !Options.options().underground;

		QualitySettings.antiAliasing = 4;

		Trivia.cSpecificAll ();

		// Both branches show the same title in STATE_TITLE and differ only in the title speed and
		// in reloading Trivia's current puzzle. The saved puzzle itself is loaded later by
		// TitleEnding.
		if (this.loadedPuzzleId == 0) {

			// PUZZLE COMPLETE TITLE
			Orb.TITLE_SPEED = 0.15f;
			Trivia.cSpecificPuzzle (Trivia.c()._currentPuzzleId, this.demo);

			this.state = STATE_TITLE;
			CreateTitle (false);
			
		} else {

			// MAIN TITLE
			Orb.TITLE_SPEED = 0.5f;

			state = STATE_TITLE;
			CreateTitle (false);

		}

		// AD REQUEST BANNER
		Debug.Log ("RequestBanner1");
		// The ads SDK is initialised before RequestBanner, and neither step runs when adOn is
		// false.
		if (this.adOn) {
		  Debug.Log ("RequestBanner2");
		  string appId = "ca-app-pub-XXXXXXXXXXXXXXXX~XXXXXXXXXX";
		  // Initialize the Google Mobile Ads SDK.
		  MobileAds.Initialize (appId);
		  RequestBanner ();
	  }

	}

	/// <summary>
	/// Lays out up to three centred text lines at y 0.65, -0.65 and -2.25. A larger delay starts
	/// every character of the message later.
	/// </summary>
	void ShowMessage(string msg1, string msg2, string msg3 = null, int delay = 0) {
		this.ShowMessage_i (msg1, 0, 0.65f, delay);
		this.ShowMessage_i (msg2, 0, -0.65f, delay);
		if (msg3 != null) {
			this.ShowMessage_i (msg3, 0, -2.25f, delay);
		}
	}

	/// <summary>
	/// Each character becomes two orbs sharing one messageIdx: the letter at z -3 and a blank
	/// backing orb at z -2.9 scaled by 1.5. An offset of i - n/2 + 0.5 centres the line, so "START"
	/// (n = 5) gets x offsets -2, -1, 0, 1, 2.
	/// </summary>
	void ShowMessage_i(string msg, float x0, float y0, int delay) {
		// for each character
		int numchars = msg.Length;
		int i = 0;
		foreach (char chr in msg.ToCharArray ()) {
			// The int Range excludes its upper end, so each character starts at a random negative
			// multiple of MESSAGE_DELTA no lower than about -100. Each unit of delay then
			// subtracts a further 600, so the second message of a pair runs later than the first.
			int msgIdx = UnityEngine.Random.Range (-100 / Orb.MESSAGE_DELTA, 0) * Orb.MESSAGE_DELTA + delay * -100 * 6;
			float offset = i - (float)numchars / 2 + 0.5f;
			Orb orb = Instantiate (aLiteOrb);
			orb.isMessage = true;
			orb.messageIdx = msgIdx;
			// Each channel is below 100/256, so the faded colour is always dark.
			orb.messageFadedColor = new Color (
				UnityEngine.Random.Range (0, 100) / 256f,
				UnityEngine.Random.Range (0, 100) / 256f,
				UnityEngine.Random.Range (0, 100) / 256f);
			orb.chr = chr;
			orb.actualChr = chr;
			orb.transform.localPosition = new Vector3 (x0 + offset, y0, -3);

			orb = Instantiate (aLiteOrb);
			orb.isMessageBg = true;
			orb.messageIdx = msgIdx;
			orb.messageFadedColor = new Color (
				UnityEngine.Random.Range (0, 100) / 256f,
				UnityEngine.Random.Range (0, 100) / 256f,
				UnityEngine.Random.Range (0, 100) / 256f);
			orb.chr = ' ';
			orb.actualChr = ' ';
			orb.transform.localPosition = new Vector3 (x0 + offset, y0, -2.9f);
			orb.transform.localScale *= 1.5f;

			i++;
		}
	}

	/// <summary>
	/// Builds a play screen for Trivia's current puzzle: rings first, then the quote tiles under
	/// liteOrbs, which is moved to the bottom-left world corner. It then shows an opening message,
	/// hides the rotate hint and schedules CreateGameAfter.
	/// </summary>
	void CreateGame() {

		// PART I -- rings
		this.CreateRings ();


		// Reposition to hide...
		liteOrbs.transform.position = new Vector3 (-GAME_W, -GAME_H);


		// PART II -- lite orbs
		CreateTiles (this.liteOrbs, true);


		// The opening message is only shown outside demos and when no saved puzzle is pending. It
		// is START when WordsBlack is true, COMPLETED when the mind state is 2, and RESUME
		// otherwise.
		if (this.demo == 0 && loadedPuzzleId == 0) {
			if (Trivia.c ().WordsBlack ()) {
				this.ShowMessage ("START", "PUZZLE");
			} else if (Trivia.c().currentMindState == 2) {
				this.ShowMessage ("COMPLETED", "PUZZLE");
			} else {
				this.ShowMessage ("RESUME", "PUZZLE");
			}
		}

		rotateHintBackground.SetActive (false);
		rotateHintLeftArrow.SetActive (false);
		rotateHintRightArrow.SetActive (false);
		rotateHintText.SetActive (false);

		// CreateGameAfter reads ring orb positions, so it runs a quarter second later instead of
		// straight away.
		Invoke ("CreateGameAfter", 0.25f);
	}

	/// <summary>
	/// The gaveRotateHint flag is saved, so the hint is offered at most once per install. It is
	/// shown only if some ring orb's local x lies beyond ±GAME_W, meaning the rings are wider than
	/// the screen.
	/// </summary>
	void CreateGameAfter() {

		// HINT - Show Hint after a delay if first time game started...
		if (!Options.options().gaveRotateHint) {

			Debug.Log ("HINT0 ");

			// Count how many orbs are rough the outside edges - if any - Show Rotate Screen after a bit...
			bool hint = false;
			foreach (Ring ring in this.rings) {
				foreach (Orb o in ring.orbs) {
					Debug.Log ("HINT " + o.transform.localPosition.x + " " + GAME_W);
					if (o.transform.localPosition.x < -GAME_W || o.transform.localPosition.x > GAME_W) {
						hint = true;
					}
				}
			}

			if (hint) {

				rotateHintBackground.SetActive (true);
				rotateHintLeftArrow.SetActive (true);
				rotateHintRightArrow.SetActive (true);
				rotateHintText.SetActive (true);

				// The flag is set and saved only when the hint was actually shown; otherwise the
				// check runs again with the next game.
				Options.options().gaveRotateHint = true;
				Options.options().Save();
			}

		}

	}


	/// <summary>
	/// Called on every press. It returns at once when the hint is already hidden.
	/// </summary>
	void UnHint() {
		if (!rotateHintBackground.activeSelf) {
			return;
		}
		rotateHintBackground.SetActive (false);
		rotateHintLeftArrow.SetActive (false);
		rotateHintRightArrow.SetActive (false);
		rotateHintText.SetActive (false);
	}

	/// <summary>
	/// Ring 0 is the small centre ring (radius 0.5) that collects chosen orbs. Rings 1..numRings
	/// start at radius 3.75 and grow by 1.25, so numRings = 3 gives radii 3.75, 5.0 and 6.25, each
	/// with a minRadius 0.5 smaller. The list index equals ring.idx, which Update relies on when it
	/// reads rings[ring.idx + 1].
	/// </summary>
	void CreateRings() {
		Ring ring;

		// PART I -- rings
		float ringRadius = 0.5f;
		ring = Instantiate (aRing);
		ring.idx = 0;
		ring.gameObject.layer = LayerMask.NameToLayer ("Ring0c");
		ring.radius = ringRadius;
		ring.numStartOrbs = -1;

		this.rings.Add (ring);

		ringRadius = 3.75f;
		float minRadiusDelta = 1.25f;
		int numRings = Trivia.c ().numRings;
		for (int ringIdx = 1; ringIdx <= numRings; ringIdx++) {
			ring = Instantiate (aRing);
			ring.idx = ringIdx;
			ring.minRadius = ringRadius - 0.5f;
			ring.minRadiusDelta = minRadiusDelta;
			ring.gameObject.layer = LayerMask.NameToLayer ("Ring" + ringIdx + "c");
			ring.radius = ringRadius;
			this.rings.Add (ring);

			ringRadius += minRadiusDelta;
		}
	}


	/// <summary>
	/// Lays the quote out as rows of small orbs under parentGameObject and returns the content
	/// height. Each character is 0.5 wide, each word is followed by an extra 0.5 gap, and each row
	/// sits 0.75 lower. With 3 rows, y starts at -0.25 + 2.25 = 2.0, so the rows are at 2.0, 1.25
	/// and 0.5 and 2.0 is returned. On a null quote or sentence it returns 0, keeping any rows it
	/// has already made.
	/// </summary>
	public float CreateTiles(GameObject parentGameObject, bool withBackground) {

		float startX = 0.5f;
		float x = startX;
		float y = -0.25f;
		List<List<string>> quote = Trivia.c ().Quote ();

		if (quote == null) {
			Debug.LogError("Error on quote");
			return 0;
		}
		
		// Pre-compute height...
		y += 0.75f * (quote.Count);
		float ret = y;

		// NextWordIs is asked about each word in reading order, and PopWord is called only when it
		// matched, so InitSolvedWords has to run before the loop.
		Trivia.c ().InitSolvedWords ();

		foreach (List<string> sentence in quote) {

			if (sentence == null) {
				Debug.LogError("Error on sentence==null in quote");
				return 0;
			}

			foreach (string inWord in sentence) {

				// Remove ' and ( chars...
				string word = inWord;
				// Leading quote marks and brackets are stripped off, along with trailing quote
				// marks, brackets and punctuation, so the word matches the solved-word list. "U.S." is the
				// one exception: it is turned into "US" instead of being cut down.
				while(word.StartsWith("'") || word.StartsWith("(")) { word = word.Substring(1, word.Length-1); }
				while(word.EndsWith("'") || word.EndsWith(")")) { word = word.Substring(0, word.Length-1); }
				// For example 'WISDOM.' loses its leading quote in the first loop, its trailing
				// quote in the second and the full stop here, leaving WISDOM.
				while(word.EndsWith(",") || 
				      word.EndsWith(".") ||
				      word.EndsWith(";") ||
				      word.EndsWith(":") ||
				      word.EndsWith("?") ||
				      word.EndsWith("!")) {
					if(word.Equals("U.S.")) {
						word = "US";
						break;
					}

					word = word.Substring(0, word.Length-1);
				}

				// Is this one of solved words...
				bool t = Trivia.c ().NextWordIs (word);

				// Orbs are made from inWord, so punctuation still gets its own orb, while
				// partOfWord holds the cleaned word used to match solved words.
				foreach (char chr in inWord.ToCharArray ()) {
					Orb liteOrb = Instantiate (aLiteOrb);
					liteOrb.transform.SetParent(parentGameObject.transform);
					liteOrb.partOfWord = word;
					liteOrb.actualChr = chr; 
					// Don't shown as '\0' char actually has more meaning!
					liteOrb.chr = '\0';
					// Show solved words, vowels and non-letters...
					if (t ||
					      chr == 'A' ||
					      chr == 'E' ||
					      chr == 'I' ||
					      chr == 'O' ||		
					      chr == 'U' ||
					      chr < 'A' || 
					      chr > 'Z') {
						liteOrb.chr = chr;
					}
					liteOrb.transform.localPosition = new Vector3 (x, y, -3);
					x += 0.5f;

					liteOrb.transform.localScale = new Vector3(0.745f, 0.745f, 0.745f);
				}

				// Gap between words to make it more readable...
				x += 0.5f;

				// PopWord runs only for a matched word, so the next NextWordIs call looks at the
				// following solved word.
				if (t) {
					Trivia.c().PopWord(word);
				}

			}


			// NEXT LINE
			x = startX;
			y -= 0.75f;

		}

		// The backdrop is centred half the content height above the parent and GAME_W to its
		// right. Because CreateGame puts liteOrbs at -GAME_W, it ends up spanning the full screen
		// width and ret + 0.5 in height.
		if (withBackground) {
			tileOrbsBackground.transform.position = parentGameObject.transform.position + new Vector3 (GAME_W, (ret + 0.5f)/2, -2.9f);
			tileOrbsBackground.transform.localScale = new Vector3 (GAME_W*2, ret+0.5f);
			tileOrbsBackground.SetActive (true);
		}

		return ret;
	}


	/// <summary>
	/// Shows the three info cards; called either directly or through Invoke from CreateTitle.
	/// </summary>
	void EnableButtons()
	{
		this._aboutCard.gameObject.SetActive (true);
		this._rulesCard.gameObject.SetActive (true);
		this._hintsCard.gameObject.SetActive (true);
	}


	// TITLE-ers

	void CreateTitle(bool secondary) {
		// The secondary call only sets flags on orbs built earlier. The first time it sets anim7r
		// on all fourteen orbs and shows the info cards, at once when resuming or when they were
		// shown before, otherwise after oneTimeButtonShowTime (2 s). Calls after the first only
		// keep secondaryTitle and didSecondaryTitle true.
		if (secondary) {

			if (!secondaryTitle) {
				// Switch intro->other at the earliest opportunity...
				this._RingsOrb.anim7r = true;
				
				this._rIngsOrb.anim7r = true;
				
				this._riNgsOrb.anim7r = true;
				this._rinGsOrb.anim7r = true;
				this._ringSOrb.anim7r = true;
				
				this._starOrb.anim7r = true;
				
				this._OfOrb.anim7r = true;
				this._oFOrb.anim7r = true;			
				
				this._WisdomOrb.anim7r = true;
				
				this._wIsdomOrb.anim7r = true;
				this._wiSdomOrb.anim7r = true;
				
				this._wisDomOrb.anim7r = true;
				
				this._wisdOmOrb.anim7r = true;
				this._wisdoMOrb.anim7r = true;

				if (!this._aboutCard.gameObject.activeSelf) {
					if (loadedPuzzleId != 0 || this.oneTimeButtonShowTime == 0) {
						EnableButtons();
						this.oneTimeButtonShowTime = 0;
					} else {
						Invoke("EnableButtons", this.oneTimeButtonShowTime);
						this.oneTimeButtonShowTime = 0;
					}
				}
			}
			
			this.secondaryTitle = true;
			this.didSecondaryTitle = true;
			
			return;
		}

		// Reassigned so that every orb built below gets secondaryTitle = true.
		secondary = true;

		float xscale = 1.5f;
		// The nine visible letters sit on a 3x3 grid with spacing d = 1.6125: R G S on the top
		// row, N F D in the middle, W S M on the bottom. The four letters I, O, I, O and the star
		// are placed off the grid.
		float xyOrbDistanceFromCenterOfRing = 1.6125f;
		
		// PART I -- title orbs

		Transform titleOrbsT = titleOrbs.transform;

		_RingsOrb = Instantiate (aLiteOrb);
		_RingsOrb.transform.SetParent (titleOrbsT);
		_RingsOrb.actualChr = 'R';
		_RingsOrb.chr = 'R';
		_RingsOrb.transform.localPosition = new Vector3 (-xyOrbDistanceFromCenterOfRing, xyOrbDistanceFromCenterOfRing, 0);
		_RingsOrb.transform.localScale *= xscale;
		_RingsOrb.GetComponent<Renderer> ().material.color = Color.black;

		_rinGsOrb = Instantiate (aLiteOrb);
		_rinGsOrb.transform.SetParent (titleOrbsT);
		_rinGsOrb.actualChr = 'G';
		_rinGsOrb.chr = 'G';
		_rinGsOrb.transform.localPosition = new Vector3 (0, xyOrbDistanceFromCenterOfRing, 0);
		_rinGsOrb.transform.localScale *= xscale;
		_rinGsOrb.GetComponent<Renderer> ().material.color = Color.black;

		_ringSOrb = Instantiate (aLiteOrb);
		_ringSOrb.transform.SetParent (titleOrbsT);
		_ringSOrb.actualChr = 'S';
		_ringSOrb.chr = 'S';
		_ringSOrb.transform.localPosition = new Vector3 (xyOrbDistanceFromCenterOfRing, xyOrbDistanceFromCenterOfRing, 0);
		_ringSOrb.transform.localScale *= xscale;
		_ringSOrb.GetComponent<Renderer> ().material.color = Color.black;

		_riNgsOrb = Instantiate (aLiteOrb);
		_riNgsOrb.transform.SetParent (titleOrbsT);
		_riNgsOrb.actualChr = 'N';
		_riNgsOrb.chr = 'N';
		_riNgsOrb.transform.localPosition = new Vector3 (-xyOrbDistanceFromCenterOfRing, 0);
		_riNgsOrb.transform.localScale *= xscale;
		_riNgsOrb.GetComponent<Renderer> ().material.color = Color.black;

		_oFOrb = Instantiate (aLiteOrb);
		_oFOrb.transform.SetParent (titleOrbsT);
		_oFOrb.actualChr = 'F';
		_oFOrb.chr = 'F';
		_oFOrb.transform.localPosition = new Vector3 (0, 0);
		_oFOrb.transform.localScale *= xscale;
		_oFOrb.GetComponent<Renderer> ().material.color = Color.black;

		_wisDomOrb = Instantiate (aLiteOrb);
		_wisDomOrb.transform.SetParent (titleOrbsT);
		_wisDomOrb.actualChr = 'D';
		_wisDomOrb.chr = 'D';
		_wisDomOrb.transform.localPosition = new Vector3 (xyOrbDistanceFromCenterOfRing, 0);
		_wisDomOrb.transform.localScale *= xscale;
		_wisDomOrb.GetComponent<Renderer> ().material.color = Color.black;

		_WisdomOrb = Instantiate (aLiteOrb);
		_WisdomOrb.transform.SetParent (titleOrbsT);
		_WisdomOrb.actualChr = 'W';
		_WisdomOrb.chr = 'W';
		_WisdomOrb.transform.localPosition = new Vector3 (-xyOrbDistanceFromCenterOfRing, -xyOrbDistanceFromCenterOfRing);
		_WisdomOrb.transform.localScale *= xscale;
		_WisdomOrb.GetComponent<Renderer> ().material.color = Color.black;

		_wiSdomOrb = Instantiate (aLiteOrb);
		_wiSdomOrb.transform.SetParent (titleOrbsT);
		_wiSdomOrb.actualChr = 'S';
		_wiSdomOrb.chr = 'S';
		_wiSdomOrb.transform.localPosition = new Vector3 (0, -xyOrbDistanceFromCenterOfRing);
		_wiSdomOrb.transform.localScale *= xscale;
		_wiSdomOrb.GetComponent<Renderer> ().material.color = Color.black;

		_wisdoMOrb = Instantiate (aLiteOrb);
		_wisdoMOrb.transform.SetParent (titleOrbsT);
		_wisdoMOrb.actualChr = 'M';
		_wisdoMOrb.chr = 'M';
		_wisdoMOrb.transform.localPosition = new Vector3 (xyOrbDistanceFromCenterOfRing, -xyOrbDistanceFromCenterOfRing);
		_wisdoMOrb.transform.localScale *= xscale;
		_wisdoMOrb.GetComponent<Renderer> ().material.color = Color.black;

		_rIngsOrb = Instantiate (aLiteOrb);
		_rIngsOrb.transform.SetParent (titleOrbsT);
		_rIngsOrb.actualChr = 'I';
		_rIngsOrb.chr = 'I';
		_rIngsOrb.transform.localPosition = new Vector3 (-xyOrbDistanceFromCenterOfRing, xyOrbDistanceFromCenterOfRing*2);
		_rIngsOrb.transform.localScale *= xscale;
		// Color.clear makes these orbs start invisible, unlike the black grid letters.
		_rIngsOrb.GetComponent<Renderer> ().material.color = Color.clear;

		_OfOrb = Instantiate (aLiteOrb);
		_OfOrb.transform.SetParent (titleOrbsT);
		_OfOrb.actualChr = 'O';
		_OfOrb.chr = 'O';
		_OfOrb.transform.localPosition = new Vector3 (-xyOrbDistanceFromCenterOfRing*2, 0);
		_OfOrb.transform.localScale *= xscale;
		_OfOrb.GetComponent<Renderer> ().material.color = Color.clear;

		_wIsdomOrb = Instantiate (aLiteOrb);
		_wIsdomOrb.transform.SetParent (titleOrbsT);
		_wIsdomOrb.actualChr = 'I';
		_wIsdomOrb.chr = 'I';
		_wIsdomOrb.transform.localPosition = new Vector3 (-xyOrbDistanceFromCenterOfRing*2, -xyOrbDistanceFromCenterOfRing*2);
		_wIsdomOrb.transform.localScale *= xscale;
		_wIsdomOrb.GetComponent<Renderer> ().material.color = Color.clear;

		_wisdOmOrb = Instantiate (aLiteOrb);
		_wisdOmOrb.transform.SetParent (titleOrbsT);
		_wisdOmOrb.actualChr = 'O';
		_wisdOmOrb.chr = 'O';
		_wisdOmOrb.transform.localPosition = new Vector3 (xyOrbDistanceFromCenterOfRing*1, -xyOrbDistanceFromCenterOfRing*2);
		_wisdOmOrb.transform.localScale *= xscale;
		_wisdOmOrb.GetComponent<Renderer> ().material.color = Color.clear;
		
		_starOrb = Instantiate (aLiteOrb);
		_starOrb.transform.SetParent (titleOrbsT);
		// U+2605 is the black star glyph; the same code marks the solve orb in play.
		_starOrb.actualChr = (char)0x2605;
		_starOrb.chr = (char)0x2605;
		_starOrb.transform.localPosition = new Vector3 (xyOrbDistanceFromCenterOfRing * 4, xyOrbDistanceFromCenterOfRing);
		_starOrb.transform.localScale *= xscale;
		_starOrb.GetComponent<Renderer> ().material.color = Color.clear;
		
		
		// INTRO / ANIM0
		
		_RingsOrb.anim0 = true;
		
		// All fourteen orbs get anim0 and the same secondaryTitle value. The anim1e..anim5e
		// vectors below, in multiples of d, go only to some orbs; the rest keep their defaults.
		_rIngsOrb.anim0 = true;
		
		_riNgsOrb.anim0 = true;
		_rinGsOrb.anim0 = true;
		_ringSOrb.anim0 = true;
		
		_starOrb.anim0 = true;
		
		_OfOrb.anim0 = true;
		_oFOrb.anim0 = true;			
		
		_WisdomOrb.anim0 = true;
		
		_wIsdomOrb.anim0 = true;
		_wiSdomOrb.anim0 = true;
		
		_wisDomOrb.anim0 = true;
		
		_wisdOmOrb.anim0 = true;
		_wisdoMOrb.anim0 = true;

		_RingsOrb.secondaryTitle = secondary;
		
		_rIngsOrb.secondaryTitle = secondary;
		
		_riNgsOrb.secondaryTitle = secondary;
		_rinGsOrb.secondaryTitle = secondary;
		_ringSOrb.secondaryTitle = secondary;
		
		_starOrb.secondaryTitle = secondary;
		
		_OfOrb.secondaryTitle = secondary;
		_oFOrb.secondaryTitle = secondary;			
		
		_WisdomOrb.secondaryTitle = secondary;
		
		_wIsdomOrb.secondaryTitle = secondary;
		_wiSdomOrb.secondaryTitle = secondary;
		
		_wisDomOrb.secondaryTitle = secondary;
		
		_wisdOmOrb.secondaryTitle = secondary;
		_wisdoMOrb.secondaryTitle = secondary;
		
		_RingsOrb.anim1e = new Vector3(-xyOrbDistanceFromCenterOfRing, 0, 0);		
		_wisdoMOrb.anim1e = new Vector3(xyOrbDistanceFromCenterOfRing, 0, 0);
		
		_riNgsOrb.anim2e = new Vector3(0, xyOrbDistanceFromCenterOfRing, 0);		
		_wisDomOrb.anim2e = new Vector3(0, -xyOrbDistanceFromCenterOfRing, 0);
		
		_riNgsOrb.anim3e = new Vector3(xyOrbDistanceFromCenterOfRing, 0, 0);		
		_rinGsOrb.anim3e = new Vector3(xyOrbDistanceFromCenterOfRing, 0, 0);
		_ringSOrb.anim3e = new Vector3(xyOrbDistanceFromCenterOfRing, 0, 0);
		
		_WisdomOrb.anim3e = new Vector3(-xyOrbDistanceFromCenterOfRing, 0, 0);		
		_wiSdomOrb.anim3e = new Vector3(-xyOrbDistanceFromCenterOfRing, 0, 0);
		_wisDomOrb.anim3e = new Vector3(-xyOrbDistanceFromCenterOfRing, 0, 0);
		
		_WisdomOrb.anim4e = new Vector3(-xyOrbDistanceFromCenterOfRing, 0, 0);
		
		_rIngsOrb.anim5e = new Vector3(0, -xyOrbDistanceFromCenterOfRing);
		_OfOrb.anim5e = new Vector3(xyOrbDistanceFromCenterOfRing, 0);
		
		_wIsdomOrb.anim5e = new Vector3(0, xyOrbDistanceFromCenterOfRing);
		_wisdOmOrb.anim5e = new Vector3(0, xyOrbDistanceFromCenterOfRing);
		
		_starOrb.anim5e = new Vector3(-xyOrbDistanceFromCenterOfRing, 0);
		
		
		
		// PART II -- Learning Options
		
		float scale = GAME_W * 2 * 0.2f;
		// Each card's width is 20% of the world width, and the cards sit at x -1.2w, 0 and 1.2w,
		// 3.2 below the title centre. With GAME_W = 3, w = 1.2 and the cards are at -1.44, 0 and
		// 1.44. They stay inactive until EnableButtons.
		float cardHeightScale = 0.70f;
		
		_aboutCard = Instantiate(anInfoCard);
		_aboutCard.transform.SetParent(titleOrbs.transform);
		_aboutCard.transform.localPosition = new Vector3(-scale * 1.2f, -3.2f, 0);
		_aboutCard.backQuad.transform.localScale = new Vector3(scale, cardHeightScale, 1);
		_aboutCard.text.GetComponent<TextMesh>().text = "ABOUT";

		_rulesCard = Instantiate(anInfoCard);
		_rulesCard.transform.SetParent(titleOrbs.transform);
		_rulesCard.transform.localPosition = new Vector3(0, -3.2f, 0);
		_rulesCard.backQuad.transform.localScale = new Vector3(scale, cardHeightScale, 1);
		_rulesCard.text.GetComponent<TextMesh>().text = "RULES";
		
		_hintsCard = Instantiate(anInfoCard);
		_hintsCard.transform.SetParent(titleOrbs.transform);
		_hintsCard.transform.localPosition = new Vector3(scale * 1.2f, -3.2f, 0);
		_hintsCard.backQuad.transform.localScale = new Vector3(scale, cardHeightScale, 1);
		_hintsCard.text.GetComponent<TextMesh>().text = "HINTS";

		_aboutCard.gameObject.SetActive (false);
		_rulesCard.gameObject.SetActive (false);
		_hintsCard.gameObject.SetActive (false);

	}

	/// <summary>
	/// Acts only while secondaryTitle is set and clears it, so repeated calls do nothing. It flags
	/// anim7 on every title orb and hides the info cards.
	/// </summary>
	void RemoveSecondaryTitle()
	{
		if (secondaryTitle) {
			this.secondaryTitle = false;
			this._RingsOrb.anim7 = true;

			this._rIngsOrb.anim7 = true;

			this._riNgsOrb.anim7 = true;
			this._rinGsOrb.anim7 = true;
			this._ringSOrb.anim7 = true;

			this._starOrb.anim7 = true;

			this._OfOrb.anim7 = true;
			this._oFOrb.anim7 = true;			

			this._WisdomOrb.anim7 = true;

			this._wIsdomOrb.anim7 = true;
			this._wiSdomOrb.anim7 = true;

			this._wisDomOrb.anim7 = true;

			this._wisdOmOrb.anim7 = true;
			this._wisdoMOrb.anim7 = true;

			this._aboutCard.gameObject.SetActive(false);
			this._rulesCard.gameObject.SetActive(false);
			this._hintsCard.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Moves an orb from ring 0 back into ring 1 as an unsolved, kinematic orb floating toward ring
	/// 1. List.Remove does nothing if the orb is not in ring 0, so callers that removed it already
	/// are unaffected. This uses the "Ring1" layer, not the "Ring1c" layer that CreateRings gives
	/// the ring itself.
	/// </summary>
	void SetTargetToRing1(Orb orb) {
		Ring ring0 = this.rings [0];
		ring0.orbs.Remove (orb);

		Ring ring1 = this.rings [1];
		int ring1Layer = LayerMask.NameToLayer ("Ring1");
		ring1.orbs.Add (orb);
		orb.transform.parent = ring1.transform;
		orb.gameObject.layer = ring1Layer;
		orb.ring = ring1;
		orb.GetComponent<Rigidbody> ().isKinematic = true;
		orb.solved = false;
		orb.floatingToRing0 = false;
		orb.floatingToRing1 = true;
		
	}
	
	
	/// <summary>
	/// Marks A-Z, space, apostrophe and hyphen as letters. Anything else, such as the star, the die
	/// faces or lowercase letters, counts as a special character in OnSolve and OrderOrbs.
	/// </summary>
	bool IsChar(char c) {
		if (c >= 'A' && c<= 'Z') {
			return true;
		}
		if (c == ' ') {
			return true;
		}

		if (c == '\'') {
			return true;
		}

		if (c == '-') {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Checks the word in ring 0. All orbs are phased out, letter orbs and special orbs are split,
	/// and Trivia's valid permutations of the letters are fetched with the specials appended. The
	/// chosen orbs are marked solved, and OrderOrbs is started to lay them out.
	/// </summary>
	void OnSolve() {
		if (this.rings.Count == 0) {
			return;
		}

		List<Orb> orbsList = this.rings[0].orbs;
		// The array is one shorter than the list because the star is skipped, so ring 0 is
		// expected to hold exactly one star orb.
		Orb[] orbs = new Orb[orbsList.Count-1];

		// With only the star in ring 0 the array is empty, and the method returns before changing
		// state.
		if (orbs.Length == 0) {
			return;
		}

		int oIdx = 0;
		foreach (Orb orb in orbsList) {
			char c = orb.chr;
			if (c == (char)0x2605) {
				continue;
			}

			orbs [oIdx] = orb;

			oIdx++;
		}

		// Stop any processing while phasing out all orbs
		state = STATE_SOLVED_PHASE_OUT;

		// PhaseOut flags every ring orb, and the loop below clears phasingOut again for the chosen
		// orbs, so only the others fade.
		this.PhaseOut ();

		string orbChrs = string.Empty;
		string specialChrs = string.Empty;
		foreach (Orb orb in orbs) {
			if (this.IsChar (orb.chr)) {
				orbChrs += orb.chr;
			} else {
				specialChrs += orb.chr;
			}
		}

		// Letters are taken in ring 0 list order. With C, A, T and a die orb, orbChrs is "CAT" and
		// specialChrs is the die face; if Trivia returned "CAT" and "ACT", the results become
		// "CAT" and "ACT", each with the die face appended.
		List<string> results = Trivia.c().GetValidPermutations (orbChrs);

		// Special orbs go at the end of every permutation...
		for (int rIdx = 0; rIdx < results.Count; rIdx++) {
			results [rIdx] = results [rIdx] + specialChrs;
		}

		foreach (Orb o in orbs) {
			o.floatingToRing0 = false;
			o.floatingToRing1 = false;
			o.floatingDownToNewRing = false;
			o.floatingUpToNewRing = false;
			o.GetComponent<Rigidbody> ().isKinematic = true;
			o.GetComponent<SphereCollider> ().enabled = false;
			o.reuse = false;
			o.phasingOut = false;
			o.solved = true;
			// One verdict for all chosen orbs: correct only if at least one permutation came back.
			o.correct = results.Count != 0;
			if (o.correct) { 
				// The Substring keeps only the letters, so partOfWord never includes special
				// characters.
				o.partOfWord = results [0].Substring (0, orbChrs.Length);
			} else {
				o.partOfWord = null;
			}
		}

		// Use any resolution results...
		List<string> permutedResults = new List<string>();

		// COPY RESULTS
		foreach (string s in results) {
			permutedResults.Add (s);
		}

		// NONE -- USE ARBITRARY PERMUTATION
		if (permutedResults.Count == 0) {
			string arb = string.Empty;
			foreach (Orb o in orbs) {
				arb +=  o.chr;
			}
			permutedResults.Add (arb);
		}

		// A fresh id per solve. OrderOrbs stops once this changes, and the back handlers set it to
		// 0.
		this.gameId = UnityEngine.Random.Range (1, 1000000);
		List<Orb> orbsListX = new List<Orb> (orbs);
		// The orbs list is handed over as a new List, because OrderOrbs reorders and rebuilds it.
		StartCoroutine(OrderOrbs(this.gameId, orbsListX, permutedResults, (Trivia.c().reuseIncorrectOrbs), results.Count != 0));
	}

	/// <summary>
	/// Cycles the chosen orbs through the permutations every 3 s, placing them left to right with
	/// spacing dx. dx is 90% of the screen width divided by the orb count, capped at 3; GAME_W = 3
	/// with 4 orbs gives 6 / 4 * 0.9 = 1.35. It ends when state leaves the two phase-out states,
	/// when gameId changes or when the rings are cleared.
	/// </summary>
	IEnumerator OrderOrbs(int myGameId, List<Orb> orbs, List<string> results, bool negative, bool correct) {

		float dx = GAME_W * 2;
		dx /= orbs.Count;
		dx *= 0.9f;
		if (dx > 3) {
			dx = 3;
		}

		bool givePoints = negative || correct;

		while (true) {

			// PhaseIn is preceded by setting STATE_SOLVED_PHASE_IN, so the next check after a
			// press ends the coroutine.
			if (state != STATE_SOLVED_PHASE_OUT && state != STATE_SOLVED_PHASED_OUT) {
				yield break;
			}

			// WHILE STILL IN SOLVE STATE

			List<Orb> orbs2 = new List<Orb> ();
			while (true) {

				if (state != STATE_SOLVED_PHASE_OUT && state != STATE_SOLVED_PHASED_OUT) {
					break;
				}

				// The start x is -(n/2)*dx + dx/2, which centres the row. For 4 orbs with dx 1.35
				// this gives -2.025, -0.675, 0.675 and 2.025.
				float x = -orbs.Count / 2.0f;
				x *= dx;
				x += dx / 2;

				// ROTATE RESULTS...

				string result = results [0];
				results.RemoveAt (0);
				results.Add (result);

				float totalX = 0;
				float totalXCount = 0;

				float multiTotalX = 0;
				float multiTotalXCount = 0;

				int globalMultiply = 1;

				for (;;) {
					// populate one...
					char chr = result [0];

					foreach (Orb p in orbs) {

						if (p.chr != chr) {
							continue;
						}

						// Only correct orbs get a target scale and position; incorrect ones are
						// still reordered but not moved.
						float z = p.gameObject == null ? 0 : p.transform.localPosition.z;

						if (p.correct) {
							p.targetLocalScale = new Vector3 (dx * 0.95f, dx * 0.95f, dx * 0.95f);
							p.targetLocalPosition = new Vector3 (x, 0.0f, z);
						}

						if (IsChar (chr)) {
							totalX += x;
							totalXCount += 1;
						} else {
							multiTotalX += x;
							multiTotalXCount += 1;

							if (chr == '\u2681' && !negative) {
								globalMultiply = 2;
							}
							if (chr == '\u2682' && !negative) {
								globalMultiply = 3;
							}
						}

						orbs.Remove (p);
						orbs2.Add (p);
						x += dx;
						break;
					}

					result = result.Substring (1);
					if (result.Length == 0) {
						break;
					}

				}

				if (totalXCount > 1) {
					totalX /= totalXCount;
				}

				if (multiTotalXCount > 1) {
					multiTotalX /= multiTotalXCount;
				}

				float multiXZero = (totalX + multiTotalX) / 2;

				// After the first pass, orbs and orbs2 are the same list, so each match is removed
				// and re-added at its end. This still leaves the list in result order, and the
				// break after the change keeps the foreach valid.
				orbs = orbs2;

				// Scrolling credit numbers are disabled - they slow the game down for no real benefit
				givePoints = false;

				// SCROLL CREDITS NUMBERS SEQUENCE

				if (givePoints) {
					givePoints = false;

					// GIVE POINTS
					float y0 = 0;
					float numY = 0;
					float y = -2;
					float xDelta = 0.5f;

					TextSprite plusText = Instantiate (aTextSprite);
					this.smartTexts.Add (plusText);

					TextSprite multiText = Instantiate (aTextSprite);
					this.smartTexts.Add (multiText);

					TextSprite resultText = Instantiate (aTextSprite);
					this.smartTexts.Add (resultText);


					int points = 0;

					foreach (Orb p in orbs) {
						if (IsChar (p.chr)) {
							y0 = p.targetLocalPosition.x;
							y = p.targetLocalPosition.y - 2.5f;

							int localPoints = Trivia.PointsForChar (p.chr);

							TextSprite numText = Instantiate (aTextSprite);
							numText.Text = "" + localPoints;
							this.smartTexts.Add (numText);

							TextSprite xText = Instantiate (aTextSprite);
							xText.Text = "x";
							this.smartTexts.Add (xText);

							TextSprite multiplierText = Instantiate (aTextSprite);
							multiplierText.Text = "" + p.multiplier;
							this.smartTexts.Add (multiplierText);

							TextSprite localResultText = Instantiate (aTextSprite);
							localResultText.Text = "" + (localPoints * p.multiplier);
							this.smartTexts.Add (localResultText);

							points += localPoints * p.multiplier;

							numText.SmartInit (new Vector2 (y0, numY), new Vector2 (0.125f, 0.125f), 0);

							xText.SmartInit (new Vector2 (y0, y), new Vector2 (0.125f, 0.125f), 0);
							multiplierText.SmartInit (new Vector2 (y0, y), new Vector2 (0.125f, 0.125f), 0);
							localResultText.SmartInit (new Vector2 (y0, y), new Vector2 (0.125f, 0.125f), 0);

							numText.SmartPositionAlpha (new Vector2 (y0, y), 1.0f);
							xText.SmartNop ();
							multiplierText.SmartNop ();
							localResultText.SmartNop ();

							numText.SmartPosition (new Vector2 (y0 - xDelta, y));
							xText.SmartAlpha (1.0f);
							multiplierText.SmartPositionAlpha (new Vector2 (y0 + xDelta, y), 1.0f);
							localResultText.SmartNop ();

							numText.SmartPositionAlpha (new Vector2 (y0, y), 0);
							xText.SmartAlpha (0);
							multiplierText.SmartPositionAlpha (new Vector2 (y0, y), 0);
							localResultText.SmartAlpha (1);
							localResultText.SmartPositionAlpha (new Vector2 (totalX, y), 0);
						}
					}

					if (!correct) {
						points = -points;
					}


					int result0 = points * globalMultiply;

					plusText.Text = "" + points;
					multiText.Text = "" + globalMultiply;
					resultText.Text = "" + result0;

					plusText.SmartInit (new Vector2 (totalX, y), new Vector2 (0.125f, 0.125f), 0);
					plusText.SmartNop ();
					plusText.SmartNop ();
					plusText.SmartNop ();
					plusText.SmartNop ();
					plusText.SmartScaleAlpha (new Vector2 (0.125f, 0.125f) * 2, 1.0f);
					plusText.SmartScale (new Vector2 (0.125f, 0.125f) * 3);

					if (globalMultiply > 1) {
						multiText.SmartInit (new Vector2 (multiTotalX, y), new Vector2 (0.125f, 0.125f), 0);
						multiText.SmartNop ();
						multiText.SmartNop ();
						multiText.SmartNop ();
						multiText.SmartNop ();
						multiText.SmartScaleAlpha (new Vector2 (0.125f, 0.125f) * 2, 1.0f);
						multiText.SmartScale (new Vector2 (0.125f, 0.125f) * 3);

						plusText.SmartPositionAlpha (new Vector2 (multiXZero, y), 0);
						multiText.SmartPositionAlpha (new Vector2 (multiXZero, y), 0);
						resultText.SmartInit (new Vector2 (multiXZero, y), new Vector2 (0.125f, 0.125f), 0);
						resultText.SmartNop ();
						resultText.SmartNop ();
						resultText.SmartNop ();
						resultText.SmartNop ();
						resultText.SmartNop ();
						resultText.SmartNop ();
						resultText.SmartScaleAlpha (new Vector2 (0.125f, 0.125f) * 3, 1.0f);
						resultText.SmartScale (new Vector2 (0.125f, 0.125f) * 3.5f);
						resultText.SmartAlpha (0);
					} else {
						plusText.SmartAlpha (0);
					}
				}

				// The gameId and ring checks come after the wait, so a stale coroutine may live up
				// to 3 s before it stops.
				yield return new WaitForSeconds (3.0f);

				if (myGameId != this.gameId) {
					yield break;
				}

				if (this.rings.Count == 0) {
					yield break;
				}

			}

		}
	}

	/// <summary>
	/// Resolves a finished solve. Incorrect orbs return to ring 1 when reuseIncorrectOrbs is set.
	/// Each correct orb looks for a hidden quote tile with its letter and word, takes that tile's
	/// position and scale as its target and calls ShowChr on it. If no tile matched, every solved
	/// orb is sent back instead. Last, the word is recorded, and the puzzle counts as solved when
	/// no letter orb is left in the rings.
	/// </summary>
	void PhaseIn() {
		List<Orb> orbs = new List<Orb> ();

		List<Orb> solvedOrbs = new List<Orb> ();

		// If several solved orbs exist, the value from the last one visited is kept; OnSolve gives
		// all of them the same value.
		string partOfWord = null;
		foreach (Ring ring in this.rings) {
			foreach (Orb o in ring.orbs) {
				if (o.solved) {
					solvedOrbs.Add (o);

					if (o.solved) {
						partOfWord = o.partOfWord;
					}
				}
			}
		}

		bool resolvedWord = false;

		// INCORRECT ORBS NEED TO REJOIN ORB PLAY ...
		foreach (Ring ring in this.rings) {
			foreach (Orb o in ring.orbs) {
				if (o.solved) {
	
					if (!o.correct && Trivia.c ().reuseIncorrectOrbs) {
						orbs.Add (o);
						
						o.GetComponent<SphereCollider> ().enabled = true;
						o.targetLocalScale = new Vector3 (1, 1, 1);
						o.solved = false;
						o.reuse = true;
					} else if (o.correct) {
						
						Orb[] orbs2 = this.liteOrbs.GetComponentsInChildren<Orb> ();
						foreach (Orb o2 in orbs2) {
							// A chr of 0 picks tiles that CreateTiles left hidden, and the
							// partOfWord match keeps a letter from landing in another word.
							if (o2.chr == 0 && o2.actualChr == o.chr && o2.partOfWord == partOfWord) {
								// Found the word in the lite background ...
								o.phasingOutStartPosition = o.transform.position;
								o.phasingOutTargetPosition = o2.transform.position;
								o.phasingOutStartScale = o.transform.localScale;
								o.phasingOutTargetScale = o2.transform.localScale;
								
								resolvedWord = true;
								o2.ShowChr ();
								break;
							}
						}
					}

				} else {
					// Orbs that were not part of the solve come back through phasingIn.
					o.reuse = false;
					o.phasingIn = true;
				}
			}
		}

		if (!resolvedWord) {
			foreach (Ring ring in this.rings) {
				foreach (Orb o in ring.orbs) {
					if (o.solved) {
						o.correct = false;
						orbs.Add (o);
						
						o.GetComponent<SphereCollider> ().enabled = true;
						o.targetLocalScale = new Vector3 (1, 1, 1);
						o.solved = false;
						o.reuse = true;
						o.phasingOut = false;
					}
				}
			}
		}

		bool resolvedAll = false;

		if (resolvedWord) {
			resolvedAll = true;
			foreach (Ring ring in this.rings) {
				foreach (Orb o in ring.orbs) {
					if (o.solved && o.correct) {
						o.reuse = false;
						o.phasingOut = true;
					} else if (o.chr >= 'A' && o.chr <= 'Z') {
						resolvedAll = false;
					}
				}
			}
		} 	

		foreach (Orb o in orbs) {
			SetTargetToRing1(o);
		}

		// Called after the orbs have been moved back, with the word taken from the solved orbs.
		Trivia.c().AddSolvedWord(partOfWord);

		if (resolvedAll) {

			ShowMessage ("PUZZLE", "SOLVED");

			ShowMessage ("GREAT", "JOB", null, 1);

			// Score/Credits!
			Options.options().GiveCreditForPuzzleId(Trivia.c()._currentPuzzleId);
		}

	}

	void PhaseOut() {
		foreach (Ring ring in this.rings) {
			foreach (Orb o in ring.orbs) {
				o.reuse = false;
				o.phasingOut = true;
			}
		}
	}

	
	/// <summary>
	/// Called once the title intro is done. With a saved puzzle id, it switches straight to play
	/// with that puzzle and removes the title 0.1 s later. Otherwise it acts only in STATE_TITLE,
	/// moving to the signature list and switching the title to its secondary form.
	/// </summary>
	public void TitleEnding()
	{
		if (this.loadedPuzzleId != 0) {
			
			Invoke("TitleEnding2", 0.1f);
			
			state = STATE_PLAY;

			// The upper 32 bits of the puzzle id are the category, so an id whose high half is 7
			// loads category 7 before the puzzle itself.
			Trivia.cSpecificCategory ((int)(this.loadedPuzzleId >> 32), this.demo);
			Trivia.cSpecificPuzzle (this.loadedPuzzleId, this.demo);
			CreateGame ();
			this.loadedPuzzleId = 0;
		} else {
			if (state == STATE_TITLE) {
				state = STATE_SIGNATURES;
				this.CreateSignatureCards();
				CreateTitle (true);
			}
		}
	}
	/// <summary>
	/// Forces secondaryTitle true so that RemoveSecondaryTitle's guard passes even if the title
	/// never reached its secondary form.
	/// </summary>
	void TitleEnding2()
	{
		secondaryTitle = true;
		RemoveSecondaryTitle ();
	} 
	
	/// <summary>
	/// Rebuilds the author list: one card per category id, stacked 2.2 apart, each 99.5% of the
	/// screen width. The group starts at -2*GAME_H, below the screen, and FixedUpdate's MinY branch
	/// lifts it up to 0.
	/// </summary>
	void CreateSignatureCards() {

		foreach (SignatureCard signatureCard in this.signatureCards.GetComponentsInChildren<SignatureCard>()) {
			Destroy (signatureCard.gameObject);
		}

		this.dragging = false;

		this.signatureCardsHide = false;
		this.signatureCardsHidden = false;
		this.signatureCardsSpeed = 0;

		float scale = GAME_W * 2 * 0.995f;
		float cardHeightScale = 2.0f;

		float y0 = -GAME_H * 2;
		float y = 0f;
		int[] ids = Trivia.c ().GetCategoryIds();
		foreach (int id in ids) {
			string author = Trivia.c().GetAuthorFor(id);
			
			SignatureCard card = Instantiate(aSignatureCard);
			card.gameObject.name = author;
			card.categoryId = id;
			card.transform.SetParent(this.signatureCards.transform);
			card.transform.localPosition = new Vector3(0, y, 0);
			card.backQuad.transform.localScale = new Vector3(scale, cardHeightScale, 1);
			// The text is placed 1.25 to the right of the icon's x, and both offsets are measured
			// from the card's left edge at -scale/2.
			card.text.transform.localPosition = new Vector3(-scale / 2 - 1 + card.icon.transform.localScale.y + 1.25f, 0.0f, 0);
			card.icon.transform.localPosition = new Vector3(-scale / 2 - 1 + card.icon.transform.localScale.y, 0.0f, 0);
			card.icon.transform.localScale = new Vector3(1.25f, 1.25f, 1);
			card.text.GetComponent<TextMesh>().text = author;
			
			y -= 2.2f;
		}
		this.signatureCards.transform.position = new Vector3 (0, y0, 0);

		this.signatureCardsMinY = 0;
		// MaxY is y0/2 + count*2.2 - 1. With GAME_H = 5 and 10 categories that is -5 + 22 - 1 =
		// 16, the highest the list may be dragged before it springs back.
		this.signatureCardsMaxY = y0/2 + this.signatureCardsMinY + Trivia.c().GetCategoryIds().Length*2.2f - 1;
	}

	/// <summary>
	/// Rebuilds the quote list for the current puzzle's category by walking Trivia's quotes until
	/// NextQuote returns 0. Each quote is made the current puzzle in turn, so that its line count
	/// and mind state can be read.
	/// </summary>
	void CreateQuoteCards() {

		foreach (QuoteCard quoteCard in this.quoteCards.GetComponentsInChildren<QuoteCard>()) {
			Destroy (quoteCard.gameObject);
		}

		this.dragging = false;

		this.quoteCardsHide = false;
		this.quoteCardsHidden = false;
		this.quoteCardsSpeed = 0;

		float GAME_W_2 = GAME_W * 2;

		float cardWidthScale = GAME_W_2 * 0.995f;

		float y0 = -GAME_H * 2;
		float y = 0f;

		Trivia.cSpecificCategory ((int)(Trivia.c()._currentPuzzleId >> 32), this.demo);
		
		Trivia t = Trivia.c ();
		t.PreQuote ();
		while (true) {
			long id = t.NextQuote();
			 
			Trivia.cSpecificPuzzle (id, this.demo);

			if (id == 0) {
				break;
			}

			// SHOW COMPLETED IF SOLVED WORDS...
			
			if (this.demo == 0) {
				// Solved words are read only outside demos, so demo cards ignore the player's
				// progress.
				Trivia.c ().ReadSolvedWords ();
			}

			Trivia.c().InitSolvedWords();
			
			// Card height is lines*0.75 + 0.75; a 3-line quote gives 3.0, its centre sits 1.5
			// below the running y, and the next card starts 3.25 lower.
			float cardHeightScale = Trivia.c().Quote().Count * 0.75f;
			cardHeightScale += 0.75f;

			y -= (cardHeightScale / 2);
			
			QuoteCard quoteCard = Instantiate(aQuoteCard);
			quoteCard.mindState = Trivia.c().currentMindState;
			quoteCard.quoteId = id;
			quoteCard.transform.SetParent(this.quoteCards.transform);
			quoteCard.transform.localPosition = new Vector3(0, y, 0);
			quoteCard.tilesAnchor.transform.localPosition = Vector3.zero;
			quoteCard.backQuad.transform.localScale = new Vector3(cardWidthScale, cardHeightScale, 1);

			float localScale = 0.75f;
			quoteCard.icon.transform.localPosition = new Vector3(GAME_W_2 / 2 - localScale / 2 * 1.4f, cardHeightScale / 2 - localScale / 2 * 1.4f, 0);
			quoteCard.icon.transform.localScale = new Vector3(localScale, localScale, 1);
			
			quoteCard.text.GetComponent<TextMesh>().text = "";
			// The tile anchor sits at the card's bottom-left corner, inset by 0.25.
			quoteCard.tilesAnchor.transform.localPosition = new Vector3(-GAME_W + 0.25f, -cardHeightScale / 2 + 0.25f);

			y -= (cardHeightScale / 2);
			y -= 0.25f;

		}

		this.quoteCards.transform.position = new Vector3(0, y0, 0);

		this.quoteCardsMinY = 0;
		// With MinY 0, MaxY is y0/2 plus the total list height; GAME_H = 5 and a 13-unit list give
		// -5 + 13 = 8.
		this.quoteCardsMaxY = y0/2 - this.quoteCardsMinY + (-y);

	}

	/// <summary>
	/// Acts only in the signature state. It selects the category and starts the slide-out;
	/// FixedUpdate calls SelectedSignatureCard2 once the list is off screen.
	/// </summary>
	void SelectedSignatureCard(SignatureCard signatureCard) {
		if (this.state == STATE_SIGNATURES) {
			this.state = STATE_QUOTES_PRE;
			Trivia.cSpecificCategory(signatureCard.categoryId, this.demo);
			this.signatureCardsSpeed = 0;
			this.signatureCardsHide = true;
		}
	}
	/// <summary>
	/// Second half of the selection, run after the slide-out: the quote list for the chosen
	/// category is shown.
	/// </summary>
	void SelectedSignatureCard2() {
		Debug.Log ("SelectedSignatureCard2");
		this.state = STATE_QUOTES;
		CreateQuoteCards ();
	}

	/// <summary>
	/// Acts only in the quote state. It makes the tapped quote the current puzzle and starts the
	/// slide-out; FixedUpdate then calls SelectedQuoteCard2.
	/// </summary>
	void SelectedQuoteCard(QuoteCard quoteCard) {
		if (this.state == STATE_QUOTES) {
			this.state = STATE_PLAY_PRE;
			Trivia.cSpecificPuzzle(quoteCard.quoteId, this.demo);
			this.quoteCardsSpeed = 0;
			this.quoteCardsHide = true;
			
		}
	}
	/// <summary>
	/// The PLAY_PRE check lets the same slide-out end harmlessly when it was started by BACK
	/// instead of by a tap.
	/// </summary>
	void SelectedQuoteCard2() {
		if (this.state == STATE_PLAY_PRE) {
			this.state = STATE_PLAY;
			CreateGame ();
		}
	}

	/// <summary>
	/// Keeps the title above the higher card list. If that list's y is above -10 the title goes to
	/// y + 5, otherwise to (10 + y) / 2, and it never goes below 0. A list at 0 puts the title at
	/// 5; a list at -12 gives -1, which is clamped to 0.
	/// </summary>
	void PosTitle() {
		
		if (this.secondaryTitle || this.didSecondaryTitle) {
			if (_RingsOrb != null) {
				// Put title orbs above signature or quotes y-wise...
				float signatureCardsY = signatureCards.transform.position.y;
				float quoteCardsY = quoteCards.transform.position.y;
				float all = Mathf.Max (signatureCardsY, quoteCardsY);
				
				if (all > -10) {
					all = 5 + all;
				} else {
					all = (10 + all)/2;
				}
				
				if (all < 0) {
					all = 0;
				}
				
				titleOrbs.transform.position = new Vector3 (0, all, 0);
			}
		}
	}

	/// <summary>
	/// The pixel height of a standard banner, cached after the first nonzero result. The density
	/// factor is round(dpi / 160); at dpi 480 it is 3, so a 1920 px tall screen falls under 720*3 =
	/// 2160 and gets 50*3 = 150 px. Below about 80 dpi the factor rounds to 0, giving 0, which is
	/// then worked out again on each call.
	/// </summary>
	int CalculateBannerHeight() {
		if (bannerHeight == 0) {
			if (Screen.height <= 400 * Mathf.RoundToInt (Screen.dpi / 160f)) {
				bannerHeight = 32 * Mathf.RoundToInt (Screen.dpi / 160f);
			} else if (Screen.height <= 720 * Mathf.RoundToInt (Screen.dpi / 160f)) {
				bannerHeight = 50 * Mathf.RoundToInt (Screen.dpi / 160f);
			} else {
				bannerHeight = 90 * Mathf.RoundToInt (Screen.dpi / 160f);
			}
		}
		
		return bannerHeight;
	}

	/// <summary>
	/// Each fixed step adds 0.05 to the relevant speed, so slides accelerate. A hiding list falls
	/// until it is below -GAME_H - 2, then either enters a requested demo or clamps there, marks
	/// itself hidden and moves on to the next screen.
	/// </summary>
	void FixedUpdate() {
		float acceleration = 0.05f;

		if (this.signatureCardsHide) {
			this.signatureCardsSpeed += acceleration;
			signatureCards.transform.position -= new Vector3(0, this.signatureCardsSpeed, 0);

			if (signatureCards.transform.position.y < -GAME_H - 2) {
				// A tap on an info card sets wantDemo, so that slide ends in EnterDemo instead of
				// in the quote list.
				if (this.demo == 0 && this.wantDemo != 0) {
					EnterDemo ();
				} else {
					signatureCardsHide = false;
					signatureCardsHidden = true;
					Vector2 v = signatureCards.transform.position;
					v.y = -GAME_H - 2;
					signatureCards.transform.position = v;

					if (this.demo == 0) {
						SelectedSignatureCard2 ();
					}
				}
			}
		} else if (!signatureCardsHidden) {

			// Smooth out floating nav lock used in signature cards...
			if(!dragging && this.signatureCardsWantY != 0 && signatureCards.transform.position.y != this.signatureCardsWantY) {
				// Nav lock: a nonzero WantY pulls the list toward it at a growing speed and is
				// cleared once passed. Because 0 means no target, a lock exactly at 0 has no
				// effect.
				this.signatureCardsSpeed += acceleration;
				if (signatureCards.transform.position.y < this.signatureCardsWantY) {
					signatureCards.transform.position += new Vector3(0, this.signatureCardsSpeed, 0);
					if (signatureCards.transform.position.y > this.signatureCardsWantY) {
						this.signatureCardsWantY = 0;
					}
				} else {
					signatureCards.transform.position -= new Vector3(0, this.signatureCardsSpeed, 0);
					if (signatureCards.transform.position.y < this.signatureCardsWantY) {
						this.signatureCardsWantY = 0;
					}
				}
			} else if(!dragging && signatureCards.transform.position.y < this.signatureCardsMinY) {
				// After a drag, a list below MinY rises back and one above MaxY falls back, each
				// clamped at the limit.
				this.signatureCardsSpeed += acceleration;
				signatureCards.transform.position += new Vector3(0, this.signatureCardsSpeed, 0);
				
				if (signatureCards.transform.position.y > this.signatureCardsMinY) {
					Vector2 v = signatureCards.transform.position;
					v.y = this.signatureCardsMinY;
					signatureCards.transform.position = v;
				}

				// Keep intro Wisdom going until definitely gone...
				if (this._WisdomOrb != null && this._WisdomOrb.isActiveAndEnabled) {
					CreateTitle (true);
				}
			} else if(!dragging && signatureCards.transform.position.y > this.signatureCardsMaxY) {
			
				this.signatureCardsSpeed += acceleration;
				signatureCards.transform.position -= new Vector3(0, this.signatureCardsSpeed, 0);

				if (signatureCards.transform.position.y < this.signatureCardsMaxY) {
					Vector2 v = signatureCards.transform.position;
					v.y = this.signatureCardsMaxY;
					signatureCards.transform.position = v;
				}
			}

		}

		if (this.quoteCardsHide) {
			this.quoteCardsSpeed += acceleration;
			quoteCards.transform.position -= new Vector3(0, this.quoteCardsSpeed, 0);

			if (quoteCards.transform.position.y < -GAME_H - 2) {
				quoteCardsHide = false;
				quoteCardsHidden = true;
				Vector2 v = quoteCards.transform.position;
				v.y = -GAME_H - 2;
				quoteCards.transform.position = v;

				// Also reached after BACK from quotes; in that case the state is SIGNATURES and
				// SelectedQuoteCard2 does nothing.
				SelectedQuoteCard2();
			}
		} else if (!quoteCardsHidden) {

			// Smooth out floating nav lock used in quote cards...
			if(!dragging && this.quoteCardsWantY != 0 && quoteCards.transform.position.y != this.quoteCardsWantY) {
				this.quoteCardsSpeed += acceleration;
				if (quoteCards.transform.position.y < this.quoteCardsWantY) {
					quoteCards.transform.position += new Vector3(0, this.quoteCardsSpeed, 0);
					if (quoteCards.transform.position.y > this.quoteCardsWantY) {
						this.quoteCardsWantY = 0;
					}
				} else {
					quoteCards.transform.position -= new Vector3(0, this.quoteCardsSpeed, 0);
					if (quoteCards.transform.position.y < this.quoteCardsWantY) {
						this.quoteCardsWantY = 0;
					}
				}
			} else if(!dragging && quoteCards.transform.position.y < this.quoteCardsMinY) {
				this.quoteCardsSpeed += acceleration;
				quoteCards.transform.position += new Vector3(0, this.quoteCardsSpeed, 0);
							
				if (quoteCards.transform.position.y > this.quoteCardsMinY) {
					Vector2 v = quoteCards.transform.position;
					v.y = this.quoteCardsMinY;
					quoteCards.transform.position = v;
				}
			} else if(!dragging && quoteCards.transform.position.y > this.quoteCardsMaxY) {
				
				this.quoteCardsSpeed += acceleration;
				quoteCards.transform.position -= new Vector3(0, this.quoteCardsSpeed, 0);

				if (quoteCards.transform.position.y < this.quoteCardsMaxY) {
					Vector2 v = quoteCards.transform.position;
					v.y = this.quoteCardsMaxY;
					quoteCards.transform.position = v;
				}
			}

		}

		// Runs every fixed step so the title follows list motion that does not come from dragging.
		PosTitle ();

	}

	/// <summary>
	/// Handles all pointer input through the "Fire1" button, then ticks text sprites and rebalances
	/// rings. Releases are handled first, so a release's card selection and the clearing of
	/// dragging happen before this frame's drag code runs.
	/// </summary>
	void Update() {

        counter++;

		// FOR ANY MOUSE-RELEASES...
		if (Input.GetButtonUp("Fire1")) {

			// A release in these solve states after the rings have been cleared falls back to the
			// signature state.
			if (state == STATE_SOLVED_PHASE_IN || state == STATE_SOLVED_PHASED_OUT) {
				if (this.rings.Count == 0) {
					state = STATE_SIGNATURES;
				}
			}

			if (!draggingEnough && state == STATE_SIGNATURES) {
				
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit raycastHit;
				// The raycast result is not checked; raycastHit.transform stays null when nothing
				// was hit, which the next line tests.
				Physics.Raycast(ray, out raycastHit, 10000);
				if (raycastHit.transform != null && raycastHit.transform.gameObject != null) {
					GameObject go = raycastHit.transform.gameObject;
					
					// A hit on a card's "Quad" child is mapped to the card object, so its card
					// component can be found.
					if (go.name == "Quad") {
						go = go.transform.parent.gameObject;
					}
					SignatureCard signatureCard = go.GetComponentInChildren<SignatureCard> ();
					if (state != STATE_TITLE && _RingsOrb != null && signatureCard != null) {
						this.RemoveSecondaryTitle();
						
						if (signatureCard != null) {
							SelectedSignatureCard(signatureCard);

							// Nav Lock
							signatureCardsWantY = signatureCards.transform.position.y;
						}
					}
					
					if (state != STATE_TITLE && _RingsOrb != null) {
						InfoCard infoCard = go.GetComponentInChildren<InfoCard>();
						
						if(state != STATE_TITLE && _RingsOrb != null && infoCard != null) {
							
							if (infoCard != null) {
								
								if (infoCard == this._aboutCard) {
									// 1, 2 and 3 are the About, Rules and Hints demos; EnterDemo
									// picks them up once the list has slid away.
									this.wantDemo = 1;
								}
								
								if (infoCard == this._rulesCard) {
									this.wantDemo = 2;
								}
								
								if (infoCard == this._hintsCard) {
									this.wantDemo = 3;
								}
								
								this.signatureCardsSpeed = 0;
								this.signatureCardsHide = true;
							}
						}
					}

				}
			
			}

			if (!draggingEnough && state == STATE_QUOTES) {

				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit raycastHit;
				Physics.Raycast(ray, out raycastHit, 10000);
				if (raycastHit.transform != null && raycastHit.transform.gameObject != null) {
					GameObject go = raycastHit.transform.gameObject;
					
					if (go.name == "Quad") {
						go = go.transform.parent.gameObject;
					}
					QuoteCard quoteCard = go.GetComponentInChildren<QuoteCard> ();
					if (quoteCard != null) {
						this.SelectedQuoteCard(quoteCard);

						// Nav Lock
						quoteCardsWantY = quoteCards.transform.position.y;
						
						Vector3 v = quoteCard.transform.position;
						v.x += 0.1f;
						// Nudges the chosen card 0.1 to the right as visible feedback.
						quoteCard.transform.position = v;
					}
				}

			}

			this.dragging = false;
		}
		
		
		// FOR ANY MOUSE-DRAGS...
		if (Input.GetButtonDown("Fire1")) {
            UnHint();

			// The drag start is stored in world units, which the thresholds below are measured
			// against.
			dragging = true;
			draggingEnough = false;
			Vector2 posDiff = Input.mousePosition;
			Vector2 posDiffReal = Camera.main.ScreenToWorldPoint(posDiff);
			draggingStartX = posDiffReal.x;
			draggingStartY = posDiffReal.y;
		}

		if (state == STATE_PLAY && dragging && this.demo == 0) {
			Vector2 posDiff = Input.mousePosition;
			Vector2 posDiffReal = Camera.main.ScreenToWorldPoint(posDiff);
			float xDiff = posDiffReal.x - draggingStartX;
			float yDiff = posDiffReal.y - draggingStartY;
			Debug.Log ("draggingEnough "+draggingEnough + " " + draggingStartX + " " + draggingStartY);
			// A play drag counts only after moving more than 0.5 world units from the press. After
			// that, each frame turns every ring by the change in pointer angle around the origin.
			draggingEnough = draggingEnough || Math.Sqrt(xDiff * xDiff + yDiff * yDiff) > 0.5f;
			if (draggingEnough) {
				upPlayAngle = Mathf.Atan2 (posDiffReal.y, posDiffReal.x);
				RotateBoard (downPlayAngle, upPlayAngle);
				downPlayAngle = upPlayAngle;


			}
		}
		
		if (state == STATE_QUOTES && dragging && this.demo == 0) {
			Vector2 posDiff = Input.mousePosition;
			Vector2 posDiffReal = Camera.main.ScreenToWorldPoint(posDiff);
			float yDiff = posDiffReal.y - draggingStartY;
			// List drags count after 0.1 units of vertical movement. The start y is then reset
			// every frame, so the list follows the frame-to-frame delta.
			draggingEnough |= Mathf.Abs (yDiff) > 0.1f;
			if (draggingEnough) {
				this.quoteCards.transform.Translate (new Vector3 (0, yDiff, 0));
				draggingStartY = posDiffReal.y;
				PosTitle ();
			}
		}
		
		if (state == STATE_SIGNATURES && dragging && this.demo == 0) {
			Vector2 posDiff = Input.mousePosition;
			Vector2 posDiffReal = Camera.main.ScreenToWorldPoint(posDiff);
			float yDiff = posDiffReal.y - draggingStartY;
			draggingEnough |= Mathf.Abs (yDiff) > 0.1f;
			if (draggingEnough) {
				this.signatureCards.transform.Translate (new Vector3 (0, yDiff, 0));
				draggingStartY = posDiffReal.y;
				PosTitle ();
			}
		}
		
		
		// SCROLL TEXT STUFF
		int ct = smartTexts.Count;
		for (int j = 0; j < ct; j++) {
			TextSprite tb = smartTexts[j];
			// On removal, both j and ct are stepped back so the next sprite, now at index j, is
			// not skipped.
			bool remove = tb.SmartTick();
			if (remove) {
				this.smartTexts.RemoveAt(j);
				j--;
				ct--;
			}
		}
		
		if (state == STATE_PLAY ||
		    state == STATE_SOLVED_PHASED_OUT ||
		    state == STATE_SOLVED_PHASE_IN ||
		    state == STATE_SOLVED_PHASE_OUT) {
			
			// RESIZING...
			if (this.counter % 10 == 0 && this.rings.Count > 0) {
				
				
				int num = this.rings [0].orbs.Count;

				// SPECIAL SIZING...
				if(num == 1)
				{
					foreach (Ring ring in this.rings) {
						
						if (ring.idx == 0) {
							continue;
						}
						
						// The outermost ring is skipped because there is no ring beyond it to
						// trade with.
						if (ring.idx == this.rings.Count - 1) {
							continue;
						}
						
						if (ring.HasRoomForMoreOrbs()) {
							Ring nextRing = this.rings[ring.idx + 1];
							
							if (nextRing.orbs.Count == 0) {
								continue;
							}
							
							int x = UnityEngine.Random.Range(0, nextRing.orbs.Count-1);
							Orb o = nextRing.orbs[x];
							
							nextRing.orbs.Remove(o);
							ring.orbs.Add(o);
							o.ring = ring;
							o.transform.parent = o.ring.transform;
							// Ring layers are the "Ring{n}c" layers, so orbs take the layer one
							// index below their ring's; this assumes that each "Ring{n}" layer
							// comes right before its "c" layer.
							o.gameObject.layer = o.ring.gameObject.layer-1;
							o.GetComponent<Rigidbody>().isKinematic = true;
							
							o.floatingToRing0 = false;
							o.floatingToRing1 = false;
							o.floatingDownToNewRing = true;
							o.floatingUpToNewRing = false;
						}
					}
					
					foreach (Ring ring in this.rings) {
						
						if (ring.idx == 0) {
							continue;
						}
						
						if (ring.idx == this.rings.Count - 1) {
							continue;
						}
						
						if (ring.HasTooManyOrbs()) {
							Ring nextRing = this.rings[ring.idx + 1];
							
							if (ring.orbs.Count == 0) {
								continue;
							}
							
							int x = UnityEngine.Random.Range(0, ring.orbs.Count-1);
							Orb o = ring.orbs[x];
							
							ring.orbs.Remove(o);
							nextRing.orbs.Add(o);
							o.ring = nextRing;
							o.transform.parent = o.ring.transform;
							o.gameObject.layer = o.ring.gameObject.layer-1;
							o.GetComponent<Rigidbody>().isKinematic = true;
							
							o.floatingToRing0 = false;
							o.floatingToRing1 = false;
							o.floatingDownToNewRing = false;
							o.floatingUpToNewRing = true;
						}
					}
					
				}
			}
		}
		
		//////////////////
		
		if (Input.GetButtonDown("Fire1")) {
			
			// A press after phase-out starts phase-in and speeds up any running text sprites.
			// Presses during the other two solve phases are ignored.
			if (state == STATE_SOLVED_PHASED_OUT) {
				// phase out complete, phase in
				
				state = STATE_SOLVED_PHASE_IN;
				this.PhaseIn();
				
				foreach (TextSprite tb in smartTexts) {
					tb.accelerateSmart = true;
				}
				
			} else if (state == STATE_SOLVED_PHASE_OUT || state == STATE_SOLVED_PHASE_IN) {
				// ignore resolve/phase stage...
				
			} else if (state == STATE_PLAY) {
				
				Vector2 touched = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				
				// The backdrop's top edge is at liteOrbs y + (ret + 0.5); with GAME_H = 5 and ret
				// = 2 that is -2.5, and presses below it never reach the rings.
				if (touched.y < tileOrbsBackground.transform.position.y + tileOrbsBackground.transform.localScale.y / 2) {
					return;
				}

				// HACK -- START MOUSE SPIN...
				
				downPlayAngle = Mathf.Atan2(touched.y, touched.x);
				
				// downPlayOrb ends up as the last orb within 0.5 units of the press. The release
				// must hit that same orb to count as a tap.
				downPlayOrb = null;
				foreach (Ring c in this.rings) {
					foreach (Orb o in c.orbs) {
						float xdiff = o.transform.position.x - touched.x;
						float ydiff = o.transform.position.y - touched.y;
						
						float dist = xdiff * xdiff + ydiff * ydiff;
						
						if (dist <= 0.5f * 0.5f) {
							// HACK -- START MOUSE SPIN...
							downPlayOrb = o;
						}
					}
				}

            }
		}

		///////////////////
		
		if (Input.GetButtonUp("Fire1") && state == STATE_PLAY) {
			// tap up
			
			if (draggingEnough) {
				draggingEnough = false;
				return;
			}
			
			Vector2 touched = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			
			if (touched.y < tileOrbsBackground.transform.position.y + tileOrbsBackground.transform.localScale.y / 2) {
				return;
			}
			
			upPlayAngle = Mathf.Atan2(touched.y, touched.x);
			
			foreach (Ring c in this.rings) {
				Orb orbHit = null;
				foreach (Orb o in c.orbs) {
					float xdiff = o.transform.position.x - touched.x;
					float ydiff = o.transform.position.y - touched.y;
					
					float dist = xdiff * xdiff + ydiff * ydiff;
					
					if (dist <= 0.5f * 0.5f) {
						if (o == downPlayOrb) {
							orbHit = o;
						}
					}
				}
				
				if (orbHit != null) {
					if (orbHit.chr == 0x2605) {
						OnSolve();
					} else {
						
						// GO TO RING0
						if (orbHit.ring.idx == 0) {
							c.orbs.Remove(orbHit);
							SetTargetToRing1(orbHit);
							
							return;
						}
						
						Ring ring0 = this.rings[0];
						
						// Ratio orbs can only come in from ring 1...
						bool isRatio = orbHit.chr == '\u2681' || orbHit.chr == '\u2682';
						// Die-face orbs are accepted only from ring 1, and only one may sit in
						// ring 0, so an existing one is sent back first. A die orb tapped in an
						// outer ring is ignored, but the tap still returns.
						if (!isRatio || orbHit.ring.idx == 1) {

							// Push any ratio orb already in ring 0 out...
							if (isRatio) {
								foreach (Orb ring0Orb in ring0.orbs) {
									bool isRatio2 = ring0Orb.chr == '\u2681' || ring0Orb.chr == '\u2682';
									if (isRatio2) {
										SetTargetToRing1(ring0Orb);
										break;
									}
								}
							}
 
							c.orbs.Remove(orbHit);
							int ring0Layer = LayerMask.NameToLayer("Ring0");
							ring0.orbs.Add(orbHit);
							orbHit.transform.parent = ring0.transform;
							orbHit.gameObject.layer = ring0Layer;
							orbHit.ring = ring0;
							orbHit.GetComponent<Rigidbody>().isKinematic = true;
							orbHit.reuse = false;
							orbHit.floatingToRing0 = true;
							orbHit.floatingToRing1 = true;

							// Bringing an orb in from ring n lowers its multiplier by n - 1, with
							// a floor of 1; multiplier 3 from ring 3 becomes 1, while orbs from
							// ring 1 keep theirs.
							orbHit.multiplier -= c.idx - 1;
							if (orbHit.multiplier < 1) {
								orbHit.multiplier = 1;
							}
							
							orbHit.UpdateMultiplier();
						}
						
						return;
					}
				}
			}
			
			RotateBoard(downPlayAngle, upPlayAngle);
		}
	}

    /// <summary>
    /// Turns every orb around its ring centre by a2 - a1 radians, keeping its radius and z; an orb
    /// at (2, 0) turned by π/2 ends at (0, 2). A jump of the pointer across the negative x axis
    /// gives a delta near ±2π, which lands in almost the same place. The ToArray snapshot lets the
    /// list change while it is walked.
    /// </summary>
    void RotateBoard(float a1, float a2) {
        Debug.Log("RotateBoard " + a1 + " " + a2);

        foreach (Ring r in this.rings) {
            Orb[] array = r.orbs.ToArray();
            foreach (Orb o in array) {
                double p = Math.Atan2(o.transform.localPosition.y, o.transform.localPosition.x);
                double t = Math.Sqrt(o.transform.localPosition.y * o.transform.localPosition.y + o.transform.localPosition.x * o.transform.localPosition.x);

                p += a2 - a1;
                double x = t * Math.Cos(p);
                double y = t * Math.Sin(p);

                Vector3 position = o.transform.localPosition;
                position.x = (float)x;
                position.y = (float)y;

                o.transform.localPosition = position;
            }
        }
    }

    void OnGUI()
    {

        // During a demo only the demo buttons are drawn, whatever the state.
        if (demo != 0)
        {
            this.OnDemoGUI();
            return;
        }

        if (state == STATE_TITLE)
        {
            this.OnTitlesGUI();
        }

        if (state == STATE_SIGNATURES)
        {
            this.OnSignaturesGUI();
        }

        if (state == STATE_QUOTES)
        {
            this.OnQuotesGUI();
        }

        if (state == STATE_PLAY)
        {
            this.OnGameGUI();
        }

    }

    void OnTitlesGUI()
    {
    }

    // DRAW SIGNATURE INFO
    void OnSignaturesGUI()
    {
    }

    /// <summary>
    /// Shows BACK at the top left, below the banner space, only while the quote list sits below
    /// buttonsBottomY. GUI rectangles count y from the top, so adding bannerHeight clears the top
    /// banner.
    /// </summary>
    void OnQuotesGUI()
    {

        int bannerHeight = this.adOn ? this.CalculateBannerHeight() : 0;

        string msg;

        GUIContent icon;

        GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
        buttonStyle.fontSize = S;
        Font ChangaOneRegular = (Font)Resources.Load("Fonts/ChangaOne-Regular");
        buttonStyle.font = ChangaOneRegular;
        buttonStyle.normal.background = null;
        buttonStyle.hover.background = null;
        buttonStyle.active.background = null;
        buttonStyle.richText = false;

        if (this.quoteCards.transform.position.y < this.buttonsBottomY) {
            msg = " BACK  ";
            icon = new GUIContent();
            icon.image = this.menuSprite.texture;
            icon.text = msg;
            buttonStyle.alignment = TextAnchor.MiddleLeft;
            buttonStyle.normal.textColor = UnityEngine.Color.blue;
            Rect r = new Rect(0, this.BP + bannerHeight, W * 0.333f, S * 1.5f);

            if (GUI.Button(r, icon, buttonStyle))
            {
                this.OnBackFromQuotes();
            }
        }
    }

    /// <summary>
    /// Three buttons, each a third of the screen width: SAVE returns to the quote list, RESET asks
    /// before restarting, and HINT shows the remaining credits.
    /// </summary>
    void OnGameGUI()
    {

        int bannerHeight = this.adOn ? this.CalculateBannerHeight() : 0;

        string msg;

        GUIContent icon;

        GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
        buttonStyle.fontSize = S;
        Font ChangaOneRegular = (Font)Resources.Load("Fonts/ChangaOne-Regular");
        buttonStyle.font = ChangaOneRegular;
        buttonStyle.normal.background = null;
        buttonStyle.hover.background = null;
        buttonStyle.active.background = null;
        buttonStyle.richText = false;

        msg = " SAVE  ";
        icon = new GUIContent();
        icon.image = this.menuSprite.texture;
        icon.text = msg;
        buttonStyle.alignment = TextAnchor.MiddleLeft;
        buttonStyle.normal.textColor = UnityEngine.Color.blue;
        Rect r = new Rect(0, this.BP + bannerHeight, W * 0.333f, S * 1.5f);

        if (GUI.Button(r, icon, buttonStyle))
        {
            this.OnBackFromGame();
        }

        msg = " RESET  ";
        icon = new GUIContent();
        icon.image = this.resetSprite.texture;
        icon.text = msg;
        buttonStyle.alignment = TextAnchor.MiddleLeft;
        buttonStyle.normal.textColor = UnityEngine.Color.blue;
        r = new Rect(W * 0.333f, this.BP + bannerHeight, W * 0.333f, S * 1.5f);

        if (GUI.Button(r, icon, buttonStyle))
        {
            this.OnResetGame();
        }

        msg = " HINT (" + Options.options().numCreditsLeft + ") ";
        icon = new GUIContent();
        icon.image = this.hintSprite.texture;
        icon.text = msg;
        buttonStyle.alignment = TextAnchor.MiddleLeft;
        buttonStyle.normal.textColor = UnityEngine.Color.blue;
        r = new Rect(W * 0.666f, this.BP + bannerHeight, W * 0.333f, S * 1.5f);

        if (GUI.Button(r, icon, buttonStyle))
        {
            this.OnHintGame();
        }
    }

    /// <summary>
    /// In a demo, BACK leaves it. While demoButtonsCounter is positive, the same button reads SAVE
    /// and RESET is shown too, both in a random pale blue that changes on each call. Unity can call
    /// OnGUI several times a frame, and each call here counts the counter down.
    /// </summary>
    void OnDemoGUI()
    {
        int bannerHeight = this.adOn ? this.CalculateBannerHeight() : 0;

        string msg;

        GUIContent icon;

        GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
        buttonStyle.fontSize = S;
        Font ChangaOneRegular = (Font)Resources.Load("Fonts/ChangaOne-Regular");
        buttonStyle.font = ChangaOneRegular;
        buttonStyle.normal.background = null;
        buttonStyle.hover.background = null;
        buttonStyle.active.background = null;
        buttonStyle.richText = false;

        if (this.demoButtonsCounter > 0)
        {
            msg = " SAVE  ";
        }
        else
        {
            msg = " BACK  ";
        }
        icon = new GUIContent();
        icon.image = this.menuSprite.texture;
        icon.text = msg;
        buttonStyle.alignment = TextAnchor.MiddleLeft;
        buttonStyle.normal.textColor = UnityEngine.Color.blue;
        float x = 1;
        if (this.demoButtonsCounter > 0)
        {
            x = UnityEngine.Random.Range(0, 1000) / 1000f;
            buttonStyle.normal.textColor = new UnityEngine.Color(x, x, 1);
        }
        Rect r = new Rect(0, this.BP + bannerHeight, W * 0.333f, S * 1.5f);

        if (GUI.Button(r, icon, buttonStyle))
        {
            this.OnDemoBackFromGame();
        }

        if (demoButtonsCounter > 0)
        {
            msg = " RESET  ";
            icon = new GUIContent();
            icon.image = this.resetSprite.texture;
            icon.text = msg;
            buttonStyle.alignment = TextAnchor.MiddleLeft;
            buttonStyle.normal.textColor = UnityEngine.Color.blue;
            if (demoButtonsCounter > 0)
            {

                // The x drawn above is reused here, so both buttons flicker in the same colour.
                buttonStyle.normal.textColor = new UnityEngine.Color(x, x, 1);
            }
            r = new Rect(W * 0.333f, this.BP + bannerHeight, W * 0.333f, S * 1.5f);

            if (GUI.Button(r, icon, buttonStyle))
            {
                this.OnDemoResetGame();
            }

            demoButtonsCounter--;
        }

        if (demoAudioOn) { 

            msg = " VOICE PLAYBACK IN PROGRESS ";
            icon = new GUIContent();
            icon.image = this.audioSprite.texture;
            icon.text = msg;
            buttonStyle.alignment = TextAnchor.MiddleLeft;
            buttonStyle.normal.textColor = UnityEngine.Color.black;
            Rect r2 = new Rect(W / 20f, this.BP + bannerHeight + S * 2f, W, S * 0.75f);

            buttonStyle.fontSize = S / 2;
            GUI.Label(r2, icon, buttonStyle);

            demoButtonsCounter--;

        }
    }

    /// <summary>
    /// Returns to the author list: the cards are rebuilt below the screen and rise through
    /// FixedUpdate's MinY branch, while the quote list slides away.
    /// </summary>
    void OnBackFromQuotes()
    {
        this.state = STATE_SIGNATURES;
        this.CreateSignatureCards();
        this.quoteCardsSpeed = 0;
        this.quoteCardsHide = true;
    }

    void OnBackFromGame()
    {
        // Setting gameId to 0 makes OrderOrbs stop after its current wait, and the state change
        // below ends its loop as well.
        this.gameId = 0; // Ths should kill OrderOrbs...

        tileOrbsBackground.SetActive(false);

        // WRITE SOLVES WORDS TO THE DATABASE
        if (this.demo == 0) {
            Trivia.c ().WriteSolvedWords();
        }

        this.state = STATE_QUOTES;
        CreateQuoteCards ();

        foreach (Ring c in rings) {
            // The rings and tiles are only flagged here, and the list is emptied so the rest of
            // this script stops using them.
            c.phasingOutComplete = true;
        }
        rings.Clear ();


        Orb[] orbs2 = this.liteOrbs.GetComponentsInChildren<Orb> ();
        foreach (Orb o2 in orbs2) {
            o2.fallComplete = true;
        }


    }

    void OnResetGame()
    {
        // The native dialog only calls OnResetGameOk on Yes; No does nothing.
        MobileNativePopups.OpenAlertDialog("End Game?", "Are you sure you want to reset current game?", "Yes", "No",
            () => { this.OnResetGameOk(); },
            () => { });
    }
    /// <summary>
    /// Deletes the puzzle's solved words, reloads the same puzzle, tears down rings and tiles as
    /// BACK does, and builds a fresh game.
    /// </summary>
    void OnResetGameOk()
    {
        Trivia.c().DeleteSolvedWords();

        Trivia.cSpecificPuzzle(Trivia.c()._currentPuzzleId, this.demo);

        // Clear all the rings...
        foreach (Ring c in rings) {
            c.phasingOutComplete = true;
        }
        rings.Clear ();

        Orb[] orbs2 = this.liteOrbs.GetComponentsInChildren<Orb> ();
        foreach (Orb o2 in orbs2) {
            o2.fallComplete = true;
        }

        // Resize rings as...
        this.CreateGame ();
    }

    /// <summary>
    /// Asks for confirmation only when a credit is left and some word is still unsolved.
    /// </summary>
    void OnHintGame()
    {
        if (Options.options ().numCreditsLeft <= 0) {
            return;
        }

        if (!Trivia.c().AnyUnsolvedWords()) {
            return;
        }
        
        MobileNativePopups.OpenAlertDialog("Solve a Word?", "Solve a random word?  (You have " + Options.options ().numCreditsLeft + 
                                 " solve" + (Options.options ().numCreditsLeft == 1 ? "" : "s") + " left and earn 1 per " +
                                 "puzzle solved)\n\n(Prof Quill: Please don't do it, save and come back to the puzzle later and odds are you will solve it)",
                                 "Yes", "No",
                                 () => { this.OnHintGameOk(); },
                                 () => { });
    }
    /// <summary>
    /// Refused while a DemoTouch run is active (demoId nonzero). The credit is spent before the
    /// scripted touches start. The command string is a space, the word's letters and '_', so the
    /// letters are touched in order and then solved.
    /// </summary>
    void OnHintGameOk()
    {
        if (this.demoId != 0) {
            return;
        }

        string word = Trivia.c ().GetRandomUnResolvedWord ();
        Debug.Log ("word " + word);
        Options.options ().UseCredit ();

        // START DEMO
	      this.demoId = UnityEngine.Random.Range(1, 1000000);

	      StartCoroutine(DemoTouch (this.demoId, " " + word + "_"));

    }

	/// <summary>
	/// Plays the clip for the current demo (1 About, 2 Rules, 3 Hints) and clears demoAudioOn once
	/// it has played through, but only if no newer demo id has replaced this one.
	/// </summary>
	IEnumerator StartAudio(int myDemoId) {


		audioPlayer = this.GetComponent<AudioSource>();

		if (myDemoId == this.demoId) {

			if (this.demo == 1) {
				audioPlayer.clip = this.aboutAudioClip;
			}
			if (this.demo == 2) {
				audioPlayer.clip = this.rulesAudioClip;
			}
			if (this.demo == 3) {
				audioPlayer.clip = this.hintsAudioClip;
			}
			audioPlayer.Play();

			yield return new WaitForSeconds(audioPlayer.clip.length);

			this.demoAudioOn = false;

		}
	}
	
	/// <summary>
	/// Starts demo wantDemo: fresh demo id, title removed, a fixed category and puzzle per demo, a
	/// new game, the audio and a scripted run of touches.
	/// </summary>
	void EnterDemo() {
		if (this.wantDemo != 0) {

			this.demoAudioOn = true;
			this.demoId = UnityEngine.Random.Range(1, 1000000);

			Debug.Log ("Enter Demo");

			this.demo = this.wantDemo;
			this.wantDemo = 0;
			this.RemoveSecondaryTitle();
			
			if (this.demo == 1) {
				Trivia.cSpecificCategory (24, this.demo);
				Trivia.cSpecificPuzzle (105319366496, this.demo);
			}
			if (this.demo == 2) {
				Trivia.cSpecificCategory (32, this.demo);
				Trivia.cSpecificPuzzle (141470273448, this.demo);
			}
			if (this.demo == 3) {
				Trivia.cSpecificCategory (19, this.demo);
				Trivia.cSpecificPuzzle (85125826019, this.demo);
			}

			// Resize rings as...
			this.CreateGame ();

			StartCoroutine(StartAudio (this.demoId));

			if (this.demo == 1) {
				// Script language for DemoTouch: a letter taps an orb showing it, '_' solves and
				// then phases in, 'w' waits a second, and 'b' starts the flashing demo buttons.
				StartCoroutine(DemoTouch (this.demoId, " DIVIDES_HAIR_IS_WHAT_AND_TRUE_FALSE_"));
			}
			if (this.demo == 2) {
				StartCoroutine(DemoTouch (this.demoId, " STAY_STAY_bHUNGRY_FOOLISH_"));
			}
			if (this.demo == 3) {
				StartCoroutine(DemoTouch (this.demoId, "wwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwwTRUST_TRUCE_TRUTH_JUST_CAUSE_NEVER_DAMAGES_THAT_IS_"));
			}

			
		}
	}
	
	/// <summary>
	/// Steps through the command string. Once myDemoId no longer matches demoId, each remaining
	/// character is skipped with no wait, so a cancelled run drains at once. At the end, demoId is
	/// cleared only if it still belongs to this run.
	/// </summary>
	IEnumerator DemoTouch(int myDemoId, string cmds) {

		foreach (char chr in cmds.ToCharArray()) {

			if (myDemoId != this.demoId) {
				continue;
			}

			if (chr == '_') {
				
				// The waits around OnSolve give phase-out time to finish before phase-in is tried;
				// after each wait the id is checked again.
				yield return new WaitForSeconds(0.5f);
				if (myDemoId != this.demoId) {
					continue;
				}
	
				OnSolve();
				
				yield return new WaitForSeconds(1.5f);
				if (myDemoId != this.demoId) {
					continue;
				}


				if (state == STATE_SOLVED_PHASED_OUT) {
					// phase out complete, phase in
					
					state = STATE_SOLVED_PHASE_IN;
					this.PhaseIn();
					
					foreach (TextSprite tb in smartTexts) {
						tb.accelerateSmart = true;
					}
				}
					
				yield return new WaitForSeconds(1.5f);

			} else if (chr == 'w') {

				yield return new WaitForSeconds(1.0f);

			} else if (chr == 'b') {

				this.demoButtonsCounter = 200;

			} else {
			
			    Orb touchOrb = null;
				Ring ring0 = this.rings[0];
				Ring ring = null;

			    foreach (Ring c in this.rings) {
			      foreach (Orb o in c.orbs) {
			        if (o.actualChr == chr) {
                        touchOrb = o;
						ring = c;

			          // The int form of Random.Range excludes its maximum, so this is always 1 and
			          // the first match in each ring is taken. The outer loop keeps going, so a
			          // match in a later ring replaces one found earlier.
			          if (UnityEngine.Random.Range(1, 2) == 1) {
				          break;
				        }
			        }
			      }
			    }
			
			    if (touchOrb != null) {
			
			        // The lookup uses actualChr, but the star test uses the displayed chr, as the
			        // tap code in Update does.
			        if (touchOrb.chr == 0x2605) {
			          OnSolve();
			        } else if (touchOrb.ring.idx == 0) {
			          ring.orbs.Remove(touchOrb);
			          SetTargetToRing1(touchOrb);
			        } else {
			          ring.orbs.Remove(touchOrb);
			          int ring0Layer = LayerMask.NameToLayer("Ring0");
			          ring0.orbs.Add(touchOrb);
			          touchOrb.transform.parent = ring0.transform;
			          touchOrb.gameObject.layer = ring0Layer;
			          touchOrb.ring = ring0;
			          touchOrb.GetComponent<Rigidbody>().isKinematic = true;
			          touchOrb.reuse = false;
			          touchOrb.floatingToRing0 = true;
			          touchOrb.floatingToRing1 = true;
			
			          // Same multiplier rule as a player tap: minus ring index - 1, with a floor
			          // of 1.
			          touchOrb.multiplier -= ring.idx - 1;
			          if (touchOrb.multiplier < 1) {
			            touchOrb.multiplier = 1;
			          }

			          touchOrb.UpdateMultiplier();
			        }
			      }
			
			    yield return new WaitForSeconds(0.5f);
		  	}

		}

		if (myDemoId == this.demoId) {
			demoId = 0;
		}


	}


	/// <summary>
	/// Leaves a demo: stops OrderOrbs, the audio and the scripted touches, tears down the game and
	/// returns to the author list. audioPlayer is only assigned in StartAudio, so this expects a
	/// demo to have been entered first.
	/// </summary>
	void OnDemoBackFromGame()
	{
		this.gameId = 0; // Ths should kill OrderOrbs...
		
		tileOrbsBackground.SetActive (false);

		this.demoAudioOn = false;

		this.demoId = 0;
		this.audioPlayer.Stop();

		demo = 0;
		demoId = 0;

		// All rings phased out...
		foreach (Ring c in rings) {
			c.phasingOutComplete = true;
		}
		rings.Clear ();
		
		
		Orb[] orbs2 = this.liteOrbs.GetComponentsInChildren<Orb> ();
		foreach (Orb o2 in orbs2) {
			o2.fallComplete = true;
		}
		
		this.state = STATE_SIGNATURES;
		
		// Clearing both flags lets FixedUpdate's MinY branch bring the signature list back up.
		this.signatureCardsHide = false;
		this.signatureCardsHidden = false;
		
	}
	void OnDemoResetGame()
	{

	}

    // Called when the scene is loaded.
    void Awake()
    {

        QualitySettings.vSyncCount = 0;  // VSync must be disabled                               
        Application.targetFrameRate = 60;

        // Awake runs before Start, so loadedPuzzleId is already known when Start picks the title
        // speed.
        this.loadedPuzzleId = Load ();
    }
		
	
	void OnDisable() {
    }

	void OnApplicationQuit() {
		Debug.Log ("OnApplicationQuit");
		
		// Progress is stored only outside demos and only in play or solve states: solved words go
		// to Trivia's store and the puzzle id goes to the save file.
		if (this.demo == 0) {
			if (state == STATE_PLAY || 
				state == STATE_SOLVED_PHASE_IN ||
				state == STATE_SOLVED_PHASE_OUT ||
				state == STATE_SOLVED_PHASED_OUT) {
			
				Trivia.c ().WriteSolvedWords ();
				
				this.Save();
			}
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		Debug.Log ("OnApplicationPause pauseStatus " + pauseStatus);
		
		// Unity calls this both when pausing and when resuming, and both calls save.
		if (this.demo == 0) {
			if (state == STATE_PLAY || 
			    state == STATE_SOLVED_PHASE_IN ||
			    state == STATE_SOLVED_PHASE_OUT ||
			    state == STATE_SOLVED_PHASED_OUT) {
				
				Trivia.c ().WriteSolvedWords ();
				
				this.Save();
			}
		}
	}

	/// <summary>
	/// Writes a 22-byte record: Int16 version 1, Int32 1, Int32 state, Int64 puzzle id and Int32
	/// 999. FileMode.Create replaces any earlier save, and Load reads the same fields in the same
	/// order.
	/// </summary>
	void Save() {

		string file = Application.persistentDataPath + "/save12.dat";
		Debug.Log ("Save to " + file);

		Stream stream = new FileStream(file, FileMode.Create);
		BinaryWriter bw = new BinaryWriter(stream);


		short version = 1;
		bw.Write (version);
		bw.Write (1);

		bw.Write (this.state);
		bw.Write (Trivia.c()._currentPuzzleId);

		Debug.Log ("Save puzzle id "+Trivia.c()._currentPuzzleId);

		bw.Write (999);
		bw.Close ();
	}

	/// <summary>
	/// Reads the single save slot once. The file is renamed to the -prev name before it is read and
	/// deleted afterwards, so the next launch starts fresh. It returns 0 when there is no file or
	/// the version is above 1; the stored state is read but only the puzzle id is returned.
	/// </summary>
	long Load() {

		string file = Application.persistentDataPath + "/save12.dat";
		string file2 = Application.persistentDataPath + "/save12-prev.dat";
		Debug.Log ("Load from " + file2);

		if (File.Exists (file)) {

			if (File.Exists (file2)) {
				File.Delete (file2);
			}
			File.Move(file, file2);

			Stream stream = new FileStream(file2, FileMode.Open);
			BinaryReader br = new BinaryReader(stream);
			
			int version = br.ReadInt16 ();
			if (version > 1) {
				br.Close ();
				return 0;
			}
			
			int b2 = br.ReadInt32 ();
			
			int readState = br.ReadInt32 ();
			long readCurrentPuzzleId = br.ReadInt64 ();
			
			Debug.Log ("readState " + readState);
			Debug.Log ("readCurrentPuzzleId " + readCurrentPuzzleId);
			
			int end999 = br.ReadInt32 ();
			Debug.Log ("end999 " + end999);
			
			br.Close ();

			File.Delete (file2);

			if (File.Exists (file2)) {
				Debug.Log ("Still Exists");
			}

			return readCurrentPuzzleId;
			
		}

		return 0;
	}

	void RequestBanner() 
	{
		string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

		// The banner sits at the top of the screen, which is why the GUI methods move their
		// buttons down by bannerHeight.
		this.bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);

		if (this.bannerView == null)
			return;
		AdRequest request = new AdRequest.Builder().Build();
		if (request == null)
			return;
		this.bannerView.LoadAd(request);

		// The handlers only set adShown, true on load and false on failure.
		this.bannerView.OnAdLoaded += this.HandleAdLoaded;
		this.bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
	}

	public void HandleAdLoaded(object sender, EventArgs args) {
		this.adShown = true;
	}

	public void HandleAdFailedToLoad(object sender, EventArgs args) {
		this.adShown = false;
	}

}
