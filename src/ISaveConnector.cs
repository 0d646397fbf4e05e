using System;
using UnityEngine.SocialPlatforms;

/// <summary>
/// A place the progress is loaded from and saved to: the device (LocalSaveSystem) or Google Play saved games (AndroidSaveSystem).
/// </summary>
public interface ISaveConnector
{
	void LoadSavedGame(ILocalUser user, Action<SaveDataBundle> onSaveLoadedCallback, Action onSaveLoadCancelledCallback);
	void SaveGame(SaveDataBundle file, Action<bool> callback);
	SaveDataBundle CurrentSave { get; }
}
