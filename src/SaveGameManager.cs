/*
 * PlayerPrefsX stores booleans in PlayerPrefs as the floats 1 or 0, and reads back true only for
 * exactly 1. SaveGameManager is a base whose storage methods do nothing: getters return the given
 * default, HasKey returns false, and the setters, Save, CleanUpStorage and Reconnect are empty, so
 * a subclass must supply real storage.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;

public static class PlayerPrefsX
{
    public static void SetBool(string name, bool booleanValue)
    {
        PlayerPrefs.SetFloat(name, booleanValue ? 1 : 0);
    }

    public static bool GetBool(string name)
    {
        // A missing key reads as float 0, so this overload gives false for it.
        return PlayerPrefs.GetFloat(name) == 1 ? true : false;
    }

    public static bool GetBool(string name, bool defaultValue)
    {
        // Checking the key first lets a missing entry return defaultValue rather than false.
        if (PlayerPrefs.HasKey(name))
        {
            return GetBool(name);
        }
        return defaultValue;
    }
}

public class SaveGameManager : MonoBehaviour {
	
	public bool fullyLoaded = false;
	public bool firstTime = true;

	public virtual void Initialize () {

	}

	public virtual void Create(){}
	
	//Erase all existing data
	public virtual bool HasKey(string key){ return false;}
	public virtual void DeleteKey(string key){}
	public virtual void DeleteAll(){}
	
	//Getters
	public virtual bool GetBool(string key, bool defaultValue = false){ return defaultValue; }
	public virtual int GetInt(string key, int defaultValue = 0){ return defaultValue; }
	public virtual float GetFloat(string key, float defaultValue = 0){ return defaultValue; }
	public virtual string GetString(string key, string defaultValue = ""){ return defaultValue; }
	
	//Setters
	public virtual void SetBool(string key, bool value){}
	public virtual void SetInt(string key, int value){}
	public virtual void SetFloat(string key, float value){}
	public virtual void SetString(string key, string value){}
	
	public virtual void Save(){}
	public virtual void CleanUpStorage(){}
	public virtual void Reconnect(){}
}
