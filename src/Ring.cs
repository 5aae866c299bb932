/*
 * Keeps one ring of character orbs around the world origin. Start sizes and spawns the orbs, a
 * star orb for index 0, and an optional center object. Each physics step then pushes the orbs
 * apart and toward the ring through their Rigidbodies, and eases the radius toward the arc the
 * orbs fill, counting one unit of arc per orb. Update caps how far each orb may sit from the
 * origin. Limits come from GameScene.gs.rings[idx - 1], so a ring's inner neighbour must sit in
 * that list one index lower. Setting phasingOutComplete stops all of this and removes the ring
 * once its child orbs are gone.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ring : MonoBehaviour
{
    // Public members
    public int idx;
    /// <summary>
    /// Zero means the count is derived from the circumference in Start. -1 skips creating the
    /// center and, as the spawn loop bound, spawns no regular orbs.
    /// </summary>
    public int numStartOrbs;
    /// <summary>
    /// Extra radius added only to the center's scale; it drops by 0.01 each physics step while
    /// above zero.
    /// </summary>
    public float boostRadius;

    public Orb anOrb;
    public Center aCenter;

    /// <summary>
    /// Once true, Update stops, and so do the sliding and sizing. FixedUpdate hands the flag to
    /// each child orb and destroys the ring when none remain.
    /// </summary>
    public bool phasingOutComplete;

    public Center center = null;
    public float radius = 3f;
    public float minRadius = 3f;
    /// <summary>
    /// Gap kept between this ring's radius and the inner ring's radius, both when resizing and when
    /// deciding whether there is room.
    /// </summary>
    public float minRadiusDelta = 1f;
    /// <summary>
    /// Every orb this ring moves, sizes for and counts; CreateOrbs fills it.
    /// </summary>
    public List<Orb> orbs = new List<Orb>();

    // Start is called before the first frame update
    void Start()
    {
        // A starting radius below minRadius would otherwise make FixedUpdateSizeRing grow the ring
        // on every step until it reached minRadius.
        if (minRadius > radius)
        {
            minRadius = radius;
        }

        // Example: radius 3 gives floor(2π × 3.5) = 21 starting orbs.
        if (numStartOrbs == 0)
        {
            CalcNumStartOrbs();
        }

        if (numStartOrbs != -1)
        {
            CreateCenter();
        }

        CreateOrbs();
    }

    // Update is called once per frame
    void Update()
    {
        if (phasingOutComplete)
        {
            return;
        }

        // The innermost ring is not clamped. For other rings, each orb's distance from the world
        // origin is capped at radius + 0.5 and its angle is kept. With radius 3, an orb 4 units
        // out is put back at 3.5. Closer orbs keep their distance, and z is reset to 0.
        if (idx != 0)
        {
            for (int i = orbs.Count, k = 0; k < i; k++)
            {
                Orb orb = orbs[k];

                // Not handled as a "normal" on-ring orb
                if (orb.floatingDownToNewRing)
                {
                    continue;
                }
                // Not handled as a "normal" on-ring orb
                if (orb.floatingUpToNewRing)
                {
                    continue;
                }

                // their positon vs ring radius
                float orbPositionXYR = Mathf.Sqrt(orb.transform.position.y * orb.transform.position.y + orb.transform.position.x * orb.transform.position.x);
                float orbPositionXYA = Mathf.Atan2(orb.transform.localPosition.y, orb.transform.localPosition.x);

                if (orbPositionXYR > radius + 0.5f)
                {
                    orbPositionXYR = radius + 0.5f;
                }

                float orbX = orbPositionXYR * Mathf.Cos(orbPositionXYA);
                float orbY = orbPositionXYR * Mathf.Sin(orbPositionXYA);

                orb.transform.position = new Vector3(orbX, orbY, 0);
            }
        }
    }

    // Update is called based on the current physics step
    void FixedUpdate()
    {
        if (phasingOutComplete)
        {
            // While phasing out, each physics step does one of two things. It destroys the ring
            // when no Orb is left under it; otherwise it marks each remaining orb once and turns
            // off its SphereCollider.
            if (GetComponentsInChildren<Orb>().GetLength(0) == 0)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                foreach (Orb orb in GetComponentsInChildren<Orb>())
                {
                    if (!orb.phasingOutComplete)
                    {
                        orb.phasingOutComplete = true;
                        orb.GetComponentInChildren<SphereCollider>().enabled = false;
                    }
                }
            }
            return;
        }

        // Forces are applied before the radius changes, so this step's ring spring uses the radius
        // from the previous step.
        FixedUpdateSlideOrbs();
        FixedUpdateSizeRing();
    }

    /// <summary>
    /// True when the ring is at or above both lower bounds and holds fewer orbs than
    /// floor(2π(radius + 0.5)). With radius 3 the capacity is 21, so this is true while the ring
    /// holds up to 20 orbs.
    /// </summary>
    public bool HasRoomForMoreOrbs()
    {
        if (radius < minRadius)
        {
            return false;
        }

        if (idx > 0)
        {
            float minOuterRadius = GameScene.gs.rings[idx - 1].radius;
            minOuterRadius += minRadiusDelta;
            if (radius < minOuterRadius)
            {
                return false;
            }
        }

        // Calculate the spacing for a singular new orb in our ring
        float circumference = 2 * Mathf.PI * (radius + 0.5f);
        int expectedNumOrbs = (int)circumference;

        int curNumOrbs = orbs.Count;

        if (curNumOrbs < expectedNumOrbs)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Treats each orb as one unit of arc and returns false while the orbs are shorter than the
    /// circumference at radius + 0.5. Otherwise it is true only if capacity at the current radius
    /// exceeds capacity at minRadius by more than one: minRadius 3 gives 21 and radius 3.5 gives
    /// floor(25.13) = 25, so that case is true.
    /// </summary>
    public bool HasTooManyOrbs()
    {
        int curNumOrbs = orbs.Count;
        float circumference = 2 * Mathf.PI * (radius + 0.5f);
        float perimeter = 1.0f * curNumOrbs;

        if (perimeter < circumference - 0.01f)
        {
            return false;
        }

        float minCircumference = 2 * Mathf.PI * (minRadius + 0.5f);
        int lowestExpectedNumOrbs = (int)minCircumference;
        circumference = 2 * Mathf.PI * (radius + 0.5f);
        int actualExpectedNumOrbs = (int)circumference;
        if (actualExpectedNumOrbs > lowestExpectedNumOrbs + 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Eases the radius 1% per step toward orbCount / 2π, then sets the center's scale to the new
    /// diameter plus boost. The step only runs for rings past index 0 that hold at least one orb.
    /// </summary>
    void FixedUpdateSizeRing()
    {
        // Inner ring shrinks handled elsewhere
        if (idx == 0)
        {
            return;
        }

        int curNumOrbs = orbs.Count;

        // Edge case
        if (curNumOrbs < 1)
        {
            return;
        }

        // Start calculations at min radius
        if (radius < minRadius)
        {
            // Below either bound, the radius creeps up by 0.01 per step before the comparison
            // below.
            radius += 0.01f;
        }

        // Start calculations outside of inner rings
        if (idx > 0)
        {
            float minOuterRadius = GameScene.gs.rings[idx - 1].radius;
            minOuterRadius += minRadiusDelta;
            if (radius < minOuterRadius)
            {
                radius += 0.01f;
            }
        }

        // Calculate the spacing for a singular new orb in our ring
        float circumference = 2 * Mathf.PI * (radius + 0.5f);

        float actualCircumference = 1.0f * curNumOrbs;

        // Too few orbs for the circumference, so the ring shrinks. Example: radius 3 with 15 orbs
        // gives an ideal of 15/2π ≈ 2.387, and 3 × 0.99 + 0.02387 − 0.01 ≈ 2.984, which the clamp
        // lifts back to a minRadius of 3.
        if (actualCircumference < circumference - 0.01f)
        {
            // Find how much radial to keep all orbs exactly together
            float idealRadius = ((actualCircumference) / (2 * Mathf.PI));

            // Distribute it over 100 frames
            float newRadius = (radius) * 0.99f + idealRadius * 0.01f;

            // Don't go too far
            newRadius -= 0.01f;
            // Shrinking never goes below minRadius or below the inner ring's radius plus
            // minRadiusDelta.
            if (newRadius < minRadius)
            {
                newRadius = minRadius;
            }

            // Constrain within idx ring
            if (idx > 0)
            {
                float minOuterRadius = GameScene.gs.rings[idx - 1].radius;
                minOuterRadius += minRadiusDelta;
                if (newRadius < minOuterRadius)
                {
                    newRadius = minOuterRadius;
                }
            }

            // Use that radius
            radius = newRadius;

            if (center != null)
            {
                // The center's x and y scale become (radius + boostRadius) × 2. The scale changes
                // only on steps where the radius moves.
                center.transform.localScale = new Vector3((radius+boostRadius)*2, (radius+boostRadius)*2, center.transform.localScale.z);
            }
        }
        else if (actualCircumference > circumference + 0.01f)
        {
            // Find how much radial to keep all orbs exactly together
            float idealRadius = ((actualCircumference) / (2 * Mathf.PI));

            // Distribute it over 100 frames
            float newRadius = (radius) * 0.99f + idealRadius * 0.01f;

            // Don't go too far
            newRadius += 0.01f;

            // Use that radius
            radius = newRadius;

            // Growing has no upper clamp and adds 0.01 on top of the 1% blend. A crowded ring
            // therefore widens every step until the orb count no longer exceeds the circumference
            // by more than 0.01.
            if (center != null)
            {
                center.transform.localScale = new Vector3((radius + boostRadius) * 2, (radius + boostRadius) * 2, center.transform.localScale.z);
            }
        }

        // The new boost value reaches the center on the next step that resizes.
        if (boostRadius > 0)
        {
            boostRadius -= 0.01f;
        }
    }

    /// <summary>
    /// Moves orbs by force, not by setting positions. Each orb sums a repulsion from every other
    /// orb, a pull toward the origin when it sits more than 0.2 beyond radius + 0.5, and a tiny
    /// random jitter, then pushes its Rigidbody.
    /// </summary>
    void FixedUpdateSlideOrbs()
    {
        int n = orbs.Count;
        float[] positionsX = new float[n];
        float[] positionsY = new float[n];

        // Positions are read once, so every pair in this step uses the same snapshot.
        for (int i = 0; i < n; i++)
        {
            positionsX[i] = orbs[i].transform.position.x;
            positionsY[i] = orbs[i].transform.position.y;
        }

        for (int i = 0; i < n; i++)
        {
            Orb orb = orbs[i];

            // Two-dimensional spring force
            float xForce = 0;
            float yForce = 0;
            for (int k = 0; k < n; k++)
            {
                Orb orbK = orbs[k];
                if (orb == orbK)
                {
                    continue;
                }

                float deltaX = positionsX[i] - positionsX[k];
                float deltaY = positionsY[i] - positionsY[k];
                // Coincident orbs are skipped, since 1 / 0 would make the force infinite.
                if (deltaX == 0 && deltaY == 0)
                {
                    continue;
                }
                float springMagnitude = 5;
                float distanceSquared = (deltaX * deltaX + deltaY * deltaY);

                // If distance is 0, force is inf
                // If distance is large, force is 0
                float forceMagnitude = 1 / (distanceSquared);
                float direction;

                // Each axis gets the full 5 / d², signed by that axis's own delta, with a zero
                // delta counting as positive. An orb 1 unit right of another gets (+5, +5).
                direction = deltaX < 0 ? -1 : 1;
                xForce += direction * forceMagnitude * springMagnitude;

                direction = deltaY < 0 ? -1 : 1;
                yForce += direction * forceMagnitude * springMagnitude;
            }

            float deltaWX = 0 - positionsX[i];
            float deltaWY = 0 - positionsY[i];
            float ringDistance = Mathf.Sqrt(deltaWX*deltaWX + deltaWY*deltaWY);
            // The ring spring is zero while the orb is less than 0.2 beyond radius + 0.5, or
            // anywhere inside it. Otherwise it is five times the excess, times the unnormalized
            // vector to the origin. Radius 3 with an orb at distance 4 gives 5 × 0.5 = 2.5 times a
            // vector of length 4, so 10 inward.
            float ringSpringMagnitude = ringDistance - radius - 0.5f;
            if (ringSpringMagnitude < 0.2f)
            {
                ringSpringMagnitude = 0;
            }
            ringSpringMagnitude *= 5;

            xForce += ringSpringMagnitude * deltaWX;
            yForce += ringSpringMagnitude * deltaWY;

            // Random.Range with ints excludes 100, so each axis gets a jitter from −0.0005 to
            // +0.00049.
            xForce = xForce + Random.Range(0, 100) / 100000.0f - 0.0005f;
            yForce = yForce + Random.Range(0, 100) / 100000.0f - 0.0005f;

            Vector3 force = new Vector3(xForce, yForce, 0);

            float forceSpeedConstant = 2;
            var rb = orb.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // The force is scaled by 2 and by the fixed step. An orb without a Rigidbody is
                // only logged.
                rb.AddForce(force * forceSpeedConstant * Time.fixedDeltaTime, ForceMode.Force);
            }
            else
            {
                Debug.Log("No Rigidbody for addForce");
            }
        }
    }

    /// <summary>
    /// One orb per unit of arc at radius + 0.5, truncated.
    /// </summary>
    void CalcNumStartOrbs()
    {
        float circumference = 2 * Mathf.PI * (radius + 0.5f);

        numStartOrbs = (int)circumference;
    }

    /// <summary>
    /// The center is parented to the ring and shares its layer; FixedUpdateSizeRing later sets its
    /// scale.
    /// </summary>
    void CreateCenter()
    {
        center = Instantiate(aCenter);
        center.transform.parent = transform;
        center.gameObject.layer = gameObject.layer;
    }

    /// <summary>
    /// Trivia's solved words are initialised before any characters are drawn.
    /// </summary>
    void CreateOrbs()
    {
        Trivia.c().InitSolvedWords();

        // idx 0 is the inner ring holding only the star orb
        if (idx == 0)
        {
            Orb newOrb = Instantiate(anOrb);
            newOrb.chr = '★';
            newOrb.transform.parent = transform;
            newOrb.ring = this; // Ring is invisible pipeline to backend ring

            newOrb.gameObject.layer = gameObject.layer-1;

            newOrb.transform.localPosition = new Vector3(0, 0, 0);

            Renderer mr = newOrb.GetComponent<Renderer>();
            mr.material.color = new Color(0.5f, 0.0f, 0.5f);

            orbs.Add(newOrb);
        }

        // Regular orbs are spread evenly at radius, not radius + 0.5. The loop stops early once
        // Trivia.c().HasFreqLetter() is false, leaving fewer than numStartOrbs. With 21 orbs the
        // angle step is 2π/21 ≈ 0.299 rad.
        for (int i = 0; i < numStartOrbs; i++)
        {
            if (!Trivia.c().HasFreqLetter())
            {
                break;
            }

            char chr = Trivia.c().GetFreqUpperLetter();

            float theta = 2 * Mathf.PI * i / numStartOrbs;
            float xPosition = radius * Mathf.Cos(theta);
            float yPosition = radius * Mathf.Sin(theta);

            Orb newOrb = Instantiate(anOrb);
            
            newOrb.actualChr = chr;
            newOrb.chr = chr;
            newOrb.transform.parent = transform;
            newOrb.ring = this; // Ring is invisible pipeline to backend ring
            newOrb.gameObject.layer = gameObject.layer - 1; // Our render is on top, orbs should be below others
            newOrb.transform.localPosition = new Vector3(xPosition, yPosition, 0);
       
            // The orb's multiplier is set to the ring index and then applied through
            // UpdateMultiplier.
            newOrb.multiplier = idx;
            newOrb.UpdateMultiplier();

            orbs.Add(newOrb);
        }
    }


    void FixedUpdateBad()
    {
        int n = orbs.Count;
        if (n < 2)
        {
            return;
        }
        float[] angles = new float[orbs.Count];
        for (int i = 0; i < n; i++)
        {
            Orb leftOrb = orbs[(i - 1 + n) % n];
            Orb rightOrb = orbs[i];
            Orb rightRightOrb = orbs[(i + 1) % n];

            float curAngle = Mathf.Atan2(rightOrb.transform.localPosition.y, rightOrb.transform.localPosition.x);

            angles[i] = curAngle;
        }

        for (int i = 0; i < n; i++)
        {
            Orb leftOrb = orbs[(i - 1 + n) % n];
            Orb rightOrb = orbs[i];
            Orb rightRightOrb = orbs[(i + 1) % n];
            float leftAngle = angles[(i - 1 + n) % n];
            float curAngle = angles[i];
            float rightAngle = angles[(i + 1) % n];

            // Check delta from left to me
            float leftDeltaAngle = curAngle - leftAngle;
            if (leftDeltaAngle < 0)
            {
                    leftDeltaAngle += 2 * Mathf.PI;
            }
            // Check delta from me to right
            float rightDeltaAngle = rightAngle - curAngle;
            if (rightDeltaAngle < 0)
            {
                rightDeltaAngle += 2 * Mathf.PI;
            }

            Debug.Log("" + leftDeltaAngle + " " + rightDeltaAngle);

            if (Random.Range(0, 100) < 50)
            {
                if (leftDeltaAngle < rightDeltaAngle)
                {
                    float theta = curAngle - 0.01f;
                    float xPosition = radius * Mathf.Cos(theta);
                    float yPosition = radius * Mathf.Sin(theta);
                    rightOrb.transform.localPosition = new Vector3(xPosition, yPosition, 0);
                }
                else if (leftDeltaAngle > rightDeltaAngle)
                {
                    float theta = curAngle + 0.01f;
                    float xPosition = radius * Mathf.Cos(theta);
                    float yPosition = radius * Mathf.Sin(theta);
                    rightOrb.transform.localPosition = new Vector3(xPosition, yPosition, 0);
                }
            }
            else
            {
                if (leftDeltaAngle > rightDeltaAngle)
                {
                    float theta = curAngle + rightDeltaAngle/10;
                    float xPosition = radius * Mathf.Cos(theta);
                    float yPosition = radius * Mathf.Sin(theta);
                    rightOrb.transform.localPosition = new Vector3(xPosition, yPosition, 0);
                }
                else if (leftDeltaAngle < rightDeltaAngle)
                {
                    float theta = curAngle - leftDeltaAngle/10;
                    float xPosition = radius * Mathf.Cos(theta);
                    float yPosition = radius * Mathf.Sin(theta);
                    rightOrb.transform.localPosition = new Vector3(xPosition, yPosition, 0);
                }
            }
        }
    }
}
