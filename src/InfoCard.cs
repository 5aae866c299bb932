using UnityEngine;

/// <summary>
/// Holds references to a back quad and a text object; it has no behaviour of its own.
/// </summary>
public class InfoCard : MonoBehaviour {
    public GameObject backQuad;
    public GameObject text;

    // Start is called before the first frame update
    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }
}
