/*
 * Extension helpers over MiniJSON that encode and decode JSON and read typed values out of decoded
 * Hashtables and ArrayLists, with a fallback default. Two-key getters look up the first key as a
 * nested Hashtable and read the second key from it, so a missing middle level, or one that is not
 * a Hashtable, yields the default.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SimpleJSON
{
	
	public static class MJsonTools
	{
		public static string toJson(this Hashtable obj) {
			return MiniJSON.jsonEncode (obj);
		}
		public static string toJson(this Dictionary<string,string> obj) {
			return MiniJSON.jsonEncode (obj);
		}
		/// <summary>
		/// Returns null when the decoded root is not an array. hashtableFromJson does the same when
		/// the root is not an object.
		/// </summary>
		public static ArrayList arrayListFromJson(this string json) {
			return MiniJSON.jsonDecode(json) as ArrayList;
		}
		public static Hashtable hashtableFromJson(this string json) {
			return MiniJSON.jsonDecode(json) as Hashtable;
		}

		// hashtable
		public static int GetInt(this Hashtable obj, string key0,string key1,int def = 0) {
			if (obj==null||(!obj.ContainsKey(key0)))
				return def;
			return obj.GetKey<Hashtable> (key0).GetInt(key1, def);
		}
		/// <summary>
		/// A missing key or a null table gives def. A present value that Convert cannot turn into
		/// an int throws.
		/// </summary>
		public static int GetInt(this Hashtable obj, string key, int def = 0) {
			if (obj==null||(!obj.ContainsKey(key)))
				return def;
			return Convert.ToInt32(obj[key]);
		}

		public static float GetFloat(this Hashtable obj, string key0,string key1,float def = 0) {
			if (obj==null||(!obj.ContainsKey(key0)))
				return def;
			return obj.GetKey<Hashtable> (key0).GetFloat(key1, def);
		}
		public static float GetFloat(this Hashtable obj, string key, float def = 0) {
			if (obj==null||(!obj.ContainsKey(key)))
				return def;
			return Convert.ToSingle(obj[key]);
		}

		public static bool GetBool(this Hashtable obj, string key0, string key1, bool def = false) {
			if (obj==null||(!obj.ContainsKey(key0)))
				return def;
			return obj.GetKey<Hashtable> (key0).GetBool(key1, def);
		}
		public static bool GetBool(this Hashtable obj, string key, bool def = false) {
			if (obj==null||(!obj.ContainsKey(key)))
				return def;
			return Convert.ToBoolean(obj[key]);
		}

		public static T GetKey<T>(this Hashtable obj, string key0, string key1) where T:class {
			if (obj==null||(!obj.ContainsKey(key0)))
				return null;
			return obj.GetKey<Hashtable> (key0).GetKey<T>(key1);
		}
		public static T GetKey<T>(this Hashtable obj, string key) where T:class {
			if (obj==null||(!obj.ContainsKey(key)))
				return null;
			return obj[key] as T;
		}
		/// <summary>
		/// key0 must hold an ArrayList; otherwise null is returned.
		/// </summary>
		public static T GetKey<T>(this Hashtable obj, string key0, int key1) where T:class {
			if (obj==null||(!obj.ContainsKey(key0)))
				return null;
			return GetKey<T>(obj.GetKey<ArrayList> (key0), key1);
		}

		// arraylist
		public static int GetInt(ArrayList obj, int key, int def = -1) {
			if (obj==null||obj.Count<=key)
				return def;
			return Convert.ToInt32(obj[key]);
		}
		public static float GetFloat(ArrayList obj, int key, float def = -1) {
			if (obj==null||obj.Count<=key)
				return def;
			return Convert.ToSingle(obj[key]);
		}
		public static bool GetBool(ArrayList obj, int key, bool def = false) {
			if (obj==null||obj.Count<=key)
				return def;
			return Convert.ToBoolean(obj[key]);
		}
		/// <summary>
		/// Also returns null when the item exists but is not a T.
		/// </summary>
		public static T GetKey<T>(this ArrayList obj, int key) where T:class {
			if (obj==null||obj.Count<=key)
				return null;
			return obj[key] as T;
		}
	}
}
