/*
 * Plays the game's jobs as a person would, one test for each, through the Game base class's taps,
 * drags and waits. Each test then reads the printed screen, the live components and the files left
 * in the test's data folder. Every test begins with Launch, or with Start when it needs its own
 * status server, so the engine and the options are rebuilt first. Many tests follow the same path:
 * open an author, open a quote, build words from the orbs, submit them, and then check the tile
 * rows, buttons, credits and saved files.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

// One test for each job in the list of what the game offers, played as a person plays it.
public class JobTests : Game
{
    /// <summary>
    /// The number is 10 × 2^32 + 3789781529. It names the save file of Aristotle's first quote and
    /// is the current puzzle id the resume test expects.
    /// </summary>
    const long ManIsByNature = (10L << 32) + 3789781529;

    [Fact]
    public void Launch_plays_the_title_then_shows_the_authors_and_grants_a_credit()
    {
        Launch();
        var texts = Texts().Select(t => t.text).ToList();
        Assert.Contains("ABOUT", texts);
        Assert.Contains("RULES", texts);
        Assert.Contains("HINTS", texts);
        Assert.Contains("Albert Einstein", texts);
        // Launch's four seconds cover the title, so the author cards exist by now and the first
        // credit has been granted and written to disk.
        Assert.Equal(25, UnityEngine.Object.FindObjectsOfType<SignatureCard>().Length);
        Assert.True(File.Exists(Path.Combine(data, "options2.dat")));
        Assert.True(File.Exists(Path.Combine(data, "cr-0.dat")));
        Assert.Equal(1, Options.options().numCreditsLeft);
    }

    [Fact]
    public void Browse_authors_scrolls_and_springs_back_inside_its_limits()
    {
        Launch();
        player.Drag(540, 300, 540, 1404);
        player.Wait(1);
        // The drag is 1404 − 300 = 1104 pixels, which at the 96 pixels per unit that TapOrb also
        // uses is 11.5 units. A position inside the limits stays where the drag left it.
        Assert.Equal(11.5f, scene.signatureCards.transform.position.y, 1);
        Assert.DoesNotContain("Albert Einstein", Texts().Select(t => t.text));
        // This drag of 1400 pixels back, about 14.6 units, would carry the cards to about −3.1,
        // below the limit. After two seconds they have sprung back to 0, with Einstein's name on
        // the centre row, y 960.
        player.Drag(540, 1500, 540, 100);
        player.Wait(2);
        Assert.Equal(0f, scene.signatureCards.transform.position.y, 3);
        Assert.Contains(Texts(), t => t.text == "Albert Einstein" && t.y == 960);
    }

    [Fact]
    public void Open_an_author_shows_the_quote_cards_with_hidden_consonants()
    {
        Launch();
        OpenAuthor("Aristotle");
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<QuoteCard>().Length);
        // Hidden consonants print as underscores, while vowels, spaces and the word gaps stay
        // visible.
        Assert.Equal("_A_ I_ __ _A_U_E A", TileRows()[0]);
        Assert.DoesNotContain("Albert Einstein", Texts().Select(t => t.text));
        // A card gains an icon only once its quote has saved progress, as the SAVE test checks.
        Assert.DoesNotContain("icon", Screen);
    }

    [Fact]
    public void Quotes_list_scrolls_and_BACK_returns_to_the_authors()
    {
        Launch();
        OpenAuthor("Aristotle");
        // A 200-pixel drag is about 2.1 units. The check runs without a wait, so the list follows
        // the finger at once.
        player.Drag(540, 300, 540, 500);
        Assert.True(scene.quoteCards.transform.position.y > 1.5f);
        TapButton("BACK");
        player.Wait(3);
        Assert.Equal(GameScene.STATE_SIGNATURES, scene.state);
        Assert.Contains("Aristotle", Texts().Select(t => t.text));
    }

    [Fact]
    public void Open_a_quote_shows_the_board_and_the_rotate_hint()
    {
        Launch();
        OpenAuthor("Albert Einstein");
        OpenQuote(1);
        Assert.Equal(GameScene.STATE_PLAY, scene.state);
        Assert.Contains(Texts(), t => t.text == "★");
        Assert.Equal(67, UnityEngine.Object.FindObjectsOfType<Orb>().Count(o => o.ring != null && o.chr != '★'));
        // HINT's count is the one credit that Launch granted.
        Assert.Equal(new[] { "SAVE", "RESET", "HINT (1)" }, Buttons().Select(b => b.label));
        // TileRows(400) keeps only the rows below y 400, which are the board's tile rows and not
        // the quote card's.
        Assert.Equal("__EA_ __I_I__ _A_E", TileRows(400)[0]);
        Assert.Contains("DRAG TO ROTATE THE RINGS", Texts().Select(t => t.text));
        // The hint is recorded in the options, so the flag is already set when the hint shows for
        // the first time.
        Assert.True(Options.options().gaveRotateHint);
        // The orbs of the part-filled third ring slide apart instead of clumping.
        player.Wait(10);
        Vector3[] third = scene.rings[3].orbs.Select(o => o.transform.position).ToArray();
        for (int i = 0; i < third.Length; i++)
            for (int j = i + 1; j < third.Length; j++)
                Assert.True(Mathf.Sqrt((third[i].x - third[j].x) * (third[i].x - third[j].x) + (third[i].y - third[j].y) * (third[i].y - third[j].y)) > 1.1f);
    }

    [Fact]
    public void Build_a_word_moves_an_orb_in_losing_multiplier_and_back_out()
    {
        Launch();
        OpenAuthor("Albert Einstein");
        OpenQuote(1);
        // Only orbs with |x| < 5 are picked, since 5 units is 480 pixels from the centre and stays
        // inside the 540-pixel half-width.
        Orb outer = OrbOf(o => o.ring.idx == 3 && o.multiplier == 3 && Math.Abs(o.transform.position.x) < 5);
        TapOrb(outer);
        player.Wait(2);
        Assert.Equal(0, outer.ring.idx);
        Assert.Equal(1, outer.multiplier);
        TapOrb(outer);
        player.Wait(1);
        // A tapped-out orb goes to ring 1 and not back to ring 3, where it came from.
        Assert.Equal(1, outer.ring.idx);
    }

    [Fact]
    public void Rotate_the_board_turns_every_orb_and_a_tap_still_picks_one()
    {
        Launch();
        OpenAuthor("Aristotle");
        OpenQuote(0);
        Orb[] orbs = UnityEngine.Object.FindObjectsOfType<Orb>().Where(o => o.ring != null && o.ring.idx > 0).ToArray();
        float[] before = orbs.Select(o => Mathf.Atan2(o.transform.position.y, o.transform.position.x)).ToArray();
        // The drag starts 360 pixels right of the centre (540, 960) and ends 360 pixels above it,
        // so the board turns a quarter turn, π/2.
        player.Drag(900, 960, 540, 1320);
        // Adding 2π before the modulo keeps each angle's change positive, even when atan2 wraps
        // from π to −π.
        float[] turned = orbs.Select((o, i) => (Mathf.Atan2(o.transform.position.y, o.transform.position.x) - before[i] + 2 * Mathf.PI) % (2 * Mathf.PI)).ToArray();
        Assert.All(turned, angle => Assert.Equal(Mathf.PI / 2, angle, 1));
        TapWord("M");
        Assert.Equal(2, scene.rings[0].orbs.Count);
    }

    [Fact]
    public void Submit_words_reveals_them_and_the_last_solves_the_puzzle_once()
    {
        Launch();
        OpenAuthor("Benjamin Franklin");
        OpenQuote(1);
        foreach (string word in new[] { "LOST", "TIME", "IS", "NEVER", "FOUND" })
        {
            TapWord(word);
            Submit();
        }
        Assert.Equal(new[] { "LOST TIME IS NEVER", "FOUND A_AI_." }, TileRows(400));
        // The last word is submitted by hand rather than with Submit, so the one-second wait for
        // PUZZLE SOLVED starts right at the tap. The rows 1022 and 898 are 960 ± 62, which is 0.65
        // × 96.
        TapWord("AGAIN");
        TapText("★");
        player.Wait(2);
        player.Tap(540, 1500);
        Assert.True(WaitFor(() => Message(1022) == "PUZZLE" && Message(898) == "SOLVED", 1));
        Assert.Equal(2, Options.options().numCreditsLeft);
        player.Wait(5);
        // Waiting five more seconds must not grant a second credit for the same solve.
        Assert.Equal(2, Options.options().numCreditsLeft);
        Assert.True(File.Exists(Path.Combine(data, "cr-" + ((17L << 32) + 727667204) + ".dat")));

        // A word in brackets is revealed as well.
        Launch();
        // The record is written after launch but before the author opens, so the quotes list reads
        // the test's own quote.
        OwnQuote(10, "Man is by nature a (political) animal.");
        OpenAuthor("Aristotle");
        OpenQuote(0);
        TapWord("POLITICAL");
        Submit();
        Assert.Equal("(POLITICAL) A_I_A_.", TileRows(400)[1]);
    }

    [Fact]
    public void SAVE_writes_the_solved_words_and_updates_the_quote_card()
    {
        Launch();
        OpenAuthor("Aristotle");
        OpenQuote(0);
        TapWord("MAN");
        Submit();
        TapButton("SAVE");
        player.Wait(4);
        Assert.True(File.Exists(Path.Combine(data, ManIsByNature + ".dat")));
        // SAVE leaves the board and returns to the quotes list, where the card now shows the
        // solved word.
        Assert.Equal(GameScene.STATE_QUOTES, scene.state);
        Assert.Equal("MAN I_ __ _A_U_E A", TileRows()[0]);
        Assert.Contains("icon someIcon", Screen);
    }

    [Fact]
    public void RESET_asks_and_on_Yes_rebuilds_the_quote_from_scratch()
    {
        Launch();
        OpenAuthor("Aristotle");
        OpenQuote(0);
        TapWord("MAN");
        Submit();
        // "No" keeps the quote as it is, while the later lower-case "yes" still counts as yes.
        Console.SetIn(new StringReader("No\n"));
        TapButton("RESET");
        Assert.Equal("MAN I_ __ _A_U_E A", TileRows(400)[0]);
        player.Run("pause");
        Console.SetIn(new StringReader("yes\n"));
        TapButton("RESET");
        player.Wait(3);
        Assert.False(File.Exists(Path.Combine(data, ManIsByNature + ".dat")));
        Assert.Equal("_A_ I_ __ _A_U_E A", TileRows(400)[0]);
        // After the reset, every letter orb is back on the rings.
        Assert.Equal(28, UnityEngine.Object.FindObjectsOfType<Orb>().Count(o => o.ring != null && o.ring.idx > 0));
    }

    [Fact]
    public void HINT_spends_a_credit_to_solve_the_longest_word_and_does_nothing_without_one()
    {
        Launch();
        OpenAuthor("Aristotle");
        OpenQuote(0);
        Console.SetIn(new StringReader("Yes\n"));
        TapButton("HINT (1)");
        player.Wait(10);
        Assert.Equal(0, Options.options().numCreditsLeft);
        // POLITICAL, with nine letters, is the longest word of the quote.
        Assert.Equal("POLITICAL A_I_A_.", TileRows(400)[1]);
        Console.SetIn(new StringReader("Yes\n"));
        TapButton("HINT (0)");
        player.Wait(10);
        // With no credit left, HINT never asks: the queued answer is still unread, and no word is
        // revealed.
        Assert.Equal("Yes", Console.In.ReadLine());
        Assert.Equal("_A_ I_ __ _A_U_E A", TileRows(400)[0]);
    }

    [Fact]
    public void RULES_plays_its_demo_to_the_end_with_the_voice_and_BACK_returns()
    {
        Launch();
        TapText("RULES");
        player.Wait(3);
        Assert.Contains(Buttons(), b => b.label == "VOICE PLAYBACK IN PROGRESS");
        // The demo solves itself within 40 seconds, while the voice button is shown only during
        // playback.
        Assert.True(WaitFor(() => Message(1022) == "PUZZLE" && Message(898) == "SOLVED", 40));
        player.Wait(5);
        Assert.Equal(new[] { "STAY HUNGRY, STAY", "FOOLISH." }, TileRows(400));
        Assert.DoesNotContain(Buttons(), b => b.label.StartsWith("VOICE"));
        TapButton("BACK");
        player.Wait(3);
        Assert.Contains("Albert Einstein", Texts().Select(t => t.text));
    }

    [Fact]
    public void Resume_goes_straight_back_into_the_paused_quote()
    {
        Launch();
        OpenAuthor("Aristotle");
        OpenQuote(0);
        TapWord("MAN");
        Submit();
        player.Run("pause");
        // Start runs again on the same data folder without Dispose, as a relaunch would, so the
        // paused quote is reopened.
        Start();
        player.Wait(3);
        Assert.Equal(GameScene.STATE_PLAY, scene.state);
        Assert.Equal(ManIsByNature, Trivia.c()._currentPuzzleId);
        Assert.Equal("MAN I_ __ _A_U_E A", TileRows(400)[0]);
    }

    [Fact]
    public async Task Status_report_sends_the_parameters_and_stores_the_flags()
    {
        var server = StatusServer("aee=1 aew=0 ael=1");
        Start(server.url);
        // A tenth of a second is enough for the request to go out, because WWW finishes before it
        // returns.
        player.Wait(0.1f);
        Assert.Matches(@"^\?a=\w+&m=.+&s=-&v=.+&l=Google&d=1\.0$", await server.query);
        // Clearing the cached options makes the next read load them from disk, so the check proves
        // that the flags were stored.
        Options._options = null;
        Assert.Equal((1, 0, 1), (Options.options().aee, Options.options().aew, Options.options().ael));
    }

    [Fact]
    public void Banner_ad_loads_at_the_top_and_the_buttons_sit_below_it()
    {
        Launch();
        Assert.True((bool)typeof(GameScene).GetField("adShown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(scene));
        Assert.Equal(AdPosition.Top, BannerView.Loaded.position);
        Assert.StartsWith("banner ad at the top", Screen);
        OpenAuthor("Aristotle");
        // The quotes list draws a single GUI element, at y 160 (10 + 150), below the banner at the
        // top.
        Assert.Equal(10 + 150, GUI.drawn.Single().rect.y);
    }
}
