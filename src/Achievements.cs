/*
 * Base MonoBehaviour whose achievement hooks do nothing; subclasses override them, and the two
 * flags record loading state.
 */
using UnityEngine;
using Steamworks;

public class Achievements : MonoBehaviour {
	public bool fullyLoaded = false;
	public bool firstTime = true;
	// Use this for initialization
	public virtual void Initialize () {}

	public virtual void Create(){}
	public virtual void UnlockAchievement(string name){}
	public virtual void TrackHeroStat(string name){}
	public virtual void ResetAchievements(){}
}
