using UnityEngine;

/// <summary>
/// One multiplier dot of an orb; the orb creates, places and colours it, so it has no behaviour of
/// its own.
/// </summary>
public class Dot : MonoBehaviour {
}
