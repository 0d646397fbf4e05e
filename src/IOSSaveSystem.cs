/*
 * Fulfils the ISaveConnector contract with no behaviour: each method returns at once without
 * invoking any callback.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class IOSSaveSystem : ISaveConnector {
	#region ISaveConnector implementation
	public void LoadSavedGame (ILocalUser user, Action<SaveDataBundle> onSaveLoadedCallback, Action onSaveLoadCancelledCallback)
	{
	}

	public void SubscribeToSaveGameSelected (System.Action callback)
	{
	}

	public void UnsubscribeFromSaveGameSelected (System.Action callback)
	{
	}

	public void SaveGame (SaveDataBundle file, Action<bool> callback)
	{
	}

	public void GetSaveData (System.Action<SaveDataBundle> callback)
	{
	}

	public SaveDataBundle CurrentSave {
		get{
			// Callers reading CurrentSave from this connector always get null and must handle it.
			return null;
		}
	}
	#endregion
}
