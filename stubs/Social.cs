// Stand-in for the engine (Unity): the social platform interfaces and the static Social entry point.
// The default platform is a local one whose user never signs in; a plug-in replaces it through Social.Active.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string userName { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
	}

	public class Local : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return false; } }
		public string userName { get { return string.Empty; } }

		public void Authenticate(Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("No achievements: not signed in");
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private static ISocialPlatform m_active = new Local();

		public static ISocialPlatform Active
		{
			get { return m_active; }
			set { m_active = value ?? new Local(); }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}
	}
}
