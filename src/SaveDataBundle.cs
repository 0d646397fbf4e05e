/*
 * Holds per-level progress (best time, unlocked and available flags) and converts it to and from
 * bytes with BinaryFormatter. A new bundle creates a 100-slot array and fills empty slots with
 * default entries. Lookups search by levelID and append a fresh entry when one is missing, so
 * LevelCompleted, UnlockLevel and GetSavedLevelInfo either get an entry or throw. Reading goes
 * through SaveDataBinder, which admits only this class, LevelDataBundle and its array. Any reading
 * failure yields null instead of an exception.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

[System.Serializable]
public class SaveDataBundle {
	[System.Serializable]
	public class LevelDataBundle{

		/// <summary>
		/// Example: id 5 gives "Level05", locked but available; id 31 gives "Level31", locked and
		/// unavailable; only ids up to 1 start unlocked.
		/// </summary>
		public LevelDataBundle(int id){
			levelID = id;
			levelName = "Level" + id.ToString("00");
			levelTime = 0f;
			levelUnlocked = id <= 1 ? true : false;
			levelAvailable = id <= 30 ? true : false;
		}

		[SerializeField]
		public int levelID = 0;
		[SerializeField]
		public string levelName = "";
		[SerializeField]
		public float levelTime = 0;
		[SerializeField]
		public bool levelUnlocked = false;
		[SerializeField]
		public bool levelAvailable = false;


		public override string ToString ()
		{
			return "Level ID =" + levelID + "[unlocked = "+levelUnlocked+"][time = "+ levelTime+"]";
		}

	}

	/// <summary>
	/// Restricts deserialisation to the three save types by full name. Any other type throws a
	/// SerializationException, which FromByteArray catches and turns into null.
	/// </summary>
	private sealed class SaveDataBinder : SerializationBinder {
		public override System.Type BindToType(string assemblyName, string typeName){
			if (typeName == typeof(SaveDataBundle).FullName) {
				return typeof(SaveDataBundle);
			}
			if (typeName == typeof(LevelDataBundle).FullName) {
				return typeof(LevelDataBundle);
			}
			if (typeName == typeof(LevelDataBundle[]).FullName) {
				return typeof(LevelDataBundle[]);
			}
			throw new SerializationException("Unexpected type in save data: " + typeName);
		}
	}

	/// <summary>
	/// Slot positions are not relied on; every lookup matches levelID instead.
	/// </summary>
	[SerializeField]
	private LevelDataBundle[] m_levelBundles;

	/// <summary>
	/// BinaryFormatter does not run this constructor when reading, so a loaded bundle keeps its
	/// stored array unchanged.
	/// </summary>
	public SaveDataBundle(){

		int levels = 100;
		RegenerateSaveData (levels);

	}

	private void RegenerateSaveData(int levels){
		if (this.m_levelBundles == null || this.m_levelBundles.Length == 0) {
			this.m_levelBundles = new LevelDataBundle[levels];
		}

		for (int i = 0; i < this.m_levelBundles.Length - 1; i++) {
			if (this.m_levelBundles [i] == null) {
				this.m_levelBundles [i] = new LevelDataBundle (i);
			}
		}
	   
	}

	/// <summary>
	/// A best time of 0 means no time has been recorded. Example: with 12.5 stored, a new 10
	/// replaces it, while 15 leaves 12.5.
	/// </summary>
	public void LevelCompleted(int levelID, float time){
		LevelDataBundle level = GetLevel (levelID);
		level.levelUnlocked = true;
		level.levelAvailable = true;
		if (level.levelTime == 0f || time <= level.levelTime) {
			level.levelTime = time;
		}

	}

	/// <summary>
	/// Null slots are skipped. A missing id is created with constructor defaults and appended, so
	/// the result is never null.
	/// </summary>
	private LevelDataBundle GetLevel(int level_id){
		LevelDataBundle bundle = null;
		foreach (LevelDataBundle b in this.m_levelBundles) {
			if(b != null && b.levelID == level_id){
				bundle = b;
				break;
			}
		}
		if(bundle == null){
			bundle = this.AddToBundles(new LevelDataBundle(level_id));
		}
		return bundle;
	}

	/// <summary>
	/// Builds an array one element longer, copies earlier entries, places the new bundle and
	/// returns it. It throws when nothing was placed, for example when the array is null or empty.
	/// </summary>
	private LevelDataBundle AddToBundles(LevelDataBundle bundle){
		LevelDataBundle addedBundle = null;
		if (this.m_levelBundles != null) {
			int length = this.m_levelBundles.Length + 1;
			LevelDataBundle[] newBundles = new LevelDataBundle[length];
			for (int i = 0; i < newBundles.Length - 1; i++) {
				
				if(i < this.m_levelBundles.Length - 1){
					newBundles[i] = this.m_levelBundles[i];
				}else{
					newBundles[i] = bundle;
					Debug.LogWarning("New bundle added -> "+newBundles[i].ToString());
					addedBundle = newBundles[i];
				}
			}
			this.m_levelBundles = newBundles;
		}
		if (addedBundle == null) {
			throw new System.Exception("Unable to add new bundle correctly!");		
		}
		return addedBundle;
	}

	public void UnlockLevel(int levelID){
		LevelDataBundle level = GetLevel (levelID);
		level.levelUnlocked = true;
		level.levelAvailable = true;
	}

	public LevelDataBundle GetSavedLevelInfo(int levelid){
		return GetLevel (levelid);
	}

	/// <summary>
	/// Writing needs no binder, and serialisation errors reach the caller, unlike in FromByteArray.
	/// </summary>
	public static byte[] ToByteArray(SaveDataBundle bundle){
		BinaryFormatter bf = new BinaryFormatter ();
		 using (MemoryStream ms = new MemoryStream())
		 {
			bf.Serialize (ms, bundle);
			return ms.ToArray ();
		}
	}

	/// <summary>
	/// Null or empty input logs a warning and returns null. Any deserialisation error, including a
	/// type the binder rejects, is logged and also returns null.
	/// </summary>
	public static SaveDataBundle FromByteArray(byte[] array){
		BinaryFormatter bf = new BinaryFormatter ();
		bf.Binder = new SaveDataBinder ();

		if (array == null || array.Length == 0) {
			Debug.LogWarning("SaveDataBundle::FromByteArray: Unable to deserialize array with 0 bytes");
			return null;
		}

		using (MemoryStream ms = new MemoryStream(array))
		{
			try{
				ms.Seek (0, SeekOrigin.Begin);
				return (SaveDataBundle)bf.Deserialize (ms);
			}catch(System.Exception ex){
				Debug.LogError("SaveDataBundle::FromByteArray: Error while reading stream: "+ex.Message);
			}
		}
		return null;
	}

	/// <summary>
	/// Writes one line per non-null entry and appends a note when the array has no elements.
	/// </summary>
	public override string ToString (){
		string bundles = "";
		foreach (LevelDataBundle bundle in this.m_levelBundles) {
			if (bundle == null) {
				continue;
			}
			bundles += "["+bundle.levelID+"]-"+bundle.levelName+"-unlocked-"+bundle.levelUnlocked+"-avl-"+bundle.levelAvailable+"\n";		
		}

		if ((this.m_levelBundles == null) || (this.m_levelBundles != null && this.m_levelBundles.Length == 0)) {
			bundles += "Level bundles are empty!";		
		}
		return bundles;
	}
}
