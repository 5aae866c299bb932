/*
 * Shows one of three icon sprites according to mindState. 0 hides the icon and assigns the none
 * sprite; 1 and 2 show it with the some or all sprite; any other value leaves the icon unchanged.
 * Start applies it once, so code that changes mindState later must call UpdateMindState itself.
 */
using UnityEngine;

public class SignatureCard : MonoBehaviour
{
    // 0 none, 1 some, 2 all
    public int mindState;

    public Sprite noneIcon;
    public Sprite someIcon;
    public Sprite allIcon;

    public GameObject backQuad;
    public GameObject icon;
    public GameObject text;

    public int categoryId;

    // Start is called before the first frame update
    void Start()
    {
        UpdateMindState();
    }

    public void UpdateMindState()
    {
        if (mindState == 0)
        {
            icon.gameObject.SetActive(false);
            icon.GetComponent<SpriteRenderer>().sprite = noneIcon;
        }

        if (mindState == 1)
        {
            icon.gameObject.SetActive(true);
            icon.GetComponent<SpriteRenderer>().sprite = someIcon;
        }
        if (mindState == 2)
        {
            icon.gameObject.SetActive(true);
            icon.GetComponent<SpriteRenderer>().sprite = allIcon;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
