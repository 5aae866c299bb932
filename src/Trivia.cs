/*
 * Loads one author's quotes from a bundled binary file into static tables keyed by a 40-bit id,
 * then prepares a chosen quote for play. It wraps the quote text into screen-width lines and
 * builds sorted-letter keys for anagram checks. It then hands out the letters of unsolved words
 * one at a time. Solved words are kept twice: as a full record and as a working copy that is
 * consumed as the quote is replayed; they are saved per quote to a small binary file. One shared
 * instance is reached through c() or replaced by the cSpecific factories, and SetupPuzzles must
 * fill the static tables before SetupPuzzle, Quote or NextQuote have data to use.
 */
using UnityEngine.SceneManagement;
using UnityEngine; 
using System.Collections.Generic;
using System.IO;
using System;
using String = System.String;
using System.Linq;
using Array = System.Array;

public class Trivia {

  /// <summary>
  /// Puzzle ids in the order they appear in the data file; NextQuote walks this list by index.
  /// </summary>
  static List<long> crc32s;

  /// <summary>
  /// Quote text and the string read just before it, keyed by puzzle id; these are static, so every
  /// instance shares whatever the last SetupPuzzles call loaded.
  /// </summary>
  static Dictionary<long, string> bodies;
  static Dictionary<long, string> signatures;
  /// <summary>
  /// Each loaded quote split into display lines of words, filled by SetupPuzzle.
  /// </summary>
  static Dictionary<long, List<List<string>>> quotes;

  // applies to this instance, whereas other attributes are global
  public bool reuseIncorrectOrbs;
  public int numRings;

  /// <summary>
  /// Parallel lists: words_key[i] holds the letters of words_actual[i] sorted, so anagrams share a
  /// key; a solved word is removed from both at the same index.
  /// </summary>
  List<String> words_key = new List<String>();
  List<String> words_actual = new List<String>();
  List<List<String>> quote = new List<List<String>> ();
  /// <summary>
  /// Unsolved words whose letters GetFreqLetter hands out; entries shrink as letters are taken.
  /// </summary>
  List<String> wordChars = new List<String> ();
  /// <summary>
  /// Working copy of solvedWords that NextWordIs, PopWord and PopSpecificWord consume, either from
  /// the front or by value; InitSolvedWords refills it.
  /// </summary>
  List<String> solvedWordsCurrent = new List<string> ();
  List<String> solvedWords = new List<string>();
  private List<long> grid = null;

