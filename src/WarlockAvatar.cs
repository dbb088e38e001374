/*
 * Fetches a "WarlockAvatar" object from the "warlocks" cache group and returns its WarlockAvatar
 * component, without calling Init on it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
public class WarlockAvatar: Warlock
{

	bool selected = false;
	int burntFrameIndex_ = 0;

	public WarlockAvatar()
	{
	}

	public static WarlockAvatar avatarWithID(int avatarID, global::Warlock.Type power, int level, UnityEngine.Vector3 position)
	{
		GameObject avatarGO = global::CacheManager.GetThis().GetFromCache("WarlockAvatar", "warlocks");
		WarlockAvatar warlock_avatar = avatarGO.GetComponent< WarlockAvatar >();
		return warlock_avatar;
	}

}
