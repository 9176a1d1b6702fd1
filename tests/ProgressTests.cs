/*
 * Tests that completed levels, the level-select position and episode locks survive restarts
 * through a hashed "gamestatus2" PlayerPrefs record. They also check that a tampered record is
 * rejected, that a legacy "gamestatus" record is migrated once and removed, and that ResetGame
 * clears progress. Each test begins with TestGame.Restart for fresh folders, and TestGame.Reload
 * builds a new GameManager from the stored prefs as a program restart would.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class ProgressTests {
	const string record = "gamestatus2";

	// The saved payload, after the 25-character prefix and hash, as rewritten from memory.
	static string Saved() {
		GameManager.SaveAchievements();
		string text = PlayerPrefs.GetString(record);
		Assert.StartsWith("Type:001; Hash:", text);
		// The header "Type:001; Hash:" is 15 characters, so cutting at 25 also drops the 10
		// characters after it and leaves only the payload to compare.
		return text.Substring(25);
	}

	[Fact]
	public void CompletedLevelIsKeptWithItsBestAcrossARestart() {
		TestGame.Restart();
		Assert.Equal(0, GameManager.CompletedLevels());
		GameManager.WriteLevelCompleted(1, 12, 30.5f);
		Assert.True(GameManager.newlyCompleted);
		// The level select saves the selection as it changes.
		MenuLevelSelect.LevelNo = 2;
		GameManager.SaveAchievements();

		TestGame.Reload();
		Assert.True(GameManager.IsLevelCompleted(1));
		Assert.Equal(1, GameManager.CompletedLevels());
		Assert.Equal(2, MenuLevelSelect.LevelNo);
		// The value after cl is the saved LevelNo, and each p entry lists a level's no, mo and ti
		// values.
		Assert.Equal("cl;2;p;no,1,mo,12,ti,30.5", Saved());
	}

	[Fact]
	public void RecordWithAWrongHashIsIgnored() {
		TestGame.Restart();
		GameManager.WriteLevelCompleted(1, 12, 30f);
		MenuLevelSelect.LevelNo = 5;
		GameManager.SaveAchievements();
		string text = PlayerPrefs.GetString(record);
		// Only the payload changes, so the stored hash no longer matches and the reload falls back
		// to defaults: no completed levels and LevelNo 1.
		PlayerPrefs.SetString(record, text.Replace("mo,12", "mo,2"));
		PlayerPrefs.Save();

		TestGame.Reload();
		Assert.False(GameManager.IsLevelCompleted(1));
		Assert.Equal(0, GameManager.CompletedLevels());
		Assert.Equal(1, MenuLevelSelect.LevelNo);
	}

	/// <summary>
	/// Builds an old-format record: UTF-16 text encrypted with DES in CBC mode with PKCS7 padding,
	/// then Base64-encoded. DES needs an 8-byte key and IV, so each string must encode to 8 UTF-8
	/// bytes.
	/// </summary>
	static string Legacy(string serialized) {
		using (DES des = DES.Create()) {
			des.Mode = CipherMode.CBC;
			des.Padding = PaddingMode.PKCS7;
			des.Key = Encoding.UTF8.GetBytes("KEY_HERE");
			des.IV = Encoding.UTF8.GetBytes("IV__HERE");
			byte[] plain = Encoding.Unicode.GetBytes(serialized);
			using (ICryptoTransform t = des.CreateEncryptor())
				return Convert.ToBase64String(t.TransformFinalBlock(plain, 0, plain.Length));
		}
	}

	[Fact]
	public void LegacyRecordIsReadOnceAndRewritten() {
		TestGame.Restart();
		PlayerPrefs.SetString("gamestatus", Legacy("cl;5;p;no,3,mo,7,ti,2.5"));
		PlayerPrefs.Save();

		TestGame.Reload();
		Assert.True(GameManager.IsLevelCompleted(3));
		Assert.Equal(5, MenuLevelSelect.LevelNo);
		// Migration empties the legacy key once its content has been rewritten into the new
		// record.
		Assert.Equal(string.Empty, PlayerPrefs.GetString("gamestatus"));

		// From the rewritten record alone; a legacy record beside a valid one loses and is dropped.
		PlayerPrefs.SetString("gamestatus", Legacy("cl;6;p;no,4,mo,1,ti,1"));
		PlayerPrefs.Save();
		TestGame.Reload();
		Assert.True(GameManager.IsLevelCompleted(3));
		Assert.False(GameManager.IsLevelCompleted(4));
		Assert.Equal(string.Empty, PlayerPrefs.GetString("gamestatus"));
		// The payload still holds the first legacy record's data, so the second legacy record had
		// no effect.
		Assert.Equal("cl;5;p;no,3,mo,7,ti,2.5", Saved());
	}

	[Fact]
	public void ResetGameClearsTheProgress() {
		TestGame.Restart();
		GameManager.WriteLevelCompleted(1, 4, 2f);
		GameManager.WriteLevelCompleted(2, 4, 2f);
		MenuLevelSelect.LevelNo = 3;

		// ResetGame clears both the in-memory state and the stored record, as the check after the
		// reload shows.
		GameManager.ResetGame();
		Assert.Equal(0, GameManager.CompletedLevels());
		Assert.Equal(1, MenuLevelSelect.LevelNo);
		TestGame.Reload();
		Assert.Equal(0, GameManager.CompletedLevels());
		Assert.True(GameManager.IsLevelLocked(2));
	}

	[Fact]
	public void LocksFollowTheCompletedCounts() {
		TestGame.Restart();
		// Level 1 is always open, and each later level opens once the one before it is completed.
		Assert.False(GameManager.IsLevelLocked(1));
		Assert.True(GameManager.IsLevelLocked(2));
		Assert.True(GameManager.IsEpisodeLocked(2));
		Assert.True(GameManager.IsLevelLocked(11));

		GameManager.WriteLevelCompleted(1, 3, 1f);
		Assert.False(GameManager.IsLevelLocked(2));
		Assert.True(GameManager.IsLevelLocked(3));

		for (int no = 2; no <= 7; no++)
			GameManager.WriteLevelCompleted(no, 3, 1f);
		TestGame.Reload();
		// Seven completions in episode 1 open episode 2 and its first level, 11, while 12, episode
		// 3 and level 21 stay locked.
		Assert.False(GameManager.IsEpisodeLocked(2));
		Assert.False(GameManager.IsLevelLocked(11));
		Assert.True(GameManager.IsLevelLocked(12));
		Assert.True(GameManager.IsEpisodeLocked(3));
		Assert.True(GameManager.IsLevelLocked(21));
		Assert.Equal(7, GameManager.CompletedLevelsInEpisode(1));
		Assert.Equal(0, GameManager.CompletedLevelsInEpisode(2));
	}

	[Fact]
	public void EpisodeUnlocksOnlyOnAThresholdAndTheBestResultIsKept() {
		TestGame.Restart();
		for (int no = 1; no <= 6; no++) {
			GameManager.WriteLevelCompleted(no, 12, 30f);
			Assert.False(GameManager.EpisodeUnlocked());
		}
		GameManager.WriteLevelCompleted(7, 12, 30f);
		Assert.True(GameManager.EpisodeUnlocked());
		GameManager.WriteLevelCompleted(7, 15, 40f);
		Assert.False(GameManager.EpisodeUnlocked());
		GameManager.WriteLevelCompleted(8, 12, 30f);
		Assert.False(GameManager.EpisodeUnlocked());

		Assert.Contains("p;no,7,mo,12,ti,30;", Saved());
		// Negative moves and time don't replace the stored best.
		GameManager.WriteLevelCompleted(7, -1, -1f);
		Assert.Contains("p;no,7,mo,12,ti,30;", Saved());
		// Each field keeps its own lower value: moves 9 beats 12, but time 45 loses to 30, so the
		// entry becomes mo,9 and ti,30.
		GameManager.WriteLevelCompleted(7, 9, 45f);
		Assert.Contains("p;no,7,mo,9,ti,30;", Saved());
	}

	[Fact]
	public void TextRulesTheRecordRestsOn() {
		// An empty string splits into no items, not into one empty item.
		Assert.Empty(new StringList(string.Empty, ";"));

		CultureInfo old = CultureInfo.CurrentCulture;
		try {
			// German formatting uses a decimal comma, so the serializer must write "2.5" and
			// reject "1,5" whatever the current culture is.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Assert.Equal("2.5", Serializer.SerializeFloat(2.5f));
			Assert.Equal(0.1f, Serializer.UnserializeFloat(Serializer.SerializeFloat(0.1f)));
			foreach (string bad in new string[] { "", "-", "abc", "1,5" })
				Assert.ThrowsAny<FormatException>(() => Serializer.UnserializeFloat(bad));
		} finally {
			CultureInfo.CurrentCulture = old;
		}
	}
}
