// A plain stand-in of the Steamworks.NET client API that src/ calls: remote storage and achievements kept in memory, handlers called from SteamAPI.RunCallbacks().
using System;
using System.Collections.Generic;

namespace Steamworks
{
	/// <summary>
	/// Keeps Steam remote storage and achievements in memory. Every file write, file read and stats
	/// result is queued, and it only arrives when SteamAPI.RunCallbacks is called. That call hands
	/// the result to each matching Callback, or to the CallResult whose handle waits for it.
	/// </summary>
	public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultInvalidParam = 8, k_EResultFileNotFound = 9 }

	public struct AppId_t
	{
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
	}

	public struct CGameID
	{
		public ulong m_GameID;
		public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId; }
		public static explicit operator ulong(CGameID id) { return id.m_GameID; }
	}

	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;
		public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
	}

	public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; }
	public struct UserStatsStored_t { public ulong m_nGameID; public EResult m_eResult; }
	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}
	public struct RemoteStorageFileReadAsyncComplete_t
	{
		public SteamAPICall_t m_hFileReadAsync;
		public EResult m_eResult;
		public uint m_cubRead;
	}
	public struct RemoteStorageFileWriteAsyncComplete_t { public EResult m_eResult; }

	public static class SteamAPI
	{
		static Queue<Action> queued = new Queue<Action>();
		internal static List<object> callbacks = new List<object>();
		internal static List<object> callResults = new List<object>();
		static ulong nextCall = 1;

		// Calls the handlers of everything queued so far; what they queue runs on the next call.
		public static void RunCallbacks()
		{
			for (int n = queued.Count; n > 0; n--)
				queued.Dequeue()();
		}

		// Back to a fresh client: no files, achievements, handlers or queued results, and not initialized.
		public static void Reset()
		{
			queued.Clear();
			callbacks.Clear();
			callResults.Clear();
			SteamRemoteStorage.files.Clear();
			SteamRemoteStorage.reads.Clear();
			SteamUserStats.Reset();
			SteamUtils.appId = 0;
			SteamUtils.language = "english";
			SteamManager.Initialized = false;
		}

		internal static void Queue(Action action)
		{
			queued.Enqueue(action);
		}

		internal static void Post<T>(T data)
		{
			Queue(() => {
				foreach (object c in callbacks.ToArray())
					if (c is Callback<T>)
						((Callback<T>)c).func(data);
			});
		}

		internal static SteamAPICall_t PostResult<T>(Func<T> complete)
		{
			SteamAPICall_t call = new SteamAPICall_t(nextCall++);
			Queue(() => {
				T data = complete();
				foreach (object c in callResults.ToArray()) {
					CallResult<T> r = c as CallResult<T>;
					if (r != null && r.handle == call.m_SteamAPICall) {
						callResults.Remove(r);
						r.handle = 0;
						// The IO failure flag is always false here, while Steam sets it when a
						// call result is lost.
						r.func(data, false);
					}
				}
			});
			return call;
		}
	}

	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);
		internal DispatchDelegate func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> c = new Callback<T>();
			c.func = func;
			SteamAPI.callbacks.Add(c);
			return c;
		}
	}

	public class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);
		internal APIDispatchDelegate func;
		internal ulong handle;

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			CallResult<T> c = new CallResult<T>();
			c.func = func;
			return c;
		}

		// True while a call it waits for has not come back.
		public bool IsActive() { return handle != 0; }

		// Waits for hAPICall; a call it waited for before is dropped.
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null)
				this.func = func;
			handle = hAPICall.m_SteamAPICall;
			if (!SteamAPI.callResults.Contains(this))
				SteamAPI.callResults.Add(this);
		}
	}

	public static class SteamUtils
	{
		/// <summary>
		/// The app id is 0 and the language "english" unless a test sets them; on Steam both come
		/// from the running client.
		/// </summary>
		public static uint appId;
		public static string language = "english";

		public static AppId_t GetAppID() { return new AppId_t(appId); }
		public static string GetSteamUILanguage() { return language; }
	}

	public static class SteamRemoteStorage
	{
		internal static Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		internal static Dictionary<ulong, byte[]> reads = new Dictionary<ulong, byte[]>();

		public static bool FileExists(string pchFile) { return files.ContainsKey(pchFile); }

		public static int GetFileSize(string pchFile)
		{
			return files.ContainsKey(pchFile) ? files[pchFile].Length : 0;
		}

		public static SteamAPICall_t FileWriteAsync(string pchFile, byte[] pvData, uint cubData)
		{
			byte[] data = new byte[cubData];
			Array.Copy(pvData, data, cubData);
			return SteamAPI.PostResult(() => {
				files[pchFile] = data;
				RemoteStorageFileWriteAsyncComplete_t r = new RemoteStorageFileWriteAsyncComplete_t();
				r.m_eResult = EResult.k_EResultOK;
				return r;
			});
		}

		public static SteamAPICall_t FileReadAsync(string pchFile, uint nOffset, uint cubToRead)
		{
			SteamAPICall_t call = default(SteamAPICall_t);
			call = SteamAPI.PostResult(() => {
				RemoteStorageFileReadAsyncComplete_t r = new RemoteStorageFileReadAsyncComplete_t();
				r.m_hFileReadAsync = call;
				r.m_eResult = EResult.k_EResultFileNotFound;
				byte[] file;
				if (files.TryGetValue(pchFile, out file) && nOffset + cubToRead <= file.Length) {
					byte[] data = new byte[cubToRead];
					Array.Copy(file, nOffset, data, 0, cubToRead);
					reads[call.m_SteamAPICall] = data;
					r.m_eResult = EResult.k_EResultOK;
					r.m_cubRead = cubToRead;
				} else if (file != null) {
					r.m_eResult = EResult.k_EResultInvalidParam;
				}
				return r;
			});
			return call;
		}

		// Copies the data of a finished FileReadAsync into pvBuffer, once.
		public static bool FileReadAsyncComplete(SteamAPICall_t hReadCall, byte[] pvBuffer, uint cubToRead)
		{
			byte[] data;
			if (!reads.TryGetValue(hReadCall.m_SteamAPICall, out data) || cubToRead != data.Length)
				return false;
			reads.Remove(hReadCall.m_SteamAPICall);
			Array.Copy(data, pvBuffer, data.Length);
			return true;
		}
	}

	public static class SteamUserStats
	{
		static bool received;
		static HashSet<string> achieved = new HashSet<string>();
		static List<string> unstored = new List<string>();

		internal static void Reset()
		{
			received = false;
			achieved.Clear();
			unstored.Clear();
		}

		static ulong GameID() { return (ulong)new CGameID(SteamUtils.GetAppID()); }

		public static bool RequestCurrentStats()
		{
			UserStatsReceived_t r = new UserStatsReceived_t();
			r.m_nGameID = GameID();
			r.m_eResult = EResult.k_EResultOK;
			SteamAPI.Queue(() => received = true);
			SteamAPI.Post(r);
			return true;
		}

		// Needs the stats received first (by RunCallbacks after RequestCurrentStats), as on Steam; StoreStats reports the new ones.
		public static bool SetAchievement(string pchName)
		{
			if (!received)
				return false;
			if (achieved.Add(pchName))
				unstored.Add(pchName);
			return true;
		}

		public static bool StoreStats()
		{
			if (!received)
				return false;
			UserStatsStored_t r = new UserStatsStored_t();
			r.m_nGameID = GameID();
			r.m_eResult = EResult.k_EResultOK;
			SteamAPI.Post(r);
			foreach (string name in unstored) {
				UserAchievementStored_t a = new UserAchievementStored_t();
				a.m_nGameID = r.m_nGameID;
				a.m_rgchAchievementName = name;
				SteamAPI.Post(a);
			}
			unstored.Clear();
			return true;
		}

		/// <summary>
		/// Without bAchievementsToo nothing changes, because no stats other than achievements are
		/// kept here, whereas Steam resets the user's stats.
		/// </summary>
		public static bool ResetAllStats(bool bAchievementsToo)
		{
			if (!received)
				return false;
			if (bAchievementsToo) {
				achieved.Clear();
				unstored.Clear();
			}
			return true;
		}
	}
}
