/*
 * Drives the game's menu, save and store code through a host that loads scenes, steps frames,
 * clicks named objects and waits simulated seconds, then checks on-screen texts, the log and files
 * under the test folder. Most tests start from a base-class setup such as Menu or Level and share
 * static state like SaveSystem, GameSettings and PlayerPrefs. Save tests cover both paths: a
 * Google Play save stored as .sav files per player, and a local file that is used when sign-in
 * fails or the online data cannot be read. Other tests cover level buttons, the store, sound, the
 * back button, dialogs, analytics logging and an internal client reached by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using Unibill;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Counts non-overlapping occurrences by splitting on the part: "a,b,c" split on "," gives 3
	/// pieces, so 2; text without the part gives one piece, so 0.
	/// </summary>
	static int Count(string text, string part)
	{
		return text.Split(new string[] { part }, StringSplitOptions.None).Length - 1;
	}

	[Fact]
	public void FirstStartAsksForGooglePlayAndSignsInOnOk()
	{
		// The environment variable sets the player name that sign-in reports back, and the later
		// userName and "Logged in as" checks compare against it.
		Environment.SetEnvironmentVariable("GPG_PLAYER", "ann");
		EngineHost.LoadScene(0);
		EngineHost.Frame();
		Assert.Equal("Do you want to use\nGoogle play games?", TextOf("MessageText"));
		Run("click OK");
		Assert.True(Social.localUser.authenticated);
		Assert.True(GameSettings.UseGPG());
		// Reloading the first scene must not ask again once the choice is stored; the dialog is
		// gone and the session is still signed in.
		EngineHost.LoadScene(0);
		EngineHost.Frame();
		Assert.Null(Find<MessageBox>("MessageBox"));
		Assert.Equal("ann", Social.localUser.userName);
		Run("click Login");
		Assert.Equal("Logged in as\nann", TextOf("PopUp"));
	}

	[Fact]
	public void SignInRetriesThreeTimesThenFallsBackToTheLocalSave()
	{
		Menu(true);
		// Four failures are one first attempt plus three retries; pressing ReloadSave runs the
		// same cycle again, giving 8 in total.
		Assert.Equal(4, Count(Log, "User authenticated = False"));
		Assert.False(Social.localUser.authenticated);
		Assert.NotNull(SaveSystem.GetCurrentSave());
		Assert.True(File.Exists(Path.Combine(m_folder, "com_triple_bacteris_local_data.bsf")));
		Run("click ReloadSave");
		Assert.Equal(8, Count(Log, "User authenticated = False"));
	}

	[Fact]
	public void SignedInProgressIsLoadedFromAndSavedToGooglePlay()
	{
		Environment.SetEnvironmentVariable("GPG_PLAYER", "ann");
		Level(1, true);
		Win();
		// Once signed in, a win writes at least one .sav file under the player's folder and no
		// local save file, so progress goes only online.
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(m_folder, "files", "gpg", "ann"), "*.sav"));
		Assert.False(File.Exists(Path.Combine(m_folder, "com_triple_bacteris_local_data.bsf")));
		Run("click Home");
		EngineHost.Frame();
		// Back on the menu, the level after the one just won shows as unlocked.
		Assert.Equal("Unlocked", Find<Image>("Level02").sprite.name);
		Run("click ReloadSave");
		Assert.Equal("Save loaded...", TextOf("PopUp"));
		Assert.Null(Find<Transform>("LoadingPanel"));
		// An unreadable online save falls back to the local one.
		File.WriteAllBytes(Directory.GetFiles(Path.Combine(m_folder, "files", "gpg", "ann"), "*.sav")[0], new byte[] { 1, 2, 3 });
		// Reloading the scene loads the save again, this time reading the corrupted bytes.
		EngineHost.LoadScene(0);
		EngineHost.Frame();
		Assert.Equal("Local save loaded...", TextOf("PopUp"));
		Assert.NotNull(SaveSystem.GetCurrentSave());
		Assert.True(File.Exists(Path.Combine(m_folder, "com_triple_bacteris_local_data.bsf")));
	}

	[Fact]
	public void SaveDataKeepsTheBestTimeUnlocksAndRefusesForeignBytes()
	{
		SaveDataBundle save = new SaveDataBundle();
		// A new bundle unlocks only level 1 at first.
		Assert.True(save.GetSavedLevelInfo(1).levelUnlocked);
		Assert.False(save.GetSavedLevelInfo(2).levelUnlocked);
		save.LevelCompleted(2, 30);
		save.LevelCompleted(2, 40);
		// The stored time keeps the lowest value: 30, then 40, keeps 30; a later 20 replaces it.
		Assert.Equal(30, save.GetSavedLevelInfo(2).levelTime);
		save.LevelCompleted(2, 20);
		Assert.Equal(20, save.GetSavedLevelInfo(2).levelTime);
		save.UnlockLevel(3);
		// Asking for a level far past the unlocked ones still returns an entry carrying that ID.
		Assert.Equal(150, save.GetSavedLevelInfo(150).levelID);
		SaveDataBundle copy = SaveDataBundle.FromByteArray(SaveDataBundle.ToByteArray(save));
		Assert.True(copy.GetSavedLevelInfo(3).levelUnlocked);
		Assert.Equal(20, copy.GetSavedLevelInfo(2).levelTime);
		// Empty or foreign bytes give null and do not throw; the serialized List<int> below is a
		// valid formatter stream of the wrong type and is also rejected.
		Assert.Null(SaveDataBundle.FromByteArray(new byte[0]));
		Assert.Null(SaveDataBundle.FromByteArray(new byte[] { 1, 2, 3 }));
		using (MemoryStream ms = new MemoryStream())
		{
#pragma warning disable SYSLIB0011
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(ms, new System.Collections.Generic.List<int> { 1 });
#pragma warning restore SYSLIB0011
			Assert.Null(SaveDataBundle.FromByteArray(ms.ToArray()));
		}
	}

	[Fact]
	public void LocalSaveFileIsWrittenAndReadBack()
	{
		LocalSaveSystem first = new LocalSaveSystem();
		// Null callbacks are accepted; this first load creates CurrentSave, which is then changed
		// and saved.
		first.LoadSavedGame(null, null, null);
		first.CurrentSave.LevelCompleted(1, 12);
		bool saved = false;
		first.SaveGame(first.CurrentSave, ok => saved = ok);
		SaveDataBundle loaded = null;
		// A new instance has to read the file from disk, so the time of 12 proves the write. The
		// asserts run right after the calls, so both callbacks must have fired before returning.
		new LocalSaveSystem().LoadSavedGame(null, bundle => loaded = bundle, null);
		Assert.True(saved);
		Assert.Equal(12, loaded.GetSavedLevelInfo(1).levelTime);
		// A corrupt file still ends the load.
		File.WriteAllBytes(Path.Combine(m_folder, "com_triple_bacteris_local_data.bsf"), new byte[] { 1, 2, 3 });
		bool finished = false;
		new LocalSaveSystem().LoadSavedGame(null, bundle => finished = true, null);
		Assert.True(finished);
	}

	[Fact]
	public void LevelButtonsShowTheSaveAndLoadTheLevelWhileTheMusicFades()
	{
		Menu();
		// Count of subscribers before leaving the menu, compared after coming back.
		int handlers = SaveSystem.OnSaveLoaded.GetInvocationList().Length;
		Assert.Equal("Unlocked", Find<Image>("Level01").sprite.name);
		Assert.False(Find<Button>("Level02").interactable);
		Assert.Equal("Locked", Find<Image>("Level02").sprite.name);
		Assert.Null(Find<Transform>("Level01TimeBackground"));
		Run("click Level01");
		// After 0.3 s the music is already fading while the menu is still shown; by 1.1 s in total
		// the level scene has loaded.
		Wait(0.3f);
		Assert.True(Find<AudioSource>("Music").volume < 1);
		Assert.Equal("Menu", EngineHost.SceneName);
		Wait(0.8f);
		Assert.Equal("Level01", EngineHost.SceneName);
		Win();
		Run("click Home");
		EngineHost.Frame();
		// The buttons of the scenes left behind no longer listen for loaded saves.
		Assert.Equal(handlers, SaveSystem.OnSaveLoaded.GetInvocationList().Length);
		// The time label shows the saved best time in the Timer's human format.
		Assert.Equal(TextOf("Level01TimeText"), Timer.ConvertFloatTimeToHumanTime(SaveSystem.GetCurrentSave().GetSavedLevelInfo(1).levelTime));
		Assert.True(Find<Button>("Level02").interactable);
		// Clearing availability by hand shows that MakeGivenLevelsAvailable sets it again.
		SaveSystem.GetCurrentSave().GetSavedLevelInfo(2).levelAvailable = false;
		Find<LevelUnlocker>("Level01").MakeGivenLevelsAvailable(2);
		Assert.True(SaveSystem.GetCurrentSave().GetSavedLevelInfo(2).levelAvailable);
	}

	[Fact]
	public void FullVersionIsOfferedButNeverPaidForByTheStore()
	{
		Menu();
		Assert.NotNull(Find<Button>("Buy"));
		Assert.Null(Find<Button>("FullVersionPlay"));
		Run("click Restore");
		Assert.Equal("Restoring transactions...", TextOf("PopUp"));
		Assert.True(DeviceSettings.PurchasesRestoredOnDevice());
		// Restoring stores a flag in PlayerPrefs, so it remains after the scene reloads.
		Assert.Equal(1, PlayerPrefs.GetInt("PURCHASES_RESTORED"));
		Run("click Buy");
		Assert.StartsWith("Purchase failed!", TextOf("MessageText"));
		// The purchase count is static store state; the finally resets it so later tests see the
		// unpaid version again.
		Unibiller.SetPurchaseCountForTest(PaymentSystem.m_fullVersionUnlockName, 1);
		try
		{
			EngineHost.LoadScene(0);
			EngineHost.Frame();
			Assert.NotNull(Find<Button>("FullVersionPlay"));
			Assert.Null(Find<Button>("Buy"));
		}
		finally
		{
			Unibiller.SetPurchaseCountForTest(PaymentSystem.m_fullVersionUnlockName, 0);
		}
	}

	[Fact]
	public void SoundToggleStoresTheChoiceAndFadesTheMusic()
	{
		Menu();
		AudioSource music = Find<AudioSource>("Music");
		Run("toggle SoundToggle");
		Assert.True(GameSettings.AreSoundsDisabled());
		Assert.Equal("Sounds disabled", TextOf("PopUp"));
		// 0.6 s is long enough for the fade to reach silence, or full volume after enabling.
		Wait(0.6f);
		Assert.True(music.volume <= 0);
		Run("toggle SoundToggle");
		Assert.Equal("Sounds enabled", TextOf("PopUp"));
		Wait(0.6f);
		Assert.True(music.volume >= 1);
		// The setter is checked separately from the toggle.
		GameSettings.SetUseSounds(true);
		Assert.False(GameSettings.AreSoundsDisabled());
	}

	[Fact]
	public void EscapeClicksTheRegisteredBackButtonOnlyOnceWhenItDisablesOnInvoke()
	{
		Menu();
		// Escape clicks the registered Exit button, which then clears itself as the current back
		// button.
		Run("escape");
		Assert.Equal("Killing remaining bacteria ...", TextOf("MessageText"));
		Assert.Null(BackButtonListener.Listener.CurrentBackButton);
		// Once registered again with false, escape leaves the button registered.
		Find<BackButtonInvoker>("Exit").RegisterAsBackButton(false);
		Run("escape");
		Assert.NotNull(BackButtonListener.Listener.CurrentBackButton);
	}

	[Fact]
	public void MessageBoxShowsItsButtonModesAndPopUpShowsMessages()
	{
		Menu();
		int ok = 0, cancel = 0;
		MessageBox.ShowMessage(MessageBox.MessageBoxButtons.OK, "one", null, () => ok++, () => cancel++);
		Assert.Null(Find<Button>("Cancel"));
		// A null sprite keeps the image hidden, and OK mode has no Cancel button.
		Assert.False(Find<Image>("MessageImage").enabled);
		Run("click OK");
		Assert.Null(Find<MessageBox>("MessageBox"));
		MessageBox.ShowMessage(MessageBox.MessageBoxButtons.OkCancel, "two", new Sprite(), () => ok++, () => cancel++);
		Assert.True(Find<Image>("MessageImage").enabled);
		Run("click Cancel");
		// Each button ran only its own callback: one OK, one Cancel.
		Assert.Equal(new int[] { 1, 1 }, new int[] { ok, cancel });
		MessageBox.ShowMessage(MessageBox.MessageBoxButtons.NoButtons, "three", null, () => ok++);
		Assert.Null(Find<Button>("OK"));
		Assert.Equal("three", TextOf("MessageText"));
		MessageBox.Hide();
		Assert.Null(Find<MessageBox>("MessageBox"));
		PopUpMessage.AddMessage("hello");
		Assert.Equal("hello", TextOf("PopUp"));
		Assert.True(Find<Animator>("PopUp").GetBool("OnPopupShow"));
	}

	[Fact]
	public void ButtonPressIsTrackedWithItsParametersLevelAndTime()
	{
		Menu();
		// Turning the tracker off and on runs its enable path again before the click.
		Find<ActionTracker>("Level01").enabled = false;
		Find<ActionTracker>("Level01").enabled = true;
		Run("click Level01");
		// Only the prefix is compared, so any level_time value passes.
		Assert.Contains("Analytics event LevelSelected: screen=menu, level_id=0, level_time=", Log);
	}

	[Fact]
	public void ExitShowsItsMessageAndQuitsAfterTheDelay()
	{
		Menu();
		Run("click Exit");
		Assert.Equal("Killing remaining bacteria ...", TextOf("MessageText"));
		// The quit comes after a delay of between 0.5 and 1.1 s from the click.
		Wait(0.5f);
		Assert.False(EngineHost.HasQuit);
		Wait(0.6f);
		Assert.True(EngineHost.HasQuit);
	}

	[Fact]
	public void AchievementsAskToLogInWhenSignedOut()
	{
		Menu();
		Run("click Achievements");
		Assert.Equal("Please log in to \ngoogle play services first.", TextOf("MessageText"));
	}

	[Fact]
	public void UnsupportedAppStateClientThrowsItsMessage()
	{
		// The client type is reached by name and its constructor is non-public, so the instance is
		// built through reflection.
		Type type = typeof(SaveSystem).Assembly.GetType("GooglePlayGames.Native.UnsupportedAppStateClient");
		object client = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { "no app state" }, null);
		// Reflection wraps the thrown exception in TargetInvocationException; the inner
		// NotImplementedException carries the constructor's message.
		TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => type.GetMethod("LoadState").Invoke(client, new object[] { 0, null }));
		Assert.Equal("no app state", Assert.IsType<NotImplementedException>(e.InnerException).Message);
		// A null message makes the constructor itself throw.
		Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null }, null));
		Assert.Equal("0.9.11", GooglePlayGames.PluginVersion.VersionString);
	}
}
