/*
 * Loads and saves the player's progress as one Google Play Games saved game under a fixed name.
 * Each call first opens that save, keeping the copy with the longest playtime on conflict. It then
 * reads or commits the save's bytes and reports through the given callbacks. A successful load is
 * kept as CurrentSave.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;

/// <summary>
/// Android save system.
/// 
/// This is the connector for players signed in to Google Play Games.
/// The progress is kept in one saved game in the player's cloud storage.
/// </summary>
public class AndroidSaveSystem : ISaveConnector {

	private SaveDataBundle m_currentSave = null;

	/// <summary>
	/// Load and save both open the saved game of this one name.
	/// </summary>
	private string m_saveName = "com_triple_bacteris_cloud_data";

	#region ISaveConnector implementation
	public void LoadSavedGame (ILocalUser user, Action<SaveDataBundle> onSaveLoadedCallback, Action onSaveLoadCancelledCallback)
	{
		PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution (m_saveName, DataSource.ReadCacheOrNetwork,
		                                            ConflictResolutionStrategy.UseLongestPlaytime, (status, metadata) => {
			if (status != SavedRequestStatus.Success) {
				CancelLoad (onSaveLoadCancelledCallback);
				return;
			}
			PlayGamesPlatform.Instance.SavedGame.ReadBinaryData (metadata, (readStatus, data) => {
				SaveDataBundle db = null;
				if (readStatus == SavedRequestStatus.Success) {
					// An empty save, as on a first game, becomes a new bundle rather than a failed
					// load.
					db = data.Length == 0 ? new SaveDataBundle () : SaveDataBundle.FromByteArray (data);
				}
				// This is reached on a failed read and also when FromByteArray returns null; in
				// either case only the cancel callback runs.
				if (db == null) {
					CancelLoad (onSaveLoadCancelledCallback);
					return;
				}
				// The bundle is stored before the callback runs, so the callback can already read
				// CurrentSave.
				m_currentSave = db;
				onSaveLoadedCallback (db);
			});
		});
	}

	public void SaveGame (SaveDataBundle file, Action<bool> callback)
	{
		byte[] data = SaveDataBundle.ToByteArray (file);
		PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution (m_saveName, DataSource.ReadCacheOrNetwork,
		                                            ConflictResolutionStrategy.UseLongestPlaytime, (status, metadata) => {
			if (status != SavedRequestStatus.Success) {
				callback (false);
				return;
			}
			// An empty metadata update commits only the data. The callback gets true only when the
			// commit succeeds.
			PlayGamesPlatform.Instance.SavedGame.CommitUpdate (metadata, new SavedGameMetadataUpdate (), data, (commitStatus, committed) => {
				callback (commitStatus == SavedRequestStatus.Success);
			});
		});
	}

	/// <summary>
	/// This is null until a load succeeds; SaveGame does not change it.
	/// </summary>
	public SaveDataBundle CurrentSave {
		get {
			return m_currentSave;
		}
	}
	#endregion

	private void CancelLoad(Action onSaveLoadCancelledCallback){
		Debug.LogWarning ("Unable to load saved game " + m_saveName);
		onSaveLoadCancelledCallback ();
	}
}
