/*
 * Keeps one SaveDataBundle in a local file, written and read with BinaryFormatter, and caches the
 * last created or loaded bundle as CurrentSave. LoadSavedGame is the entry point: with no file it
 * creates an empty bundle, writes it and hands it back; otherwise ReadFromFile deserializes the
 * file and updates the cache. SaveGame writes the given bundle through WriteToFile but does not
 * replace the cached bundle. Reading and writing both locate the file through
 * GetPersistentStoragePath, and every callback runs synchronously before its method returns.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine.SocialPlatforms;
using System;

/// <summary>
/// Local save system.
/// 
/// This is the connector that will handle all save / load actions for non google play game services devices.
/// It uses a local file to store all savegame informations.
/// </summary>
public class LocalSaveSystem : ISaveConnector {

	/// <summary>
	/// Stays null until LoadSavedGame runs; afterwards it changes only to a newly created or
	/// successfully deserialized bundle.
	/// </summary>
	private SaveDataBundle m_currentSave = null;
	
	private string m_localFileName = "com_triple_bacteris_local_data.bsf";

	#region ISaveConnector implementation
	public void SubscribeToSaveGameSelected (System.Action callback)
	{
	}
	
	public void UnsubscribeFromSaveGameSelected (System.Action callback)
	{
	}
	
	public void LoadSavedGame (ILocalUser user, Action<SaveDataBundle> onSaveLoadedCallback, Action onSaveLoadCancelledCallback)
	{
		// On platforms other than iPhone and Android the path is an empty string, so File.Exists
		// is false and a fresh bundle is created; its write then reports false.
		if(!File.Exists(GetPersistentStoragePath(m_localFileName))){
			SaveDataBundle db = CreateNewSave();
			m_currentSave=db;
			// The write result is only logged; the new bundle is handed to the caller even if
			// writing failed.
			WriteToFile(m_currentSave,m_localFileName,(success)=>{
				Debug.Log("Creating save file "+m_localFileName+" => writing success = "+success);
			});
			if(onSaveLoadedCallback!=null){
				onSaveLoadedCallback(db);
			}
		}else{
			// ReadFromFile passes back the cached bundle, so a failed first read delivers null to
			// the callback.
			ReadFromFile(m_localFileName,(db)=>{
				if(db!=null){
					m_currentSave = db;
				}
				if(onSaveLoadedCallback!=null){
					onSaveLoadedCallback(m_currentSave);
				}
			});
		}
	}
	
	public void SaveGame (SaveDataBundle file, Action<bool> callback)
	{
		// A null bundle returns without invoking the callback, whereas WriteToFile would report
		// false.
		if(file==null){
			return;
		}
		WriteToFile(file, m_localFileName,callback);
	}
	
	public void GetSaveData (System.Action<SaveDataBundle> callback)
	{

	}
	
	public SaveDataBundle CurrentSave {
		get {
			return m_currentSave;
		}
	}
	#endregion

	private SaveDataBundle CreateNewSave(){
		return new SaveDataBundle ();
	}

	/// <summary>
	/// Writes a serializable object using a binary formatter to a file.
	/// </summary>
	/// <param name="data">The object to write.</param>
	/// <param name="fileName">File name.</param>
	/// <param name="OnWriteFinished">Instant callback.</param>
	private void WriteToFile(SaveDataBundle data, string fileName, Action<bool> OnWriteFinished=null){
		if (data == null) {
			if(OnWriteFinished!=null){
				OnWriteFinished(false);
			}
			return;
		}
		try{
			string path = GetPersistentStoragePath(fileName);
			if(path==null || path.Length<=0){
				if(OnWriteFinished!=null){
					OnWriteFinished(false);
				}
				return;
			}
			// FileMode.Create truncates an existing file, so each save replaces the previous
			// content entirely.
			using(FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write)){
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(file, data);
				file.Close();
			}
		}catch(Exception e){
			Debug.LogError("Error when writing file to storage: "+ e.Message);
			if(OnWriteFinished!=null){
				OnWriteFinished(false);
			}
			return;
		}
		if(OnWriteFinished!=null){
			OnWriteFinished(true);
		}
	}

	/// <summary>
	/// Reads from a file and calls back with the result.
	/// </summary>
	/// <param name="fileName">File name.</param>
	/// <param name="DataReadFinished">Instant callback.</param>
	private void ReadFromFile(string fileName, Action<SaveDataBundle> DataReadFinished){

		string path = GetPersistentStoragePath(fileName);
		SaveDataBundle data = null;
		// OpenOrCreate makes an empty file if none exists; deserializing it throws, which is
		// logged below and leaves the cached bundle unchanged.
		FileStream file = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
		try {
			BinaryFormatter bf = new BinaryFormatter();
			data = ((SaveDataBundle)bf.Deserialize(file));
			if(data==null){
				// Turns a null result into an exception so it follows the same logging path as a
				// failed cast or corrupt data.
				throw new IOException("SaveDataBundle has not been correctly deserialized.");
			}
			m_currentSave=data;
			Debug.Log("Load data from "+path+" was successful");
		}catch(Exception e){
			Debug.LogError("Unable to read from "+path+" because :"+e.Message);
		}finally{
			file.Flush();
			file.Close();
		}
		if(DataReadFinished!=null){
			// After a failed read this is the previously cached bundle, possibly null.
			DataReadFinished(m_currentSave);
		}
	}

	private string GetPersistentStoragePath(string fileName){
		string path = string.Empty;
		if (Application.platform==RuntimePlatform.IPhonePlayer) {
			// Drops the last five characters, then the last path segment, and targets a Documents
			// folder; e.g. /a/b/App.app/Data becomes /a/b/Documents/fileName.
			path = Application.dataPath.Substring (0, Application.dataPath.Length - 5);
			path = path.Substring (0, path.LastIndexOf ('/'));
			path = Path.Combine (Path.Combine (path, "Documents"), fileName);
		} else if (Application.platform==RuntimePlatform.Android) {
			path = Application.persistentDataPath;
			// Removes the last segment of the persistent data path; e.g. /x/y/files becomes
			// /x/y/fileName.
			path = path.Substring(0, path.LastIndexOf('/'));
			path = Path.Combine (path, fileName);
		} 
		return path;
	}
}
