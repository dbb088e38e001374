/*
 * Stores game preferences in Unity PlayerPrefs or, when Steam is initialized, in a static
 * key-to-bytes dictionary that is binary-serialized into a single Steam Cloud file. Create is
 * meant to be polled. Its first call starts an asynchronous read of the cloud file, and later
 * calls mark the data loaded once the timer runs out and no read is pending. The read callback
 * replaces the dictionary, sets fullyLoaded and passes the "playerData01" string to PlayerData.
 * Save uploads only after loading, and getters in Steam mode return defaults until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Steamworks;

//https://partner.steamgames.com/group/5000

public class SteamSaveGameManager : SaveGameManager {
    private static readonly string steamCloudFilename = "Supermagical/SaveGameData.dat";
    /// <summary>
    /// Static, so every instance shares one map. Its serialized form is the whole cloud file.
    /// </summary>
    private static Dictionary<string, byte[]> savedPrefs = new Dictionary<string, byte[]>();
    /// <summary>
    /// Created in Awake, so Create and Save depend on Awake having run first.
    /// </summary>
    private static CallResult<RemoteStorageFileReadAsyncComplete_t> onFileReadAsyncCompleted;
    private static CallResult<RemoteStorageFileWriteAsyncComplete_t> onFileWriteAsyncCompleted;

	/// <summary>
	/// Example: at 60 fps each Create call subtracts about 0.0167, so roughly 600 calls pass before
	/// the fallback can set fullyLoaded.
	/// </summary>
	private float savingTimer = 10.0f;

	void Awake () {
        // Keeps the object across scene loads so pending Steam callbacks still have a receiver.
        DontDestroyOnLoad(gameObject);

            onFileReadAsyncCompleted = CallResult<RemoteStorageFileReadAsyncComplete_t>.Create(OnFileReadAsyncCompleted);
            onFileWriteAsyncCompleted = CallResult<RemoteStorageFileWriteAsyncComplete_t>.Create(OnFileWriteAsyncCompleted);
    }

    // Use this for initialization
    void Start () {	
    }

    public override void Create(){
        if(SteamManager.Initialized){
            if(firstTime){
                firstTime = false;
                if(SteamRemoteStorage.FileExists(SteamSaveGameManager.steamCloudFilename)){
                    int fileSize = SteamRemoteStorage.GetFileSize(SteamSaveGameManager.steamCloudFilename);
					// Requests the whole file, from offset 0 through its reported size.
					SteamAPICall_t handle = SteamRemoteStorage.FileReadAsync(SteamSaveGameManager.steamCloudFilename, 0, (uint) fileSize);
					// Binding the handle routes completion to OnFileReadAsyncCompleted. Until then
					// fullyLoaded stays false.
					onFileReadAsyncCompleted.Set(handle, null);
                }else{
                    // No cloud file means nothing to wait for, so saving starts from the empty
                    // dictionary.
                    fullyLoaded = true;
                }
                
            }else{
				savingTimer -= Time.deltaTime;
				// A cloud read still on its way keeps the save unloaded, so no save writes over it.
				if(savingTimer <= 0 && !onFileReadAsyncCompleted.IsActive()){
					fullyLoaded = true;
				}
			}

        }else{
            // Without Steam every read and write goes to PlayerPrefs, so there is nothing to load.
            firstTime = false;
            fullyLoaded = true;
        }
	}

    public override void DeleteAll(){
        if(SteamManager.Initialized){
            // In Steam mode neither PlayerPrefs nor the dictionary is cleared.
            return;
        }
        
        PlayerPrefs.DeleteAll();
    }
	
	public override void Save () {
		// Flushed in both modes because SetString writes to PlayerPrefs even when Steam is active.
		PlayerPrefs.Save();
        // Waiting for fullyLoaded stops an empty or partial map from replacing the cloud copy
        // before it has been read.
        if(SteamManager.Initialized && fullyLoaded){
            MemoryStream stream = new MemoryStream();
    		BinaryFormatter ser = new BinaryFormatter();
    		ser.Serialize(stream, savedPrefs);
    		byte[] result = stream.ToArray();
    		//Write the file to the Steam Cloud
        	SteamAPICall_t handle = SteamRemoteStorage.FileWriteAsync(SteamSaveGameManager.steamCloudFilename, result, (uint) result.Length);
        	// The write callback has an empty body, so the write's result is not inspected.
        	onFileWriteAsyncCompleted.Set(handle, null);
        }
	}
	
	private void SavePref(string key, byte[] value){
		if(savedPrefs.ContainsKey(key)){
			savedPrefs[key] = value;
		}else{
			savedPrefs.Add(key, value);
		}
	}

	public override bool HasKey(string key){
		bool hasKey = false;
        
		if(SteamManager.Initialized){
			hasKey = savedPrefs.ContainsKey(key);
		}else{
			hasKey = PlayerPrefs.HasKey(key);
		}
		
		return hasKey;
	}
	
	public override void DeleteKey(string key){
		if(SteamManager.Initialized){
			savedPrefs.Remove(key);
		}else{
			PlayerPrefs.DeleteKey(key);
		}
	}
    
    void OnFileReadAsyncCompleted(RemoteStorageFileReadAsyncComplete_t param, bool IOFailure){
        // We have to explicitly ask to load the data, as it's not guaranteed that the data will be ready as soon as we call FileReadAsync() 
        if(IOFailure || param.m_eResult != EResult.k_EResultOK){
            return;
        }
        // The size is queried again here and used to size the receiving buffer.
        int fileSize = SteamRemoteStorage.GetFileSize(SteamSaveGameManager.steamCloudFilename);
        byte[] buffer = new byte[fileSize];
    
        // If the copy fails, savedPrefs stays unchanged and only the timer fallback in Create can
        // set fullyLoaded.
        if(!SteamRemoteStorage.FileReadAsyncComplete(param.m_hFileReadAsync, buffer, (uint) fileSize)){
            return;
        }
    
        MemoryStream stream = new MemoryStream();
        BinaryFormatter ser = new BinaryFormatter();
    
        stream.Write(buffer, 0, buffer.Length);
        // Rewinds so Deserialize starts at the first written byte.
        stream.Position = 0;
    
        // The "as" cast gives null when the root object is not this dictionary type, and the
        // current prefs are then kept.
        Dictionary<string, byte[]> loadedPrefs = ser.Deserialize(stream) as Dictionary<string, byte[]>;
        if(loadedPrefs == null){
            return;
        }
        savedPrefs = loadedPrefs;
        fullyLoaded = true;
        // Runs after fullyLoaded is set so GetString reads the dictionary. A missing key yields an
        // empty string.
        PlayerData.GetThis().LoadSharedPlayerData(GetString("playerData01", string.Empty));
    }
    
    void OnFileWriteAsyncCompleted(RemoteStorageFileWriteAsyncComplete_t param, bool IOFailure){
    }
    
    //GETTERS
    public override bool GetBool(string key, bool defaultValue = false){
        bool ret = defaultValue;
        if(SteamManager.Initialized){
            // Before loading, this returns the default even for keys set during this session.
            if(fullyLoaded && savedPrefs.ContainsKey(key)){
                ret = SerializationUtils.DeserializeBool(savedPrefs[key]);
            }
        }else{
            ret = PlayerPrefsX.GetBool(key, defaultValue);
        }
        
        return ret;
    }
    
    public override int GetInt(string key, int defaultValue = 0){
        int ret = defaultValue;
        if(SteamManager.Initialized){
            if(fullyLoaded && savedPrefs.ContainsKey(key)){
                ret = SerializationUtils.DeserializeInt(savedPrefs[key]);
            }
        }else{
            ret = PlayerPrefs.GetInt(key, defaultValue);
        }
        
        return ret;
    }
    
    public override float GetFloat(string key, float defaultValue = 0){
        float ret = defaultValue;
        if(SteamManager.Initialized){
            if(fullyLoaded && savedPrefs.ContainsKey(key)){
                ret = SerializationUtils.DeserializeFloat(savedPrefs[key]);
            }
        }else{
            ret = PlayerPrefs.GetFloat(key, defaultValue);
        }
        
        return ret;
    }

    public override string GetString(string key, string defaultValue = ""){
        // Baseline value, used directly when Steam is not initialized.
        string ret = PlayerPrefs.GetString(key, defaultValue);
        if(SteamManager.Initialized){
            if(fullyLoaded && savedPrefs.ContainsKey(key)){
                ret = SerializationUtils.DeserializeString(savedPrefs[key]);
            }else{
                // A string missing from the dictionary falls back to the PlayerPrefs copy kept by
                // SetString.
                ret = PlayerPrefs.GetString(key, defaultValue);
            }
        }
        
        return ret;
    }
    
    //SETTERS
    public override void SetInt(string key, int value){
    
        if(SteamManager.Initialized){
            // Values set before loading go into a map that a completed cloud read later replaces.
            SavePref(key, SerializationUtils.Serialize(value));
        }else{
            PlayerPrefs.SetInt(key, value);
        }
    }
    
    public override void SetFloat(string key, float value){
        if(SteamManager.Initialized){
            SavePref(key, SerializationUtils.Serialize(value));
        }else{
            PlayerPrefs.SetFloat(key, value);
        }
    }

    public override void SetString(string key, string value){
        // Written in both modes, which backs GetString's fallback.
        PlayerPrefs.SetString(key, value);
        if(SteamManager.Initialized){
            SavePref(key, SerializationUtils.Serialize(value));
        }
    }

    public override void SetBool(string key, bool value){
        if(SteamManager.Initialized){
            SavePref(key, SerializationUtils.Serialize(value));
        }else{
            PlayerPrefsX.SetBool(key, value);
        }
    }
}
