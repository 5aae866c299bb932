using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

// The engine and the game keep static state, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the player does, in a data folder of its own, and plays it through the
// player's taps and screen printout.
public abstract class Game : IDisposable
{
    protected readonly string data = Directory.CreateTempSubdirectory("quotes-").FullName;
    protected readonly Player player = new Player();
    protected GameScene scene;

    // No status server answers here unless a test starts one.
    protected void Start(string statusUrl = "http://127.0.0.1:1/s")
    {
        Engine.Reset();
        Options._options = null;
        UnityEngine.Random.InitState(1);
        scene = MainScene.Build(data, statusUrl);
    }

    // An in-process status server on 127.0.0.1 that answers one request with the reply; the
    // task gives the request's query.
    protected static (string url, System.Threading.Tasks.Task<string> query) StatusServer(string reply)
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new System.Net.HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        var query = System.Threading.Tasks.Task.Run(() =>
        {
            System.Net.HttpListenerContext context = listener.GetContext();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reply);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            listener.Stop();
            return context.Request.Url.Query;
        });
        return ("http://127.0.0.1:" + port + "/s", query);
    }

    // Puts a quote of the test's own in place of an author's quotes, in the data file's layout:
    // four records (ids 1 to 4, so the list is long enough to rest) with no signature, then the
    // rows' ends.
    protected void OwnQuote(int categoryId, string body)
    {
        Application.streamingAssetsPath = data;
        byte[] text = System.Text.Encoding.UTF8.GetBytes(body);
        using var writer = new BinaryWriter(File.Create(Path.Combine(data, categoryId + "1.dat")));
        for (byte id = 1; id <= 4; id++)
        {
            writer.Write(new byte[] { 3, (byte)categoryId, id, 0, 0, 0, 0, 0, 1 });
            writer.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(text.Length));
            writer.Write(text);
        }
        writer.Write(new byte[50]);
    }

    protected void Launch()
    {
        Start();
        player.Wait(4);
    }

    public void Dispose()
    {
        Console.SetIn(new StringReader(""));
        Directory.Delete(data, true);
    }

    protected string Screen => player.Screen();

    protected List<(string text, int x, int y)> Texts() =>
        Screen.Split('\n').Select(line => Regex.Match(line, @"^text y (-?\d+): (.*)$")).Where(m => m.Success)
            .SelectMany(m => m.Groups[2].Value.Split("  ").Select(item => Regex.Match(item, @"^(.*) @(-?\d+)$"))
                .Select(i => (i.Groups[1].Value, int.Parse(i.Groups[2].Value), int.Parse(m.Groups[1].Value))))
            .ToList();

    protected void TapText(string text)
    {
        var found = Texts().First(t => t.text == text);
        player.Tap(found.x, found.y);
    }

    protected List<(string label, int x, int y)> Buttons() =>
        Regex.Matches(Screen, @"(button|label) ""([^""]*)"" x (\d+)-(\d+) y (\d+)-(\d+)")
            .Select(m => (m.Groups[2].Value, (int.Parse(m.Groups[3].Value) + int.Parse(m.Groups[4].Value)) / 2,
                (int.Parse(m.Groups[5].Value) + int.Parse(m.Groups[6].Value)) / 2)).ToList();

    protected void TapButton(string label)
    {
        var button = Buttons().First(b => b.label.StartsWith(label));
        player.Tap(button.x, button.y);
    }

    protected void OpenAuthor(string author)
    {
        TapText(author);
        player.Wait(3);
    }

    // Taps the first tile of the quote card's top row, where a person taps.
    protected void OpenQuote(int index)
    {
        Match tile = Regex.Matches(Screen, @"card x .*\ntext y (-?\d+): \S+ @(\d+)")[index];
        player.Tap(int.Parse(tile.Groups[2].Value), int.Parse(tile.Groups[1].Value));
        player.Wait(4);
    }

    // Taps each letter's orb on the rings (one on the screen), which then floats to the centre.
    protected void TapWord(string word)
    {
        foreach (char letter in word) TapOrb(OrbOf(o => o.ring.idx > 0 && o.chr == letter && Math.Abs(o.transform.position.x) < 5));
        player.Wait(1);
    }

    protected void TapOrb(Orb orb) => player.Tap(540 + orb.transform.position.x * 96, 960 + orb.transform.position.y * 96);

    protected void Submit()
    {
        TapText("★");
        player.Wait(2);
        player.Tap(540, 1500);
        player.Wait(3);
    }

    // The tile rows below the board, or on the quote cards, as text: a word gap is a space.
    protected List<string> TileRows(int below = 1000) =>
        Texts().Where(t => t.y < below && t.text.Length == 1).GroupBy(t => t.y).OrderByDescending(g => g.Key)
            .Select(row => Row(row.OrderBy(t => t.x).ToList())).ToList();

    static string Row(List<(string text, int x, int y)> tiles) =>
        string.Concat(tiles.Select((t, i) => (i > 0 && t.x - tiles[i - 1].x > 60 ? " " : "") + t.text));

    protected Orb OrbOf(Func<Orb, bool> where) =>
        UnityEngine.Object.FindObjectsOfType<Orb>().First(o => o.ring != null && where(o));

    protected bool WaitFor(Func<bool> condition, float seconds)
    {
        for (float waited = 0; waited < seconds; waited += 0.1f)
        {
            if (condition()) return true;
            player.Wait(0.1f);
        }
        return false;
    }

    // A message's row of letters, such as "PUZZLE" at 0.65 above the centre.
    protected string Message(int y) => string.Concat(Texts().Where(t => t.y == y).Select(t => t.text));
}
