// The main scene, built in code: what the scene file holds in the engine's editor — the camera,
// the layer table, the prefabs and the scene objects that GameScene's fields point at — in plain
// colours with blank placeholder art and silent placeholder clips.
using System;
using System.IO;
using UnityEngine;

public static class MainScene
{
    // The free edition's id; the paid edition's no-ads check reads it.
    const string Identifier = "com.example.quotepuzzle";

    /// <summary>
    /// Sets the engine's global state first: the paths, identifier and version, a 1080 by 1920
    /// screen at 480 dpi, and the layer table and collision matrix. It then builds the camera, the
    /// prefabs and the scene objects, wiring each prefab's component into the fields of the prefabs
    /// that hold it and of GameScene, and hands back GameScene.
    /// </summary>
    public static GameScene Build(string dataPath, string statusUrl)
    {
        Application.persistentDataPath = dataPath;
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Application.identifier = Identifier;
        Application.version = typeof(MainScene).Assembly.GetName().Version.ToString(2);
        Screen.width = 1080;
        Screen.height = 1920;
        Screen.dpi = 480;
        // Each ring gets a pair of layers, the even one for its orbs and the odd one for its
        // centre: ring 0 uses 8 and 9, and ring 5 uses 18 and 19. The matrix below keeps a pair of
        // layers colliding only where both share a pair number (layer / 2) and they are not both
        // odd. So 14 with 14 (ring 3's orbs) and 14 with 15 (an orb and its centre) collide, while
        // 15 with 15 and 14 with 16 do not. Every layer below 8 collides with nothing, including
        // layer 2, which the orb prefab starts on.
        for (int ring = 0; ring <= 5; ring++)
        {
            LayerMask.names[8 + 2 * ring] = "Ring" + ring;
            LayerMask.names[9 + 2 * ring] = "Ring" + ring + "c";
        }
        // The collision matrix: a ring's orbs touch each other and their ring's centre disc.
        for (int layer1 = 0; layer1 < 32; layer1++)
            for (int layer2 = 0; layer2 < 32; layer2++)
                Physics.IgnoreLayerCollision(layer1, layer2, layer1 < 8 || layer2 < 8 || layer1 / 2 != layer2 / 2 || (layer1 % 2 == 1 && layer2 % 2 == 1));

        var camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        // With orthographic size 10 the view is 20 units tall, so on the 1920-pixel screen one
        // unit is 96 pixels and the 1080-pixel width spans 11.25 units. The camera sits at z -10
        // and looks along +z, so objects with smaller z are nearer to it.
        camera.AddComponent<Camera>().orthographicSize = 10;

        // Prefabs
        GameObject textSprite = Engine.Prefab("TextSprite");
        textSprite.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        textSprite.AddComponent<TextMesh>();
        // The prefab's text is painted white, while texts made by Text below are black.
        Paint(textSprite, Color.white);
        TextSprite aTextSprite = textSprite.AddComponent<TextSprite>();

        GameObject dot = Engine.Prefab("Dot");
        dot.transform.localScale = new Vector3(0.15f, 0.15f, 0.15f);
        Paint(dot, Color.green);
        Dot aDot = dot.AddComponent<Dot>();

        GameObject orb = Engine.Prefab("Orb");
        orb.layer = 2; // "Ignore Raycast": a tile on a card lets the tap through to the card
        Paint(orb, new Color(0.1f, 0.1f, 0.5f));
        // In Physics.Step, each 0.02 s step scales the velocity by 1 - 5 × 0.02 = 0.9, so a pushed
        // orb keeps about a third of its speed after ten steps.
        orb.AddComponent<Rigidbody>().drag = 5;
        orb.AddComponent<SphereCollider>();
        Orb aLiteOrb = orb.AddComponent<Orb>();
        // Prefabs point at the prefabs they hold: the orb at the text sprite and the dot, and the
        // ring below at the orb and the centre.
        aLiteOrb.aTextSprite = aTextSprite;
        aLiteOrb.aDot = aDot;

        GameObject center = Engine.Prefab("Center");
        Paint(center, new Color(0.9f, 0.9f, 1f, 0.3f));
        center.AddComponent<SphereCollider>();
        Center aCenter = center.AddComponent<Center>();

        Ring aRing = Engine.Prefab("Ring").AddComponent<Ring>();
        aRing.anOrb = aLiteOrb;
        aRing.aCenter = aCenter;

        // Both card prefabs share this one set of three icon sprites, and each card starts out
        // showing noneIcon.
        Sprite noneIcon = new Sprite("noneIcon"), someIcon = new Sprite("someIcon"), allIcon = new Sprite("allIcon");

        GameObject signatureCard = Engine.Prefab("SignatureCard");
        SignatureCard aSignatureCard = signatureCard.AddComponent<SignatureCard>();
        // Quad gives each card back a BoxCollider, and these are the scene's only BoxColliders;
        // Player.Screen lists each of them as a card.
        aSignatureCard.backQuad = Quad(signatureCard);
        aSignatureCard.text = Text(signatureCard, "text", "");
        aSignatureCard.icon = Icon(signatureCard, noneIcon);
        aSignatureCard.noneIcon = noneIcon;
        aSignatureCard.someIcon = someIcon;
        aSignatureCard.allIcon = allIcon;

        GameObject quoteCard = Engine.Prefab("QuoteCard");
        QuoteCard aQuoteCard = quoteCard.AddComponent<QuoteCard>();
        aQuoteCard.backQuad = Quad(quoteCard);
        // QuoteCardQuad sits on the quad itself, whose transform is what a raycast on the card's
        // back returns.
        aQuoteCard.backQuad.AddComponent<QuoteCardQuad>();
        aQuoteCard.text = Text(quoteCard, "text", "");
        aQuoteCard.icon = Icon(quoteCard, noneIcon);
        aQuoteCard.tilesAnchor = Child(quoteCard, "tilesAnchor");
        aQuoteCard.noneIcon = noneIcon;
        aQuoteCard.someIcon = someIcon;
        aQuoteCard.allIcon = allIcon;

        GameObject infoCard = Engine.Prefab("InfoCard");
        InfoCard anInfoCard = infoCard.AddComponent<InfoCard>();
        anInfoCard.backQuad = Quad(infoCard);
        anInfoCard.text = Text(infoCard, "text", "");

        // Scene objects
        Status status = new GameObject("Status").AddComponent<Status>();
        // Without a status URL, the Status component keeps its own default serverUrl.
        if (statusUrl != null) status.serverUrl = statusUrl;

        var gameScene = new GameObject("GameScene");
        gameScene.AddComponent<AudioSource>();
        GameScene scene = gameScene.AddComponent<GameScene>();
        scene.aTextSprite = aTextSprite;
        scene.aRing = aRing;
        scene.aLiteOrb = aLiteOrb;
        scene.aSignatureCard = aSignatureCard;
        scene.aQuoteCard = aQuoteCard;
        scene.anInfoCard = anInfoCard;
        scene.titleOrbs = new GameObject("TitleOrbs");
        scene.liteOrbs = new GameObject("LiteOrbs");
        // Hidden objects are inactive, so the engine leaves them out of its live lists and sends
        // them no messages until something activates them.
        scene.tileOrbsBackground = Hidden(Paint(new GameObject("TileOrbsBackground"), new Color(1, 1, 1, 0.8f)));
        scene.signatureCards = new GameObject("SignatureCards");
        scene.quoteCards = new GameObject("QuoteCards");
        scene.rotateHintBackground = Hidden(Paint(new GameObject("RotateHintBackground"), new Color(0, 0, 0, 0.5f)));
        // The background sits at z -4, and the arrows and text at z -5, so the arrows and text lie
        // nearer the camera at z -10, in front of the background.
        scene.rotateHintBackground.transform.localPosition = new Vector3(0, 0, -4);
        scene.rotateHintBackground.transform.localScale = new Vector3(10, 3, 1);
        scene.rotateHintLeftArrow = Hidden(Icon(null, new Sprite("rotateLeftArrow")));
        // At 96 pixels per unit, x -4 and x 4 put the arrows at screen x 156 and 924, and the text
        // at 540, the centre.
        scene.rotateHintLeftArrow.transform.localPosition = new Vector3(-4, 0, -5);
        scene.rotateHintRightArrow = Hidden(Icon(null, new Sprite("rotateRightArrow")));
        scene.rotateHintRightArrow.transform.localPosition = new Vector3(4, 0, -5);
        scene.rotateHintText = Hidden(Text(null, "RotateHintText", "DRAG TO ROTATE THE RINGS"));
        scene.rotateHintText.transform.localPosition = new Vector3(0, 0, -5);
        scene.menuSprite = new Sprite("menu");
        scene.resetSprite = new Sprite("reset");
        scene.hintSprite = new Sprite("hint");
        scene.audioSprite = new Sprite("audio");
        // Silence makes 44100 × 15 mono samples at 44100 Hz, so each placeholder clip lasts 15
        // seconds.
        scene.aboutAudioClip = Silence("about");
        scene.rulesAudioClip = Silence("rules");
        scene.hintsAudioClip = Silence("hints");
        return scene;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        // A null parent leaves the new object at the root, which is how Text and Icon make the
        // hint's top-level objects.
        if (parent != null) child.transform.SetParent(parent.transform);
        return child;
    }

    static GameObject Paint(GameObject go, Color color)
    {
        // Each call adds a new Renderer with its own material. It returns the object so that calls
        // can nest, as in Hidden(Paint(...)).
        go.AddComponent<Renderer>().material.color = color;
        return go;
    }

    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    // The card's back: a unit quad with a collider, which the card's code scales.
    static GameObject Quad(GameObject card)
    {
        // The quad is painted white and left at unit scale.
        GameObject quad = Paint(Child(card, "Quad"), Color.white);
        quad.AddComponent<BoxCollider>();
        return quad;
    }

    static GameObject Text(GameObject parent, string name, string text)
    {
        GameObject go = Paint(Child(parent, name), Color.black);
        // Texts get scale 0.2, the same as the text-sprite prefab.
        go.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        go.AddComponent<TextMesh>().text = text;
        return go;
    }

    static GameObject Icon(GameObject parent, Sprite sprite)
    {
        // Every icon object is named "icon", whatever its sprite.
        GameObject icon = Child(parent, "icon");
        icon.AddComponent<SpriteRenderer>().sprite = sprite;
        return icon;
    }

    // A silent clip as long as the demo's voice-over.
    static AudioClip Silence(string name) => AudioClip.Create(name, 44100 * 15, 1, 44100, false);
}
