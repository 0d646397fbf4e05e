// Stand-in for the Google Play Games plug-in: sign-in, achievements and saved games, kept on this machine.
// The player is named by the GPG_PLAYER environment variable; each player's achievements and saves are files
// under Application.persistentDataPath/gpg/<player>/, so they last between runs.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.OurUtils
{
	public static class Misc
	{
		public static T CheckNotNull<T>(T value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			return value;
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder EnableSavedGames()
			{
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}

	public interface AppStateClient
	{
		void LoadState(int slot, OnStateLoadedListener listener);
		void UpdateState(int slot, byte[] data, OnStateLoadedListener listener);
	}

	public interface OnStateLoadedListener
	{
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum DataSource { ReadCacheOrNetwork }

	public enum ConflictResolutionStrategy { UseLongestPlaytime }

	public enum SavedRequestStatus { Success, AuthenticationError }

	public interface ISavedGameMetadata
	{
	}

	public struct SavedGameMetadataUpdate
	{
	}

	internal sealed class SaveFile : ISavedGameMetadata
	{
		public string Path;
	}

	public class SavedGameClient
	{
		private readonly ILocalUser m_user;

		internal SavedGameClient(ILocalUser user)
		{
			m_user = user;
		}

		// A save that was never written opens as an empty one.
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
			ConflictResolutionStrategy resolutionStrategy, Action<SavedRequestStatus, ISavedGameMetadata> callback)
		{
			if (!m_user.authenticated)
				callback(SavedRequestStatus.AuthenticationError, null);
			else
				callback(SavedRequestStatus.Success, new SaveFile { Path = PlayGamesPlatform.PlayerFile(m_user.userName, filename + ".sav") });
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedRequestStatus, byte[]> callback)
		{
			string path = ((SaveFile)metadata).Path;
			callback(SavedRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedRequestStatus, ISavedGameMetadata> callback)
		{
			File.WriteAllBytes(((SaveFile)metadata).Path, updatedBinaryData);
			callback(SavedRequestStatus.Success, metadata);
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform m_instance;

		private readonly PlayGamesLocalUser m_localUser = new PlayGamesLocalUser();
		private readonly SavedGameClient m_savedGame;

		private PlayGamesPlatform()
		{
			m_savedGame = new SavedGameClient(m_localUser);
		}

		public static PlayGamesPlatform Instance { get { return m_instance; } }

		// Each call makes a new platform whose player is signed out, as at a fresh start.
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			m_instance = new PlayGamesPlatform();
		}

		public static void Activate()
		{
			Social.Active = m_instance;
		}

		public ILocalUser localUser { get { return m_localUser; } }

		public SavedGameClient SavedGame { get { return m_savedGame; } }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!m_localUser.authenticated)
			{
				callback(false);
				return;
			}
			string path = PlayerFile(m_localUser.userName, "achievements.txt");
			if (Array.IndexOf(ReadAchievements(path), achievementID) < 0)
				File.AppendAllText(path, achievementID + "\n");
			callback(true);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Achievements unlocked by " + m_localUser.userName + ": "
				+ string.Join(", ", ReadAchievements(PlayerFile(m_localUser.userName, "achievements.txt"))));
		}

		// A file in the player's folder, which is made if missing.
		internal static string PlayerFile(string player, string name)
		{
			string folder = Path.Combine(Application.persistentDataPath, "gpg", player);
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, name);
		}

		private static string[] ReadAchievements(string path)
		{
			return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
		}
	}

	internal sealed class PlayGamesLocalUser : ILocalUser
	{
		private string m_userName = string.Empty;

		public bool authenticated { get { return m_userName.Length > 0; } }
		public string userName { get { return m_userName; } }

		// GPG_PLAYER is read at each attempt; unset or empty fails, as on a device with no account.
		public void Authenticate(Action<bool> callback)
		{
			m_userName = Environment.GetEnvironmentVariable("GPG_PLAYER") ?? string.Empty;
			callback(authenticated);
		}
	}
}
