// A stand-in of SteamManager, the behaviour that starts the Steam client: no client runs here, so Initialized stays false unless a test sets it.
using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour
{
	public static bool Initialized;

	void Update()
	{
		if (Initialized)
			SteamAPI.RunCallbacks();
	}
}
