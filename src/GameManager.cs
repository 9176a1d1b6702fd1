/*
 * Keeps the player's best result for each of 70 levels and saves it to PlayerPrefs as a tagged,
 * hash-checked string. It also answers which levels and episodes are completed or locked. A static
 * field builds the single instance, whose constructor loads saved progress, and every public
 * static method works through that instance. Loading prefers the hashed record and falls back to
 * an older DES-encrypted one, and any older record is rewritten in the new form. Test mode reports
 * every level completed and skips saving.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;


public class GameManager
{
	public enum BuildType {
		Full,
		Demo,
		Preview
	}
	
	public const int lastEpisodeNo = 7;
	/// <summary>
	/// Entry n - 1 is the number of completed levels needed before episode n opens; episode 3, for
	/// instance, needs 14.
	/// </summary>
	public static int[] episodeUnlockLimit = { 0, 7, 14, 22, 30, 35, 40, 45, 50 };
	public const int lastLevelNo = 70;
	private const int lastFreeLevelNo = 14;
	private const int lastFreePreviewLevelNo = 7;
	public static bool newlyCompleted = false;
	public static bool testMode = false;
	
	private const string delimiterPlayedLevel = ",";
	private const string delimiterAchievments = ";";
	private const string DesIV = "IV__HERE";
	private const string DesKey = "KEY_HERE";
	private const string suffixForHash = "HASH_SALT";

	private DESCryptoServiceProvider CreateDes() {
		DESCryptoServiceProvider des = new DESCryptoServiceProvider();
		des.BlockSize = 64;
		des.KeySize = 64;
		// The IV and key are the UTF-8 bytes of the constants and must come to 8 bytes each to fit
		// the 64-bit sizes set above.
		des.IV = System.Text.Encoding.UTF8.GetBytes(DesIV);
		des.Key = System.Text.Encoding.UTF8.GetBytes(DesKey);
		des.Mode = CipherMode.CBC;
		des.Padding = PaddingMode.PKCS7;
		return des;
	}
	
	/// <summary>
	/// Undoes Base64, then DES-CBC with PKCS7 padding, and reads the bytes as UTF-16; bad Base64 or
	/// padding throws, which LoadInstanceAchievements catches.
	/// </summary>
	private string Decrypt(string text) {
		DESCryptoServiceProvider des = CreateDes();
		byte[] buffer = Convert.FromBase64String(text);
		using (ICryptoTransform transform = des.CreateDecryptor()) {			
			byte[] decoded = transform.TransformFinalBlock(buffer, 0, buffer.Length); // result
			return Encoding.Unicode.GetString(decoded);
		}
	}
	
	
	private static string AddHash(string text) {
		// The record is the 15-character "Type:001; Hash:" prefix, the hash of the text plus the
		// salt, "; ", and then the text.
		return "Type:001; Hash:" + RemHash.GetHash(text + suffixForHash) + "; " + text;
	}
	private static string RemoveHash(string text) {
		if (text.Length < 25) return string.Empty;
		string prefix = text.Substring(0, 15);
		if (prefix != "Type:001; Hash:") return string.Empty;
		// The hash is read as exactly 8 characters with the payload from index 25, so a record
		// round-trips only if GetHash yields 8 characters. Any mismatch returns the empty string,
		// which callers read as no valid record.
		string hash = text.Substring(15, 8);
		string payload = text.Substring(25);
		if (RemHash.GetHash(payload + suffixForHash) != hash) return string.Empty;
		return payload;
	}
	
    public class PlayedLevel
    {
        public PlayedLevel()
        {

        }
        public PlayedLevel(int levelNo, int moves, float time)
        {
            this.levelNo = levelNo;
            this.moves = moves;
            this.time = time;

        }

        public int levelNo;

        public int LevelNo
        {
            get { return levelNo; }
        }

        /// <summary>
        /// -1 means not recorded, and WriteLevelCompleted never keeps a negative value over a
        /// recorded one.
        /// </summary>
        public int moves = -1;
        public float time = -1;

        public string Serialize()
        {
            StringList sl = new StringList();
            sl.Add("no");
            sl.Add(Serializer.SerializeInt(levelNo));
            sl.Add("mo");
            sl.Add(Serializer.SerializeInt(moves));
            sl.Add("ti");
            sl.Add(Serializer.SerializeFloat(time));

            return sl.Serialize(delimiterPlayedLevel);
        }

        /// <summary>
        /// Reads tag/value pairs: unknown tags are skipped, missing ones keep their defaults, and a
        /// trailing unpaired item is ignored. A record without "no" leaves levelNo at 0.
        /// </summary>
        public void Unserialize(string serialized)
        {
            StringList sl = new StringList(serialized, delimiterPlayedLevel);

            for (int i = 0; i < sl.Count - 1; i += 2)
            {
                if (sl[i] == "no") levelNo = Serializer.UnserializeInt(sl[i + 1]);
                if (sl[i] == "mo") moves = Serializer.UnserializeInt(sl[i + 1]);
                if (sl[i] == "ti") time = Serializer.UnserializeFloat(sl[i + 1]);

            }

        }


    }

    // ***********************************************************
    // Singleton

    private static GameManager manager = new GameManager();

    /// <summary>
    /// Any construction replaces the shared instance and reloads from PlayerPrefs; the static
    /// field's initializer makes the first one.
    /// </summary>
    public GameManager()
    {
        manager = this;


        manager.LoadInstanceAchievements();

    }


    private List<PlayedLevel> accomplishments = new List<PlayedLevel>();

    /// <summary>
    /// Fills exactly lastLevelNo null slots, so level n lives at index n - 1 and null means not
    /// completed.
    /// </summary>
    private void ClearInstanceAchievements()
    {
        accomplishments = new List<PlayedLevel>();
        for (int i = 0; i < lastLevelNo; i++)
        {
            accomplishments.Add(null);
        }
    }

    private void LoadInstanceAchievements()
    {
        ClearInstanceAchievements();

		// PlayerPrefs.GetString returns an empty string when the key is absent.
		string legacyRecord = PlayerPrefs.GetString("gamestatus");
		
		string serializedHash = RemoveHash(PlayerPrefs.GetString("gamestatus2"));
		if (serializedHash != string.Empty) {
			try {
				// Errors are swallowed. Unserialize clears first, so entries parsed before a
				// failure remain.
				Unserialize(serializedHash);
			}
			catch {}
		}	
		else
		{
			try {
				Unserialize(Decrypt(legacyRecord));
			} catch {	
						
			}
		}
		
		
		// Any legacy record, readable or not, triggers a save, which deletes it and writes the
		// hashed form, so the migration runs once.
		if (legacyRecord != string.Empty) SaveInstanceAchievements();
    }

    private void SaveInstanceAchievements()
    {
		// In test mode nothing is written, including the cleared state from ResetGame.
		if (testMode)
			return; 
		
		PlayerPrefs.DeleteKey("gamestatus");
		
		string serialized = Serialize();
		PlayerPrefs.SetString("gamestatus2", AddHash(serialized));
        PlayerPrefs.Save();
    }

    private void Unserialize(string serialized)
    {
        ClearInstanceAchievements();

        StringList achievementList = new StringList(serialized, delimiterAchievments);
		for (int j = 0; j < achievementList.Count - 1; j += 2)
		{
			if (achievementList[j] == "p") {
				PlayedLevel playedLevel = new PlayedLevel();
	            playedLevel.Unserialize(achievementList[j+1]);
	            // A level number outside 1..70 throws here; the loader catches it and keeps what
	            // was read so far.
	            accomplishments[playedLevel.LevelNo - 1] = playedLevel;
			}
			if (achievementList[j] == "cl")
				MenuLevelSelect.LevelNo = int.Parse(achievementList[j+1]);
		}
    }

    private string Serialize()
    {
        StringList achievementList = new StringList();
		
		achievementList.Add("cl");
		// The current level is stored first under "cl", followed by one "p" pair for each
		// completed level.
		achievementList.Add(MenuLevelSelect.LevelNo + string.Empty);
        // Not saved levels are null
		for (int i = 0; i < accomplishments.Count; i++)
		{
			if (accomplishments[i] != null)
			{
				achievementList.Add("p");
                achievementList.Add(accomplishments[i].Serialize());
			}
		}

        return achievementList.Serialize(delimiterAchievments);
    }


    // ***********************************************************
    // Public statics

    public static void SaveAchievements()
    {
        manager.SaveInstanceAchievements();
    }

    public static void WriteLevelCompleted(int levelNo, int moves, float time)
    {
        // Replace old level.
        if (manager.accomplishments[levelNo-1] != null)
        {
            // Merges with the stored result and keeps the better values. Stored 12 moves with new
            // 15 keeps 12, new -1 keeps 12, and stored -1 with new 15 gives 15; time works the
            // same way.
            if (moves < 0)
                moves = manager.accomplishments[levelNo - 1].moves;
            if (manager.accomplishments[levelNo - 1].moves >= 0)
                moves = Mathf.Min(moves, manager.accomplishments[levelNo - 1].moves);

            if (time < 0)
                time = manager.accomplishments[levelNo - 1].time;
            if (manager.accomplishments[levelNo - 1].time >= 0)
                time = Mathf.Min(time, manager.accomplishments[levelNo - 1].time);


        }

        // This is checked before the new entry is stored, so it is true only on a first
        // completion, and false in test mode.
        newlyCompleted = !IsLevelCompleted(levelNo);

        PlayedLevel playedLevel = new PlayedLevel(levelNo, moves, time);
        manager.accomplishments[levelNo - 1] = playedLevel;

        manager.SaveInstanceAchievements();
    }

    public static bool IsLevelCompleted(int levelNo)
    {
        return testMode || manager.accomplishments[levelNo - 1] != null;
    }

    public static int MaxLevelNo()
    {
        switch (LevelResource.buildType)
        {
            case GameManager.BuildType.Full: return lastLevelNo;
            case GameManager.BuildType.Demo: return lastFreeLevelNo;
            case GameManager.BuildType.Preview: return lastFreePreviewLevelNo;
            default: return 0;
        }
    }

    public static int CompletedLevels()
    {
        int completedLevels = 0;

        // In test mode this count is 70.
        for (int i = 1; i <= lastLevelNo; i++)
            if (IsLevelCompleted(i)) completedLevels++;

        return completedLevels;
    }

    public static int CompletedLevelsInEpisode(int episode)
    {
        int completedLevels = 0;

        // Episode e covers levels (e - 1)·10 + 1 to e·10, for example 11–20 for episode 2, so e
        // must be 1..7.
        for (int i = 1; i <= 10; i++)
            if (IsLevelCompleted(i+(episode-1)*10)) completedLevels++;

        return completedLevels;
    }

    public static bool EpisodeUnlocked()
    {
        if (!newlyCompleted)
            return false;

        int currentCompleted = CompletedLevels();

        // Only the first seven thresholds (0 to 40) are checked. The 14th distinct completed level
        // matches entry 2 and reports an unlock, but replaying a finished level does not, because
        // newlyCompleted is false.
        for (int i = 0; i < Mathf.Min(episodeUnlockLimit.Length, lastEpisodeNo); i++)
        {
            if (episodeUnlockLimit[i] == currentCompleted)
                return true;

        }

        return false;

    }

    public static bool IsEpisodeLocked(int episodeNo)
    {
        return GameManager.CompletedLevels() < episodeUnlockLimit[episodeNo - 1];

    }

    public static bool IsLevelLocked(int levelNo)
    {
        // Level 23 gives episode 3 and position 3 within it.
        int episodeNo = (levelNo - 1) / 10 + 1;
        int episodeLevelNo = levelNo - (episodeNo - 1) * 10;

        if (testMode)
            return false;

        if (IsEpisodeLocked(episodeNo))
            return true;

        // The first level of an open episode is always playable; any other level needs the
        // previous level completed.
        if (episodeLevelNo == 1)
            return false;

        return !IsLevelCompleted(levelNo - 1);

    }

    public static bool IsLevelLockedTrial(int levelNo)
    {
        return levelNo > lastFreeLevelNo && !LevelResource.fullVersion;
    }
    public static bool IsEpisodeLockedTrial(int episodeNo)
    {
        // episodeNo·10 - 9 is the episode's first level: episode 2 starts at 11 and stays open in
        // the trial, while episode 3 starts at 21 and is locked.
        return episodeNo * 10 - 9 > lastFreeLevelNo && !LevelResource.fullVersion;
    }

    public static void ResetGame()
    {
        manager.ClearInstanceAchievements();
        MenuLevelSelect.episodeNo = 1;
        MenuLevelSelect.episodeLevelNo = 1;

        manager.SaveInstanceAchievements();

    }

    public static void GetFullVersion()
    {
        // Only Android opens the store page; on other platforms this does nothing.
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://details?id=com.Torrerio.Wheels");
        }
    }
	
	// ***********************************************************
    // Loading statics

    // JustLoadAndDoNothing one must be referenced in first scene to be added into final build!
    public static void JustLoadAndDoNothing() { }
}

public class Test : List<string>
{
	StringList sl;
	
	List<string> myCollection = new List<string>();
	
	void Start () {
		myCollection.Add("abc");
		
		this.Add("abcAA");
		
		
	}
	
	void Update () {
	
	}
}
