/*
 * Keeps the game's saved settings and credit counts in one lazily created shared instance, stored
 * as a fixed-layout binary file in the app's persistent data folder. options() builds the
 * instance, loads the file, then grants the one-time credit for puzzle id 0, so a fresh install
 * starts with one credit. Credits are granted per puzzle id through marker files and spent by
 * UseCredit, and both paths call Save.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class Options {
    public static Options _options;
    public static string STORE = "Google";

    public bool ultimate;
    public bool underground;
    short ver;
    public short mode;
    public bool music;
    public bool sfx;
    public bool gaveRotateHint;
    public long ladderId;
    public int loadCount;
    public int aee; // empty edge
    public int aew; // empty edge with possible wall
    public int ael; // non-empty edge with possible wall

    public int numCreditsMax;
    public int numCreditsLeft;

    public static Options options() {
        if (_options == null) {
            _options = new Options();
            _options.Load();
            _options.GiveCreditForPuzzleId(0);
        }
        return _options;
    }

    public void initNop() {
    }

    void Load() {
        String id = Application.identifier;
        // Flags come from the application identifier's suffix, and an underground build also
        // counts as ultimate.
        ultimate = id.EndsWith("ultimate");
        underground = id.EndsWith("underground");
        ultimate = ultimate || underground;

        string filePath = Application.persistentDataPath + "/options2.dat";
        if (File.Exists(filePath)) {
            Stream f = new FileStream(filePath, FileMode.Open);
            BinaryReader r = new BinaryReader(f);
            // Field order and sizes must match Save exactly. A short file raises
            // EndOfStreamException, an IOException, so the remaining fields keep their defaults.
            // loadCount goes up on every load but is only persisted by a later Save.
            try {
                ver = r.ReadInt16();
                mode = r.ReadInt16();
                music = r.ReadByte() == 1;
                sfx = r.ReadByte() == 1;
                ladderId = r.ReadInt64();
                loadCount = r.ReadInt32();
                loadCount++;
                gaveRotateHint = r.ReadByte() == 1;
                r.ReadByte(); // spare
                r.ReadByte(); // spare
                r.ReadByte(); // spare
                numCreditsMax = r.ReadInt32();
                numCreditsLeft = r.ReadInt32();
                r.ReadInt32(); // spare
                r.ReadInt32(); // spare
                r.ReadInt64(); // spare
                r.ReadInt64(); // spare
                r.ReadInt64(); // spare
                r.ReadInt64(); // spare
                r.ReadInt64(); // spare
                aee = r.ReadByte();
                aew = r.ReadByte();
                ael = r.ReadByte();
                r.ReadByte(); // spare
                r.ReadByte(); // spare
                r.ReadByte(); // spare
            } catch (IOException) {
                Debug.LogWarning("Partial options load");
            }
            // Reports bytes left over after the expected layout.
            if (f.Position != f.Length) {
                Debug.LogWarning("Options too long");
            }
            f.Close();
        }
        // Any mode outside 1–3, including 0 when no file exists, becomes 1.
        if (mode != 1 && mode != 2 && mode != 3) mode = 1;
    }

    public void Save() {
        string filePath = Application.persistentDataPath + "/options2.dat";
        string tmpPath = Application.persistentDataPath + "/options2-tmp.dat";
        Debug.Log("Save to " + tmpPath);
        // The file written here is 84 bytes: 2+2+1+1+8+4+1+3 bytes for the first fields, 4+4 for
        // the credits, 8 for the spare ints, 40 for the spare longs, then 3 edge bytes and 3 spare
        // bytes.
        Stream f = new FileStream(tmpPath, FileMode.Create);
        BinaryWriter w = new BinaryWriter(f);
        w.Write(ver);
        w.Write(mode);
        w.Write(music ? (byte)1 : (byte)0);
        w.Write(sfx ? (byte)1 : (byte)0);
        w.Write(ladderId);
        w.Write(loadCount);
        w.Write((byte)(gaveRotateHint ? 1 : 0));
        w.Write((byte)0); // spare
        w.Write((byte)0); // spare
        w.Write((byte)0); // spare
        w.Write(numCreditsMax);
        w.Write(numCreditsLeft);
        w.Write(0); // spare
        w.Write(0); // spare
        w.Write((long)0); // spare
        w.Write((long)0); // spare
        w.Write((long)0); // spare
        w.Write((long)0); // spare
        w.Write((long)0); // spare
        // Values are cast to byte, so 300 is stored as 44 and loads back as 44.
        w.Write((byte)aee);
        w.Write((byte)aew);
        w.Write((byte)ael);
        w.Write((byte)0);
        w.Write((byte)0);
        w.Write((byte)0);
        f.Close();
        // The temp file is fully written and closed before it is copied over the main file.
        File.Copy(tmpPath, filePath, true);
    }

    public void GiveCreditForPuzzleId(long puzzleId) {
        // There is one marker file per puzzle id, and its existence means that puzzle's credit was
        // already given.
        string filePath = Application.persistentDataPath + "/cr-" + puzzleId + ".dat";
        Debug.Log("giveCredtForPuzzleId to " + filePath);
        if (File.Exists(filePath)) {
            Debug.Log("give 0 CreditForPuzzleId to " + filePath);
            return;
        }
        Debug.Log("give 1 CreditForPuzzleId to " + filePath);
        Stream f = new FileStream(filePath, FileMode.Create);
        BinaryWriter w = new BinaryWriter(f);
        // The marker stores loadCount, but only whether the file exists is checked here.
        w.Write(loadCount);
        f.Close();
        numCreditsMax += 1;
        numCreditsLeft += 1;
        Save();
        Debug.Log("giveCreditForPuzzleId max " + numCreditsMax + " left " + numCreditsLeft);
    }

    public Boolean UseCredit() {
        // A count at or below zero is reset to 0 and not saved, and no credit is spent.
        if (numCreditsLeft <= 0) {
            numCreditsLeft = 0;
            return false;
        }
        numCreditsLeft--;
        Save();
        return true;
    }
}
