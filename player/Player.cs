// The host's part of the engine: the program's start. It builds the main scene, runs frames at 60
// a second, turns typed commands into presses and releases of the pointer, sends the app's
// pause and quit, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;

public class Player
{
    /// <summary>
    /// One frame is 1/60 s while the physics step is 0.02 s, so the engine runs five physics steps
    /// in every six frames.
    /// </summary>
    const float FrameTime = 1f / 60;
    const string Usage = "commands: tap X Y | drag X1 Y1 X2 Y2 | wait SECONDS | screen | pause | quit";

    public static void Main(string[] args)
    {
        // By default the data lives in a quote-puzzle folder under the user's local application
        // data; --data replaces it.
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "quote-puzzle");
        string statusUrl = null;
        // Arguments are read as flag-value pairs. An unknown flag is skipped along with its value,
        // and a final flag with no value is ignored.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--status-url") statusUrl = args[i + 1];
        }
        // The folder is created before Build points the engine's persistent data path at it, so it
        // exists by the first frame.
        Directory.CreateDirectory(data);
        MainScene.Build(data, statusUrl);
        var player = new Player();
        Console.WriteLine(Usage);
        string line;
        // The loop ends at end of input or on quit, and the quit message is sent in both cases.
        while ((line = Console.In.ReadLine()) != null && player.Run(line))
        {
        }
        player.Quit();
    }

    // Runs one command; false for quit.
    public bool Run(string line)
    {
        // Runs of spaces count as one separator, so a blank line gives no words, FirstOrDefault
        // gives null and nothing happens. Words beyond those a command uses are ignored.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null: break;
                // A missing argument throws IndexOutOfRangeException and a word that is not a
                // number throws FormatException; both are caught below and print the usage.
                case "tap": Tap(Number(words[1]), Number(words[2])); break;
                case "drag": Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); break;
                case "wait": Wait(Number(words[1])); break;
                case "screen": Console.Write(Screen()); break;
                // Only a pause with the value true is ever sent; no command resumes the app.
                case "pause": Engine.Send("OnApplicationPause", true); break;
                case "quit": return false;
                default: Console.WriteLine(Usage); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine(Usage);
        }
        return true;
    }

    /// <summary>
    /// The invariant culture reads "1.5" with a dot, whatever the machine's locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step(FrameTime);
    }

    /// <summary>
    /// Seconds are rounded to whole frames: wait 1 runs 60 frames, wait 0.01 runs one frame and
    /// wait 0.005 runs none.
    /// </summary>
    public void Wait(float seconds) => Frames((int)Math.Round(seconds / FrameTime));

    /// <summary>
    /// With zero moves, Drag's loop never runs, so nothing is divided by zero. A tap then takes two
    /// frames, one for the press and one for the release.
    /// </summary>
    public void Tap(float x, float y) => Drag(x, y, x, y, 0);

    // Press at the first point, move to the second over the frames, release there.
    public void Drag(float x1, float y1, float x2, float y2, int frames = 10)
    {
        Input.mousePosition = new Vector3(x1, y1);
        // The press gets a frame of its own because Input.EndFrame clears it after every step, so
        // scripts see GetButtonDown in exactly that one frame.
        Input.Press();
        Frames(1);
        for (int i = 1; i <= frames; i++)
        {
            // Move i lands i/frames of the way along, so the last move falls exactly on the end
            // point. The default ten moves make a drag last twelve frames, or 0.2 s.
            Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / frames, y1 + (y2 - y1) * i / frames);
            Frames(1);
        }
        Input.Release();
        // Like the press, the release is seen in one frame only.
        Frames(1);
    }

    public void Quit() => Engine.Send("OnApplicationQuit");

    // What the screen shows, top to bottom, in the coordinates tap takes: texts (a row's texts on
    // one line, a hidden tile as _), icons, cards, the GUI drawn in the last frame and the banner.
    public string Screen()
    {
        int width = UnityEngine.Screen.width, height = UnityEngine.Screen.height;
        Camera camera = Camera.main;
        // On the 1920-pixel screen with orthographic size 10 the scale is 96, so world (0, 0)
        // under the camera at (0, 0) maps to (540, 960). Y grows upward, as in
        // Input.mousePosition, which tap sets.
        float scale = height / (2 * camera.orthographicSize);
        Vector3 eye = camera.transform.position;
        float X(float x) => (x - eye.x) * scale + width / 2f;
        float Y(float y) => (y - eye.y) * scale + height / 2f;
        // An object with no Renderer counts as seen, while one whose colour has alpha 0 does not.
        bool Seen(Component c) => c.GetComponent<Renderer>() == null || c.GetComponent<Renderer>().material.color.a > 0;
        bool InView(float x, float y) => x >= 0 && x <= width && y >= 0 && y <= height;

        var items = new List<(int y, int x, string kind, string what)>();
        foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>())
        {
            string shown = text.text == "\0" ? "_" : text.text;
            Vector3 at = text.transform.position;
            // Empty and whitespace-only texts are left out.
            if (shown.Trim().Length > 0 && Seen(text) && InView(X(at.x), Y(at.y)))
                items.Add(((int)Math.Round(Y(at.y)), (int)Math.Round(X(at.x)), "text", shown));
        }
        foreach (SpriteRenderer icon in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>())
        {
            Vector3 at = icon.transform.position;
            if (icon.sprite != null && Seen(icon) && InView(X(at.x), Y(at.y)))
                items.Add(((int)Math.Round(Y(at.y)), (int)Math.Round(X(at.x)), "icon", icon.sprite.name));
        }
        foreach (BoxCollider card in UnityEngine.Object.FindObjectsOfType<BoxCollider>())
        {
            Vector3 at = card.transform.position, size = card.transform.lossyScale;
            float top = Y(at.y + size.y / 2), bottom = Y(at.y - size.y / 2), left = X(at.x - size.x / 2), right = X(at.x + size.x / 2);
            // Every BoxCollider that overlaps the screen at all is listed as a card, placed in the
            // order by its top-left corner.
            if (top > 0 && bottom < height && right > 0 && left < width)
                items.Add(((int)Math.Round(top), (int)Math.Round(left), "card", $"x {left:0}-{right:0} y {bottom:0}-{top:0}"));
        }
        // GUI rectangles measure y downward from the top, so height - rect.y turns the top edge
        // into the upward screen y the other items use. For example, a rect at y 0 that is 100
        // tall spans y 1820 to 1920.
        foreach (var (kind, rect, text) in GUI.drawn)
            items.Add(((int)Math.Round(height - rect.y), (int)Math.Round(rect.x), kind,
                $"\"{text.Trim()}\" x {rect.x:0}-{rect.x + rect.width:0} y {height - rect.y - rect.height:0}-{height - rect.y:0}"));

        var screen = new StringBuilder();
        if (BannerView.Loaded != null) screen.AppendLine("banner ad at the " + BannerView.Loaded.position.ToString().ToLowerInvariant());
        // Items run from top to bottom, then left to right. Texts with the same rounded y share
        // one line, so texts one pixel apart in y print on separate lines. Icons, cards and GUI
        // items print one per line.
        foreach (var row in items.OrderByDescending(i => i.y).ThenBy(i => i.x).GroupBy(i => (i.y, i.kind == "text")))
        {
            if (row.Key.Item2)
                screen.AppendLine($"text y {row.Key.y}: " + string.Join("  ", row.Select(i => i.what + " @" + i.x)));
            else
                foreach (var item in row) screen.AppendLine(item.kind == "icon" ? $"icon {item.what} @{item.x},{item.y}" : $"{item.kind} {item.what}");
        }
        return screen.ToString();
    }
}
