using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a queue of position, scale and alpha keyframes, each blended linearly from the last
/// applied values.
/// </summary>
public class TextSprite : MonoBehaviour
{
    /// <summary>
    /// Once set by the Smart methods, this flag is never cleared in this class.
    /// </summary>
    public bool smart; // Flag of whether or not smart stuffing is being used
    public float smartSpeed = 0.05f;
    public float smartProgress;
    public Vector3 lastPosition;
    public Vector3 lastScale;
    public float lastAlpha;
    // The values the last queued keyframe ends on, which the next one queued starts from.
    private Vector3 nextPosition;
    private Vector3 nextScale;
    private float nextAlpha;
    public bool accelerateSmart;
    private bool smartSetupEnded;
    public List<Vector3> positions = new List<Vector3>();
    public List<Vector3> scales = new List<Vector3>();
    public List<float> alphas = new List<float>();

    /// <summary>
    /// Set it through Text so the TextMesh stays in sync.
    /// </summary>
    string text;
    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            text = value;
            GetComponent<TextMesh>().text = text;
        }
    }

    public char chr;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Advances one step and returns true once the queue is empty and the object has been
    /// destroyed. The three lists must stay equal in length, since only alphas.Count is checked.
    /// </summary>
    public bool SmartTick()
    {
        // Smoothen the current value towards the next (if existent)
        if (smartSetupEnded == false)
        {
            // Takes the start values from the live transform on the first tick only.
            smartSetupEnded = true;
            lastPosition = transform.localPosition;
            lastScale = transform.localScale;
            lastAlpha = GetComponent<Renderer>().material.color.a;
        }

        smartProgress += smartSpeed;
        if (accelerateSmart)
        {
            // When accelerating, the speed grows 10% per tick and keeps compounding across
            // keyframes.
            smartSpeed *= 1.1f;
        }
        if (smartProgress > 1.0f)
        {
            smartProgress = 1.0f;
        }

        // An empty queue destroys the whole GameObject, so enqueue before ticking.
        if (alphas.Count == 0)
        {
            Destroy(this.gameObject);
            return true;
        }

        if (lastPosition != positions[0])
        {
            Vector3 newPosition = lastPosition * (1.0f - smartProgress) + positions[0] * smartProgress;
            transform.localPosition = newPosition;
        }
        if (lastScale != scales[0])
        {
            Vector3 newScale = lastScale * (1.0f - smartProgress) + scales[0] * smartProgress;
            transform.localScale = newScale;
        }
        if (lastAlpha != alphas[0])
        {
            Color newColor = GetComponent<Renderer>().material.color;
            newColor.a = lastAlpha * (1.0f - smartProgress) + alphas[0] * smartProgress;
            GetComponent<Renderer>().material.color = newColor;
        }

        // At a keyframe's end its values become the new start and the entry is dropped from all
        // three lists.
        if (smartProgress >= 1.0f)
        {
            smartProgress = 0.0f;

            // Update last references to the values of what info we had stored
            lastPosition = positions[0];
            lastScale = scales[0];
            lastAlpha = alphas[0];

            // Remove the info we previously had stored
            positions.RemoveAt(0);
            scales.RemoveAt(0);
            alphas.RemoveAt(0);
        }

        return false;
    }

    /// <summary>
    /// Sets both the live values and the baseline that the next enqueued keyframe starts from.
    /// </summary>
    public void SmartInit(Vector3 v3Position, Vector3 v3Scale, float a)
    {
        transform.localPosition = lastPosition = nextPosition = v3Position;
        transform.localScale = lastScale = nextScale = v3Scale;
        // Apply transparency
        Color newColor = GetComponent<Renderer>().material.color;
        newColor.a = lastAlpha = nextAlpha = a;
        GetComponent<Renderer>().material.color = newColor;
    }

    /// <summary>
    /// Queues a keyframe that holds the current values, which works as a pause of one keyframe's
    /// length.
    /// </summary>
    public void SmartNop()
    {
        positions.Add(nextPosition);
        scales.Add(nextScale);
        alphas.Add(nextAlpha);
    }

    void SmartSetupStart()
    {
        if (smart)
            return;

        smart = true;
    }

    // Micro-animations: Pending positions and transitions triggered while another may or may not be running
    // The motivation behind this is to achieve things like one-time swipes or timed animations which may get spammed
    // Here you may Smart... Position, scale or alpha (fade out or in) to a value you want to put it in
    public void SmartPosition(Vector2 v2)
    {
        SmartSetupStart();
        // The enqueue methods set the next* fields to the queued target, so successive calls chain
        // from each other's end values rather than from the current on-screen state.
        positions.Add(nextPosition = new Vector3(v2.x, v2.y, nextPosition.z));
        scales.Add(nextScale);
        alphas.Add(nextAlpha);
    }

    public void SmartPositionAlpha(Vector2 v2, float a)
    {
        SmartSetupStart();
        positions.Add(nextPosition = new Vector3(v2.x, v2.y, nextPosition.z));
        scales.Add(nextScale);
        alphas.Add(nextAlpha = a);
    }

    public void SmartAlpha(float a)
    {
        SmartSetupStart();
        positions.Add(nextPosition);
        scales.Add(nextScale);
        alphas.Add(nextAlpha = a);
    }

    public void SmartScale(Vector2 v2)
    {
        SmartSetupStart();
        positions.Add(nextPosition);
        // The Vector2 becomes a Vector3 with z set to 0.
        scales.Add(nextScale = v2);
        alphas.Add(nextAlpha);
    }

    public void SmartScaleAlpha(Vector2 v2, float a)
    {
        SmartSetupStart();
        positions.Add(nextPosition);
        scales.Add(nextScale = v2);
        alphas.Add(nextAlpha = a);
    }
}
