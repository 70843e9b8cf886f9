using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// The services: saving, settings and the server's wrapper.
[Collection("Engine")]
public class ServicesTests : IDisposable
{
	private readonly string m_oldPersistentDataPath;
	private readonly string m_tempFolder;

	public ServicesTests()
	{
		UnityEngine.EnginePlayer.Reset();
		m_oldPersistentDataPath = UnityEngine.EnginePlayer.PersistentDataPath;
		m_tempFolder = Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(m_tempFolder);
		UnityEngine.EnginePlayer.PersistentDataPath = m_tempFolder;
	}

	public void Dispose()
	{
		UnityEngine.EnginePlayer.PersistentDataPath = m_oldPersistentDataPath;
		UnityEngine.EnginePlayer.Reset();
		Directory.Delete(m_tempFolder, true);
	}

	// --- Saving ---------------------------------------------------------------------------------

	[Fact]
	public void SaveFileKeepsEveryKindOfValue()
	{
		PTKeyValueStore store = new PTKeyValueStore("test.dat");
		store.SetString("Name", "Brother Arcturus");
		store.SetInt("Level", 42);
		store.SetFloat("Volume", 0.75f);
		store.SetDouble("Ratio", 1.0 / 3.0);
		store.SetBool("Tutorial", true);
		store.SetDateTime("Last", new DateTime(2026, 12, 13, 11, 30, 5));
		store.SetEnum("Language", PTLanguage.de_DE);
		store.SetBitFlag("Seen", 40, true);
		store.SetStringList("Friends", new List<string> { "12", "34" });
		store.Save();

		PTKeyValueStore loaded = new PTKeyValueStore("test.dat");
		Assert.True(loaded.Load());
		Assert.Equal("Brother Arcturus", loaded.GetString("Name", null));
		Assert.Equal(42, loaded.GetInt("Level", 0));
		Assert.Equal(0.75f, loaded.GetFloat("Volume", 0f));
		Assert.Equal(1.0 / 3.0, loaded.GetDouble("Ratio", 0.0));
		Assert.True(loaded.GetBool("Tutorial", false));
		Assert.Equal(new DateTime(2026, 12, 13, 11, 30, 5), loaded.GetDateTime("Last", DateTime.MinValue));
		Assert.Equal(PTLanguage.de_DE, loaded.GetEnum("Language", PTLanguage.en_GB));
		Assert.True(loaded.GetBitFlag("Seen", 40));
		Assert.False(loaded.GetBitFlag("Seen", 8));
		Assert.Equal(new[] { "12", "34" }, loaded.GetStringList("Friends").ToArray());
	}

	[Fact]
	public void SaveFileIsNotPlainText()
	{
		PTKeyValueStore store = new PTKeyValueStore("test.dat");
		store.SetString("Name", "Brother Arcturus");
		store.Save();

		string onDisk = File.ReadAllText(Path.Combine(m_tempFolder, "test.dat"));
		Assert.DoesNotContain("Arcturus", onDisk);
	}

	[Fact]
	public void DamagedSaveFileFallsBackToTheCopyBeforeIt()
	{
		PTKeyValueStore store = new PTKeyValueStore("test.dat");
		store.SetInt("Level", 1);
		store.Save();
		store.SetInt("Level", 2);
		store.Save();

		// The newest file is cut short, as by a crash while writing.
		string path = Path.Combine(m_tempFolder, "test.dat");
		byte[] bytes = File.ReadAllBytes(path);
		File.WriteAllBytes(path, new ArraySegment<byte>(bytes, 0, bytes.Length - 5).ToArray());

		PTKeyValueStore loaded = new PTKeyValueStore("test.dat");
		Assert.True(loaded.Load());
		Assert.Equal(1, loaded.GetInt("Level", 0));
	}

	[Fact]
	public void NothingSavedLoadsNothing()
	{
		PTKeyValueStore loaded = new PTKeyValueStore("missing.dat");
		Assert.False(loaded.Load());
		Assert.Equal(7, loaded.GetInt("Level", 7));
	}

	[Fact]
	public void EmptyStringListLoadsEmpty()
	{
		// The invited friends already rewarded start as an empty list; one phantom entry would
		// take one rewarded invite off the player.
		PTKeyValueStore store = new PTKeyValueStore("test.dat");
		store.SetStringList("Settings.RewardedInvitedFBFriendID", new List<string>());
		store.Save();

		PTKeyValueStore loaded = new PTKeyValueStore("test.dat");
		Assert.True(loaded.Load());
		Assert.Empty(loaded.GetStringList("Settings.RewardedInvitedFBFriendID"));
	}

	[Fact]
	public void StringListDropsOnlyTheEntriesItCannotHold()
	{
		PTKeyValueStore store = new PTKeyValueStore("test.dat");
		store.SetStringList("List", new List<string> { "a", "b", "bad*entry" });

		Assert.Equal(new[] { "a", "b" }, store.GetStringList("List").ToArray());
	}
}
