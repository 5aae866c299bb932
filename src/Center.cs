using UnityEngine;

/// <summary>
/// The disc behind a ring; the ring creates it and scales it to its diameter, so it has no
/// behaviour of its own.
/// </summary>
public class Center : MonoBehaviour {
}