  /// <summary>
  /// World-space points at the screen's bottom-left and bottom-right corners, read when the object
  /// is built, so a main camera must exist then; SetupPuzzle wraps lines by their distance.
  /// </summary>
  Vector3 v3 = Camera.main.ScreenToWorldPoint(new Vector2(0,0));
  Vector3 v3r = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width,0));

  long _currentCategoryId;
  public long _currentPuzzleId;
  
  private static Trivia _c = null;

  /// <summary>
  /// Set by SetupPuzzle: 0 when no saved words exist; otherwise 1 when some word still needs
  /// letters and 2 when none does.
  /// </summary>
  public int currentMindState;

  string[] authors = {
    "Albert Einstein",
    "Aristotle",
    "Benjamin Franklin",
    "Buddha",
    "Dalai Lama",
    "Elon Musk",
    "Galileo Galilei",
    "George Carlin",
    "George Orwell",
    "H.G. Wells",
    "Isaac Asimov",
    "John F. Kennedy",
    "Li Po",
    "Mahatma Gandhi",
    "Mark Twain",
    "Martin Luther King, Jr.",
    "Muhammad Ali",
    "Omar Khayyam",
    "Oscar Wilde",
    "Plato",
    "Rumi",
    "Steve Jobs",
    "Sun Tzu",
    "William Shakespeare",
    "Winston Churchill"
  };

  /// <summary>
  /// Matches authors by index, so both arrays must keep the same order and length; GetAuthorFor
  /// relies on this.
  /// </summary>
  int[] categoryIds = {
    15,   // "Albert Einstein",
    10,   // "Aristotle",
    17,   // "Benjamin Franklin",
    12,   // "Buddha",
    14,   // "Dalai Lama",
    16,   // "Elon Musk",
    18,   // "Galileo Galilei",
    20,   // "George Carlin",
    21,   // "George Orwell",
    22,   // "H.G. Wells",
    11,   // "Isaac Asimov",
    23,   // "John F. Kennedy",
    25,   // "Li Po",
    19,   // "Mahatma Gandhi",
    35,   // "Mark Twain",
    26,   // "Martin Luther King, Jr."",
    27,   // "Muhammad Ali",
    24,   // "Omar Khayyam",
    28,   // "Oscar Wilde",
    29,   // "Plato",
    30,   // "Rumi",
    32,   // "Steve Jobs",
    33,   // "Sun Tzu",
    31,   // "William Shakespeare",
    13   // "Winston Churchill"
  };

  /// <summary>
  /// Lazily creates the shared instance without loading any data; the cSpecific methods below
  /// replace it with a freshly loaded one.
  /// </summary>
  public static Trivia c() {
    if (_c == null) {
      _c = new Trivia ();
    }
    return _c;
  }


  public static Trivia cSpecificAll() {
    _c = new Trivia ();
    _c.SetupAll();
    Debug.Log ("# quotes " + quotes.Keys.Count);
    return _c;
  }

  /// <summary>
  /// A demo value other than 0 skips reading saved words when the puzzle is set up.
  /// </summary>
  public static Trivia cSpecificCategory(int categoryId, int demo) {
    _c = new Trivia ();
    _c.SetupPuzzles(categoryId, demo);
    return _c;
  }
  
  public static Trivia cSpecificPuzzle(long puzzleId, int demo) {
    _c = new Trivia ();
    _c.SetupPuzzle(puzzleId, demo, false);
    return _c;
  }

  /// <summary>
  /// Reads one string stored as a flag byte (0 means null), then a four-byte big-endian length,
  /// then that many UTF-8 bytes; length bytes 0,0,1,4 give 260.
  /// </summary>
  private String ReadString(BinaryReader iss) {
    int magic = iss.ReadByte ();
    if (magic == 0) {
      return null; // null case
    }
    int len = iss.ReadByte ();
    len = len * 256 + iss.ReadByte ();
    len = len * 256 + iss.ReadByte ();
    len = len * 256 + iss.ReadByte ();
    byte[] bytes = iss.ReadBytes (len);
    String str = System.Text.Encoding.UTF8.GetString (bytes, 0, bytes.Length);
    return str;
  }
  /// <summary>
  /// Consumes the same layout as ReadString without decoding it.
  /// </summary>
  private void SkipString (BinaryReader iss)
  {
    int magic = iss.ReadByte ();
    if (magic == 0) {
      return; // null case
    }
    int len = iss.ReadByte ();
    len = len * 256 + iss.ReadByte ();
    len = len * 256 + iss.ReadByte ();
    len = len * 256 + iss.ReadByte ();
    byte[] bytes = iss.ReadBytes (len);
  }

  public void SetupAll() {
    // Loads category 10, which categoryIds maps to Aristotle.
    this.SetupPuzzles(10, 0);
  }
  
  public List<long> SetupPuzzles(long categoryId, int demo) {
    Debug.Log ("SetupPuzzles " + _currentCategoryId + " " + categoryId);
    // Asking again for the loaded category returns the cached ids. On a fresh instance
    // _currentCategoryId is 0, so a request for category 0 returns grid, still null, without
    // clearing the tables.
    if (_currentCategoryId == categoryId) {
      return grid;
    }
    _currentCategoryId = categoryId;
    grid = new List<long>();
    crc32s = new List<long>();
    bodies = new Dictionary<long, string>();
    signatures = new Dictionary<long, string>();
    quotes = new Dictionary<long, List<List<string>>>();
    
    // The file name is the id followed by 1, so category 15 reads "151.dat".
    String fname = Path.Combine(Application.streamingAssetsPath, categoryId + "1.dat");
    Debug.Log("Load puzzle from " + fname + " " + File.Exists (fname));
    // Reached only when another category was loaded before; category 0 then leaves the tables
    // cleared and returns an empty list.
    if (categoryId == 0) {
      return grid;
    }

    // The request is polled until it is done, which blocks the caller; its bytes are used only
    // when the path is not a plain file.
    var req = new WWW(fname);
    while (!req.isDone) {
      Debug.Log("Load puzzle from " + fname + " " + req.bytesDownloaded);
    }
    Debug.Log("Load puzzle from " + fname + " " + req.bytesDownloaded);
    Stream fs;
    if (!File.Exists (fname)) {
      byte[] bytes = req.bytes;
      fs = new MemoryStream (bytes);
    } else {
      fs = new FileStream (fname, System.IO.FileMode.Open, FileAccess.Read);
    }
    BinaryReader iss = new BinaryReader(fs);
    int lastRow = -1;
    // The file is read as up to 50 rows of 50 flag bytes. A 1 skips, a 2 decrements lastRow and a
    // 3 starts a quote record. Any other value ends the current row, so the next byte starts a new
    // row.
    for (int ii=0; ii<50; ii++) {
      for (int jj = 0; jj < 50; jj++) {
        int flag = iss.ReadByte();
        if (flag==1) {
          continue;
        } else if (flag == 2) {
          lastRow--;
        } else if (flag==3) {
          // next quote
          long curCrc = iss.ReadByte();
          // The id is one byte shifted into bits 32 to 39 plus a little-endian UInt32; byte 1 and
          // value 5 give 4294967301.
          curCrc <<=32;
          curCrc += iss.ReadUInt32();
          grid.Add (curCrc);
            
          // The level byte is consumed to reach the two strings that follow it.
          int lvl = iss.ReadByte(); // level
          String md5_sig = ReadString (iss);
          String body = ReadString (iss);
          // Dictionary.Add throws ArgumentException on a repeated id, so each id must appear once
          // per file.
          signatures.Add (curCrc, md5_sig);
          bodies.Add (curCrc, body);
          crc32s.Add(curCrc);
        } else {
          Debug.Log ("Unknown K");
          break;
        }
      }
    }
    fs.Close ();
    Debug.Log ("SetupPuzzles loop");
    foreach (long key in signatures.Keys) {
      // Splits every quote in quick mode; each call overwrites quote and _currentPuzzleId, so
      // afterwards both hold the last key enumerated.
      SetupPuzzle(key, demo, true);
    }
    Debug.Log ("SetupPuzzles done");
    return grid;
  }

  /// <summary>
  /// True when every A to Z letter, in either case, is a vowel; other characters are ignored, so
  /// "I", "A" and punctuation-only tokens pass.
  /// </summary>
  bool OnlyVowels(string str) {

    char[] letters = str.ToCharArray();
    for (int ii=0; ii<letters.Length; ii++) {
        char letter = letters[ii];
      if (letter>='a' && letter <= 'z') {
        // to upper
        letter = (char)(letter-'a'+'A');
      }
      if (letter >= 'A' && letter <= 'Z') {
        if (!(letter=='A' || letter=='E' || letter=='I' || letter=='O' || letter=='U')) {
          return false;
        }
      }
    }
    return true;
  }

  // we delay loading quotes until they are clicked to reduce memory footprint
  public void SetupPuzzle(long puzzleId, int demo, bool quick) {
    if (puzzleId==0) {
      // Id 0 picks whichever key the dictionary enumerates last.
      Debug.Log ("Use any puzzle");
      foreach (long key in bodies.Keys) {
        puzzleId = key;
      }
    }
    
    // Line budget in characters is twice the visible world width minus 2, so a width of 10 units
    // allows 18.
    int DIV = (int)((v3r.x - v3.x) * 2 - 1 - 1);
    _currentPuzzleId = puzzleId;
    // Throws KeyNotFoundException when SetupPuzzles did not load this id.
    string body = bodies [_currentPuzzleId].ToUpper();
    char[] delimiter = {' '};
    string[] args = body.Split (delimiter);
    numRings = 5; 
    reuseIncorrectOrbs = true;
    quote = new List<List<string>> ();
    int numLines = 0;
    List<String> line = new List<string> ();
    String subtotal = " ";
    foreach (string subtotalarg in args) {
      string subtotalstr = subtotalarg;
      // An empty token, as two adjacent spaces produce, is skipped.
      if (subtotalstr == null || subtotalstr.Length == 0)
      {
        continue;
      }
      
      subtotalstr = subtotalstr.ToUpper();
      // str keeps the token with its punctuation for display, while subtotalstr is stripped for
      // matching.
      string str = subtotalarg;
      while (subtotalstr.StartsWith("'") || subtotalstr.StartsWith("("))
      {
        subtotalstr = subtotalstr.Substring(1,subtotalstr.Length-1);
      }
      while (subtotalstr.EndsWith("'") || subtotalstr.EndsWith(")"))
      {
        subtotalstr = subtotalstr.Substring(0,subtotalstr.Length-1);
      }
      // Trailing punctuation is peeled repeatedly, so "WORD?!" becomes "WORD", while "U.S." is
      // turned into "US".
      while (subtotalstr.EndsWith(",") || subtotalstr.EndsWith(".") || subtotalstr.EndsWith(";") || subtotalstr.EndsWith(":") || subtotalstr.EndsWith("?") || subtotalstr.EndsWith("!"))
      {
        if (subtotalstr.Equals("U.S.")) {
          // our tokenizer sucks
          subtotalstr = "US";
          break;
        }
        subtotalstr = subtotalstr.Substring(0,subtotalstr.Length-1);
      }

      if (!quick) {
        // The sorted letters form the anagram key, so "TEA" becomes "AET".
        String key = new String(subtotalstr.OrderBy(c=>c).ToArray());
        Debug.Log ("word " + subtotalstr + " " + key);
        words_key.Add (key);
        words_actual.Add (subtotalstr);
      }
      
      subtotalstr = str;
      // subtotal counts the current line with a leading space per word; with DIV 18, " THE QUICK
      // BROWN" is 16 long, and 16 plus "FOX" at 3 reaches 18, so FOX starts a new line.
      if (subtotal.Length + subtotalstr.Length >= DIV)
      {
        numLines++;
        quote.Add(line);
        line = new List<string>();
        subtotal = string.Empty;
      }
      
      line.Add(subtotalstr);
      subtotal  += " " + subtotalstr;
    }
    // subtotal is still " " when no token was added, so an empty quote adds no line.
    if (subtotal.Length > 1)
    {
      numLines++;
      quote.Add(line);
    }
    quotes[puzzleId] = quote;
    currentMindState = 2; // done
    if (!quick) {
      if (demo == 0) {
        ReadSolvedWords ();
      }
      InitSolvedWords ();
      if (solvedWords.Count == 0) {
        currentMindState = 0;
      }
      // Each word is handled once. A saved word uses up one matching entry of solvedWordsCurrent
      // and leaves both word lists. A vowel-only word stays in words_actual without giving
      // letters. Every other word queues its letters in wordChars.
      List<String> tmp_words = new List<String> (words_actual);
      while (tmp_words.Count () > 0) {
        int ii = 0;
        String word = tmp_words [ii];
        tmp_words.RemoveAt (ii);
        if (OnlyVowels (word)) {
          continue;
        }
        if (PopSpecificWord (word)) {
          // IndexOf finds the first copy, so repeated words are removed one per match.
          ii = words_actual.IndexOf (word);
          words_key.RemoveAt (ii);
          words_actual.RemoveAt (ii);
          ii = 0;
        } else {
          wordChars.Add (word);
          if (currentMindState == 2) {
            currentMindState = 1;
          }
        }
      }
    }
    
  }
  
  // MUST QUICKLY RETURN A VALUE. Its regularly asked!!! 1 second or less
  public List<List<String>> Quote() {
    return quote;
  }

  /// <summary>
  /// Returns every remaining unsolved word with the same letters as word, in list order; "EAT"
  /// could give ["TEA"]. Keys are built from upper-case text, so word should be upper case too.
  /// </summary>
  public List<String> GetValidPermutations(string word) {
    List<String> ret = new List<String> ();
    var key = new String (word.OrderBy (c => c).ToArray ());
    for (int ii=words_key.Count,jj=0;jj<ii;jj++) {
      Debug.Log ("key " + words_key[jj] + " " + key);
      if (words_key[jj] == key) {
        ret.Add(words_actual[jj]);
      }
    }
    return ret;
  }

  public bool AnyUnsolvedWords()
  {
    return words_actual.Count != 0;
  }

  /// <summary>
  /// The loop replaces the random pick with the first longest unsolved word; the pick is returned
  /// only when every remaining word is empty.
  /// </summary>
  public String GetRandomUnResolvedWord() {
    if (words_actual.Count == 0)
    {
      return null;
    }
    int ii = UnityEngine.Random.Range(0, words_actual.Count-1);
    int maxlen = 0;
    String ret = words_actual[ii];
    for (int jj=0;jj<words_actual.Count;jj++) {
      String word = words_actual[jj];
      if (word.Length > maxlen)
      {
        ret = word;
        maxlen = word.Length;
      }
    }
    return ret;
  }

  /// <summary>
  /// Reports whether GetFreqLetter has a letter to give: false when wordChars is empty or its only
  /// entry strips to nothing.
  /// </summary>
  public bool HasFreqLetter() {
    if (wordChars.Count == 0)
    {
      return false;
    }
    String str = wordChars [0];
    while (str.StartsWith ("'")) {
      str = str.Substring(1,str.Length-1);
    }
    while (str.EndsWith ("'")) {
      str = str.Substring(0,str.Length-1);
    }
    while (str.EndsWith (",") || str.EndsWith (".") || str.EndsWith (";") || str.EndsWith (":") || str.EndsWith ("?") || str.EndsWith ("!")) {
      if (str.Equals("U.S.")) {
        // our tokenizer sucks
        str = "US";
        break;
      }
      str = str.Substring(0,str.Length-1);
    }
    if (str.Length == 0 && wordChars.Count == 1)
    {
      return false;
    }

    return true;
  }

  public char GetFreqUpperLetter() {
    char letter = this.GetFreqLetter ();
    if (letter>='a' && letter <='z') {
      letter = (char)(letter - 'a' + 'A');
    }
    return letter;
  }

  public char GetFreqLetter() {
    if (wordChars.Count > 0) {

      // sometimes the first word isnt valid
      string word = wordChars[0];
      // An empty first entry is dropped and the next entry is used, which needs at least a second
      // entry.
      if (word.Length == 0) {
        wordChars.RemoveAt (0);
        word = wordChars [0];
      }
      if (wordChars.Count > 0) {
        // Random.Range with ints excludes its upper bound, so a four-letter word yields index 0, 1
        // or 2, and a one-letter word yields 0.
        int ii = UnityEngine.Random.Range (0, word.Length-1);
        char res = word.ToCharArray () [ii];
        word = word.Substring (0, ii) + word.Substring (ii + 1, word.Length - ii - 1);
        wordChars [0] = word;
        if (word.Length == 0) {
          wordChars.RemoveAt (0);
        } else {
          int start = 0;
          // Swaps the partly used word with a random entry from index 0 to Count-2, so later
          // letters may come from a different word.
          int end = UnityEngine.Random.Range (0, wordChars.Count - 1);
          string tmp = wordChars [start];
          wordChars [start] = wordChars [end];
          wordChars [end] = tmp;
        }
        return res;
      }
    }
    Debug.Log ("Error, asking too many chars");
    // (char)0 signals that no letters are left.
    return (char)0;
  }
  
  /// <summary>
  /// Score per upper-case letter, from 11 for Q down to 1 for vowels and common consonants;
  /// lower-case letters all score 1.
  /// </summary>
  public static int PointsForChar(char chr) {
    int gemValue;
    if (chr == 'Q') {
      gemValue = 11;
    } else if (chr == 'Z') {
      gemValue = 10;
    } else if (chr == 'X') {
      gemValue = 9;
    } else if (chr == 'J') {
      gemValue = 8;
    } else if (chr == 'K') {
      gemValue = 5;
    } else if (chr == 'F' || chr == 'H' || chr == 'V' || chr == 'W' || chr == 'Y') {
      gemValue = 4;
    } else if (chr == 'B' || chr == 'C' || chr == 'M' || chr == 'P') {
      gemValue = 3;
    } else if (chr == 'D' || chr == 'G') {
      gemValue = 2;
    } else {
      gemValue = 1;
    }
    return gemValue;
  }

  // seed stuff
  // higher scored letters are less frequently occurring
  public int CostForChar(char chr) {
    // Roughly the reverse of PointsForChar: Q and Z cost 1, while unlisted letters, including G
    // and the vowels, cost 5.
    int gemValue;
    if (chr == 'Q') {
      gemValue = 1;
    } else if (chr == 'Z') {
      gemValue = 1;
    } else if (chr == 'X') {
      gemValue = 2;
    } else if (chr == 'J') {
      gemValue = 3;
    } else if (chr == 'K') {
      gemValue = 3;
    } else if (chr == 'F' || chr == 'H' || chr == 'V' || chr == 'W' || chr == 'Y') {
      gemValue = 4;
    } else if (chr == 'B' || chr == 'C' || chr == 'M' || chr == 'P') {
      gemValue = 4;
    } else {
      gemValue = 5;
    }
    return gemValue;
  }

  public int[] GetCategoryIds()
  {
    return categoryIds;
  }

  public string GetAuthorFor(int categoryId)
  {
    // Finds the id's index in categoryIds and returns the author at the same index, so 35 gives
    // "Mark Twain"; a length mismatch is logged but the lookup still runs, and an unmatched id
    // gives "Unknown".
    if (this.categoryIds.Length != this.authors.Length)
    {
      Debug.LogError ("mismatch " +this.categoryIds.Length + " " + this.authors.Length);
      for (int ii=0;ii<Mathf.Min(this.categoryIds.Length,this.authors.Length);ii++)
      {
        Debug.Log (this.categoryIds[ii] + " " + this.authors[ii]);
      }
    }
    for (int ii=0;ii<this.categoryIds.Length;ii++)
    {
      if (this.categoryIds[ii] == categoryId)
      {
        return this.authors[ii];
      }
    }
    return "Unknown";
  }

  int _quoteIdx;
  public void PreQuote()
  {
    // Must be called before the first NextQuote so that it starts at index 0.
    this._quoteIdx = -1;
  }

  public long NextQuote()
  {
    // Returns ids in file order, then 0 once past the end; the bound comes from signatures, which
    // holds one entry per id in crc32s.
    this._quoteIdx ++;
    if (this._quoteIdx >= Trivia.signatures.Count)
    {
      return 0;
    }
    return Trivia.crc32s[this._quoteIdx];
  }

  public void DeleteSolvedWords()
  {
    // Each quote's progress lives in its own file, named by the puzzle id, under
    // persistentDataPath.
    string fname = Application.persistentDataPath + "/" + _currentPuzzleId + ".dat";
    File.Delete(fname);
  }
  
  public void ReadSolvedWords()
  {
    // Appends saved words to solvedWords without clearing it. The file holds a 16-bit header, then
    // each word as a 1 byte followed by a length-prefixed BinaryWriter string, ended by a 0 byte.
    // A file cut short raises EndOfStreamException, an IOException, and keeps the words read so
    // far.
    String fname =   Application.persistentDataPath + "/" + _currentPuzzleId + ".dat";
    if (File.Exists (fname)) {
      Stream iss = new FileStream (fname, FileMode.Open);
      BinaryReader reader = new BinaryReader (iss);
      try {
        int dummyvalue = reader.ReadInt16 ();
        while (true) {
          int solvedFlag = reader.ReadByte ();
          if (solvedFlag == 1) {
            String word = reader.ReadString ();
            Debug.Log ("Read word " + word);
            solvedWords.Add (word);
          } else {
            break;
          }
        }
      } catch (IOException) {
        Debug.LogWarning ("Partial options load");
      }
      iss.Close ();
    }
  }

  public void WriteSolvedWords() {
    // Refills solvedWordsCurrent so each solved word matches the quote at most once; afterwards
    // that list holds only the solved words no quote token used.
    InitSolvedWords ();
    List<string> solvedWordsToWrite = new List<string> ();
    // Walking the quote in reading order saves solved words in the order they appear, with each
    // token stripped the same way SetupPuzzle strips it.
    foreach (List<string> line in quote) {
      foreach (string subtotalstr in line) {
        var str = subtotalstr;
        while (str.StartsWith ("'") || str.StartsWith ("(")) {
          str = str.Substring(1,str.Length-1);
        }
        while (str.EndsWith ("'") || str.EndsWith (")")) {
          str = str.Substring(0,str.Length-1);
        }
        while (str.EndsWith (",") || str.EndsWith (".") || str.EndsWith (";") || str.EndsWith (":") || str.EndsWith ("?") || str.EndsWith ("!")) {
          if (str.Equals("U.S.")) {
            // our tokenizer sucks
            str = "US";
            break;
          }
          str = str.Substring(0,str.Length-1);
        }
        if (solvedWordsCurrent.Contains (str)) {
          solvedWordsCurrent.Remove (str);
          solvedWordsToWrite.Add (str);
        }
      }
    }
    Debug.Log ("WriteSolvedWords " + solvedWordsToWrite.Count + " left " + solvedWordsCurrent.Count);
    string fname = Application.persistentDataPath + "/" + _currentPuzzleId + ".dat";
	  // Writing to a temporary file first and then copying it over with overwrite replaces the
	  // saved file only after the new one is complete and closed.
	  string fname2 = Application.persistentDataPath + "/" + _currentPuzzleId + "-tmp.dat";
	  Debug.Log("Save to " + fname2);
	  Stream oss = new FileStream(fname2, FileMode.Create);
	  BinaryWriter writer = new BinaryWriter(oss);
    short dummyvalue = 1;
    writer.Write (dummyvalue);
    foreach (string word in solvedWordsToWrite) {
        writer.Write((byte)1);
        writer.Write(word);
	  }
	  writer.Write((byte)0);
	  oss.Close();
    File.Copy(fname2, fname, true);
  }

  public bool WordsBlack()
  {
    return solvedWords.Count == 0;
  }
  public void InitSolvedWords() {
    // Copies solvedWords so that consumption by PopWord and the others leaves the full record
    // intact.
    solvedWordsCurrent = new List<string> ();
    foreach (String value in solvedWords) {
      solvedWordsCurrent.Add(value);
    }
  }
  public void AddSolvedWord(string word) {
    // Null is ignored. The word must be in words_actual, because IndexOf returns -1 otherwise and
    // RemoveAt then throws ArgumentOutOfRangeException.
    if (word==null) {
      return;
    }
    Debug.Log ("Solved "+ word);
    solvedWords.Add (word);
    solvedWordsCurrent.Add (word);
    int idx = words_actual.IndexOf (word);
    words_key.RemoveAt (idx);
    words_actual.RemoveAt (idx);
    idx = 0;
  }

  public bool NextWordIs(string word)
  {
    return solvedWordsCurrent.Count > 0 && solvedWordsCurrent[0] == word;
  }
  public void PopWord(string word)
  {
    // Consumes only when word is at the front; otherwise the list is left unchanged and an error
    // is logged.
    if (solvedWordsCurrent.Count > 0 && solvedWordsCurrent[0] == word)
    {
      solvedWordsCurrent.RemoveAt(0);
    }else{
      Debug.LogError ("Logic error, word " + word + " " + solvedWordsCurrent.Count);
    }
  }
  public bool PopSpecificWord(string word)
  {
    // Removes the first occurrence anywhere in the list and reports whether one existed.
    if (solvedWordsCurrent.Contains(word))
    {
      solvedWordsCurrent.Remove(word);
      return true;
    }
    return false;
  }
  
}
