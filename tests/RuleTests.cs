/*
 * xUnit tests that check the quote puzzle rules in Trivia, the saving and credits in Options, and
 * whole play runs driven through the Game base's player and scene. Each Trivia test picks a
 * category with cSpecificCategory before it opens a puzzle by quote id with cSpecificPuzzle.
 * Solved words and options are written to files and read back, so several tests clear the cached
 * Options instance or reopen a puzzle to force a fresh read.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the jobs rest on.
public class TriviaTests : Game
{
    /// <summary>
    /// Two quote ids from category 32. The file-order test below expects StayHungry first and
    /// RealArtistsShip third.
    /// </summary>
    const long StayHungry = 141470273448, RealArtistsShip = 140041963289;

    /// <summary>
    /// xUnit builds a new instance for every test, so Start runs again before each test in this
    /// class.
    /// </summary>
    public TriviaTests() => Start();

    /// <summary>
    /// Calls GetFreqUpperLetter until HasFreqLetter is false, which uses up every letter the puzzle
    /// still offers. After one STAY is solved, 17 letters remain.
    /// </summary>
    static List<char> Letters(Trivia trivia)
    {
        var letters = new List<char>();
        while (trivia.HasFreqLetter()) letters.Add(trivia.GetFreqUpperLetter());
        return letters;
    }

    [Fact]
    public void A_data_file_gives_its_quotes_in_file_order_then_0()
    {
        Trivia trivia = Trivia.cSpecificCategory(32, 0);
        // PreQuote comes first. The five NextQuote calls then expect the four quote ids of
        // category 32 in file order, followed by 0 once they run out.
        trivia.PreQuote();
        long[] ids = Enumerable.Range(0, 5).Select(i => trivia.NextQuote()).ToArray();
        Assert.Equal(new[] { StayHungry, 139547658358, RealArtistsShip, 141255457619, 0 }, ids);
        Assert.Equal("Steve Jobs", trivia.GetAuthorFor(32));
    }

    [Fact]
    public void A_quote_wraps_into_lines_of_at_most_20_characters()
    {
        Trivia.cSpecificCategory(15, 0);
        Trivia trivia = Trivia.cSpecificPuzzle(64919864718, 0);
        // Quote returns each line as a list of words. "GREAT SPIRITS HAVE" is 18 characters, and
        // adding " ALWAYS" would make 25, so the next line starts there.
        Assert.Equal(new[] { "GREAT SPIRITS HAVE", "ALWAYS ENCOUNTERED", "VIOLENT OPPOSITION", "FROM MEDIOCRE MINDS" },
            trivia.Quote().Select(line => string.Join(" ", line)));
    }

    [Fact]
    public void Any_order_of_a_words_letters_matches_each_copy_of_it_and_nothing_else()
    {
        Trivia.cSpecificCategory(32, 0);
        Trivia trivia = Trivia.cSpecificPuzzle(StayHungry, 0);
        // The quote holds STAY twice, so the reordering YATS matches both copies. STAYS has a
        // different length and matches nothing.
        Assert.Equal(new[] { "STAY", "STAY" }, trivia.GetValidPermutations("YATS"));
        Assert.Empty(trivia.GetValidPermutations("STAYS"));
        Assert.Equal("FOOLISH", trivia.GetRandomUnResolvedWord());
    }

    [Fact]
    public void Vowel_only_words_give_no_letters_and_the_rest_give_all_of_theirs()
    {
        Trivia.cSpecificCategory(24, 0);
        Trivia trivia = Trivia.cSpecificPuzzle(105319366496, 0);
        Assert.Equal("AAAADDDEEEFHHIIIILNRRSSSTTUVW", string.Concat(Letters(trivia).OrderBy(c => c)));
        // Once Letters has drained every letter, GetFreqLetter returns (char)0.
        Assert.Equal((char)0, trivia.GetFreqLetter());
    }

    [Fact]
    public void Solved_words_are_written_read_back_and_matched_once_for_each_copy()
    {
        Trivia.cSpecificCategory(32, 0);
        Trivia trivia = Trivia.cSpecificPuzzle(StayHungry, 0);
        trivia.AddSolvedWord("STAY");
        trivia.WriteSolvedWords();

        trivia = Trivia.cSpecificPuzzle(StayHungry, 0);
        // Reopening with 0 reads back the saved STAY. That gives state 1, only one copy still to
        // match, and 17 letters left.
        Assert.Equal(1, trivia.currentMindState);
        Assert.Single(trivia.GetValidPermutations("STAY"));
        Assert.Equal(17, Letters(trivia).Count);
        // Passing 1 instead of 0 gives both copies of STAY again.
        Assert.Equal(2, Trivia.cSpecificPuzzle(StayHungry, 1).GetValidPermutations("STAY").Count);

        trivia = Trivia.cSpecificPuzzle(RealArtistsShip, 0);
        Assert.Equal(0, trivia.currentMindState);
        foreach (string word in new[] { "REAL", "ARTISTS", "SHIP" }) trivia.AddSolvedWord(word);
        trivia.WriteSolvedWords();
        // After every word of the quote is saved, a reopened puzzle has state 2. An untouched
        // puzzle has state 0.
        Assert.Equal(2, Trivia.cSpecificPuzzle(RealArtistsShip, 0).currentMindState);
    }
}

public class OptionsTests : Game
{
    public OptionsTests() => Start();

    [Fact]
    public void Every_field_survives_a_save_and_each_load_counts_a_launch()
    {
        Options options = Options.options();
        (options.mode, options.music, options.sfx, options.gaveRotateHint, options.ladderId) = (3, true, true, true, 1L << 40);
        (options.loadCount, options.numCreditsMax, options.numCreditsLeft) = (7, 9, 4);
        (options.aee, options.aew, options.ael) = (1, 0, 1);
        options.Save();
        // Clearing _options makes the next options() call read the saved file. loadCount then
        // rises from 7 to 8.
        Options._options = null;
        Options loaded = Options.options();
        Assert.Equal((3, true, true, true, 1L << 40), (loaded.mode, loaded.music, loaded.sfx, loaded.gaveRotateHint, loaded.ladderId));
        Assert.Equal((8, 9, 4), (loaded.loadCount, loaded.numCreditsMax, loaded.numCreditsLeft));
        Assert.Equal((1, 0, 1), (loaded.aee, loaded.aew, loaded.ael));
        loaded.mode = 7;
        loaded.Save();
        Options._options = null;
        // The test expects a saved mode of 7 to be read back as 1.
        Assert.Equal(1, Options.options().mode);
    }

    [Fact]
    public void A_puzzle_gives_one_credit_only_once_and_none_is_spent_below_zero()
    {
        Options options = Options.options();
        options.GiveCreditForPuzzleId(5);
        options.GiveCreditForPuzzleId(5);
        Options._options = null;
        options = Options.options();
        options.GiveCreditForPuzzleId(5);
        // Three grants for id 5, one of them after a reload, leave both counts at 2.
        Assert.Equal((2, 2), (options.numCreditsMax, options.numCreditsLeft));
        Assert.True(options.UseCredit());
        Assert.True(options.UseCredit());
        // A third spend fails, and the count stays at 0.
        Assert.False(options.UseCredit());
        Assert.Equal(0, options.numCreditsLeft);
    }

    [Fact]
    public void The_paid_edition_shows_no_ads()
    {
        Application.identifier = "com.example.quotepuzzle.ultimate";
        player.Wait(4);
        Assert.True(Options.options().ultimate);
        // bannerView is private, so it is read by reflection. It is still null after the wait.
        Assert.Null(typeof(GameScene).GetField("bannerView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(scene));
    }
}

public class PlayTests : Game
{
    [Fact]
    public void A_saved_game_is_resumed_once()
    {
        Launch();
        OpenAuthor("Aristotle");
        OpenQuote(0);
        player.Run("pause");
        // The pause saves the game. The first restart resumes play, and the second one comes up on
        // the signatures screen.
        Start();
        player.Wait(3);
        Assert.Equal(GameScene.STATE_PLAY, scene.state);
        Start();
        player.Wait(4);
        Assert.Equal(GameScene.STATE_SIGNATURES, scene.state);
    }

    [Fact]
    public void A_wrong_word_goes_back_to_ring_1_and_reveals_nothing()
    {
        Launch();
        OpenAuthor("Aristotle");
        OpenQuote(0);
        TapWord("MB");
        // These orbs are captured before Submit moves them. Orbs showing '★' are left out.
        Orb[] tried = scene.rings[0].orbs.Where(o => o.chr != '★').ToArray();
        Submit();
        Assert.All(tried, o => Assert.Equal(1, o.ring.idx));
        Assert.All(tried, o => Assert.False(o.solved));
        // The first tile row still shows the same blanks, so the wrong word revealed no letter.
        Assert.Equal("_A_ I_ __ _A_U_E A", TileRows(400)[0]);
    }

    [Fact]
    public void The_status_reply_saves_only_a_change_and_an_error_changes_nothing()
    {
        var server = StatusServer("aee=0 aew=0 ael=0 aee=2");
        Start(server.url);
        player.Wait(0.02f);
        // The options file is deleted just after the run starts. Its absence later shows that this
        // reply saved nothing.
        File.Delete(Path.Combine(data, "options2.dat"));
        player.Wait(0.1f);
        Assert.False(File.Exists(Path.Combine(data, "options2.dat")));

        Options.options().aee = 1;
        Options.options().Save();
        Start();
        player.Wait(0.1f);
        // A start with no server address leaves the saved aee of 1 unchanged.
        Assert.Equal(1, Options.options().aee);
    }
}
