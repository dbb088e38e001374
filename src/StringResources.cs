/*
 * Loads localized strings once into a key-value table and looks them up with fallbacks. GetThis
 * builds the single instance on first use, which parses the Localizable and then the Credits text
 * files from the language folder chosen by GetFolder. A key in Credits replaces the same key from
 * Localizable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Steamworks;

public class StringResources
{
	static StringResources this_stringResources;
	private Hashtable hash;

    public static StringResources GetThis()
    {
        if(this_stringResources == null)
        {
            this_stringResources = new StringResources();
            this_stringResources.InitValues();
        }
        return this_stringResources;
    }

    void OnDestroy()
    {
        this_stringResources = null;
    }

    /// <summary>
    /// Returns the stored value, or back when the key is missing or empty, or the key itself when
    /// back is empty too.
    /// </summary>
    public string GetString(string key, string back="")
    {
        string s = (string)hash[key];

        if (String.IsNullOrEmpty(s))
            s = back;

        if (String.IsNullOrEmpty(s))
            s = key;

        return s;
    }

    string GetFolder()
    {
        string l = Application.systemLanguage.ToString();

        // When Steam is running, its UI language replaces the system one and is capitalised to
        // match the cases below: "german" becomes "German" and maps to de, and any unlisted
        // language uses en.
        if (SteamManager.Initialized)
        {
            l = SteamUtils.GetSteamUILanguage();
            l = char.ToUpper(l[0]) + l.Substring(1);
        }

        switch (l)
        {
            case "Japanese":
                return "ja";
            case "Koreana":
                return "ko";
            case "German":
                return "de";
            case "Russian":
                return "ru";
            case "Spanish":
                return "es";
            case "French":
                return "fr";
            case "Schinese":
                return "zh-Hans";
            default:
                return "en";
        }
    }

    void Parse(string file)
    {
		string folder = GetFolder();
		
		if (hash == null)
			hash = new Hashtable();
		
		string txt = (Resources.Load("data/Strings/"+folder +"/"+file, typeof(TextAsset)) as TextAsset).text;

		string[] keys = txt.Split('\n');
        
        foreach(string key in keys)
        {
            // Only the first '=' splits the line, so a value may itself hold '='.
            string[] pair = key.Split(new char[] { '=' }, 2);
            
			// Only lines whose key part holds a quote are kept. For "title" = "Say \"hi\""; the
			// key is title and the value is Say "hi", because the value runs from its first to its
			// last quote and escaped quotes are unescaped.
			if (pair[0].IndexOf("\"") >= 0)
			{
            	pair[0] = pair[0].Substring(pair[0].IndexOf("\"") + 1);
            	pair[0] = pair[0].Substring(0, pair[0].IndexOf("\""));

            	pair[1] = pair[1].Substring(pair[1].IndexOf("\"") + 1);
            	pair[1] = pair[1].Substring(0, pair[1].LastIndexOf("\""));
            	pair[1] = pair[1].Replace("\\\"", "\"");
				
				if(hash.Contains(pair[0]))
				{
					hash.Remove(pair[0]);
				}
	            hash[pair[0]]=pair[1];
	        }
        }
	}

	private void InitValues()
	{
		Parse("Localizable");
		Parse("Credits");
	}
}
