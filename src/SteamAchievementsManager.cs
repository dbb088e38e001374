/*
 * Steam-backed achievements that persist across scene loads. Once SteamManager is initialized,
 * Start records the app ID and registers three Steamworks callbacks. Create requests the current
 * stats on the first call only, and sets fullyLoaded when the request is sent rather than when the
 * stats arrive. UnlockAchievement sets an achievement and uploads it, while the callbacks only log
 * failures or progress for this game's ID. Every method returns early if Steam is not initialized.
 */
using UnityEngine;
using Steamworks;

//https://partner.steamgames.com/group/5000
public class SteamAchievementsManager : Achievements {
    private CGameID gameId;

    /// <summary>
    /// Kept in fields so the callback registrations stay alive after Start returns.
    /// </summary>
    private Callback<UserStatsReceived_t> onUserStatsReceived;
    private Callback<UserStatsStored_t> onUserStatsStored;
    private Callback<UserAchievementStored_t> onUserAchievementStored;

    private bool didRequestStats = false;


	void Awake () {
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start () {
        // If Steam is not ready, neither gameId nor the callbacks are set, which is why each
        // handler checks Initialized again.
        if(!SteamManager.Initialized)
            return;

        gameId = new CGameID(SteamUtils.GetAppID());

        onUserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        onUserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        onUserAchievementStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
    }
	
    public override void Create(){
        if(!SteamManager.Initialized)
            return;
        
        if(firstTime){
            SteamUserStats.RequestCurrentStats();
            firstTime = false;
            fullyLoaded = true;
        }        
	}

    public override void UnlockAchievement(string name){
        // ACH_SINGLE_SHOT is never sent to Steam. Other names are set locally, and StoreStats then
        // uploads them, with the result arriving in OnUserStatsStored.
        if(!SteamManager.Initialized || name.Equals("ACH_SINGLE_SHOT"))
            return;
        
        SteamUserStats.SetAchievement(name);
        SteamUserStats.StoreStats();
    }

    public override void ResetAchievements(){
        if(!SteamManager.Initialized)
            return;
        
        // Passing true clears the achievements as well as the stats.
        SteamUserStats.ResetAllStats(true);
    }

    void OnUserStatsReceived(UserStatsReceived_t callback){
        if(!SteamManager.Initialized)
            return;
        
        // Callbacks for other app IDs are ignored.
        if (callback.m_nGameID == (ulong)gameId){
            if (callback.m_eResult != EResult.k_EResultOK){
                Debug.Log("Steam request stats failed, " + callback.m_eResult);
            }
        }
    }

    void OnUserStatsStored(UserStatsStored_t callback){
        if(!SteamManager.Initialized)
            return;
        
        if (callback.m_nGameID == (ulong)gameId){
            if (callback.m_eResult != EResult.k_EResultOK){
                if (callback.m_eResult == EResult.k_EResultInvalidParam){
                    Debug.Log("Steam store stats failed to validate.");
                }
                else{
                    Debug.Log("Steam store stats failed, " + callback.m_eResult);
                }
            }
        }
    }
    
    void OnUserAchievementStored(UserAchievementStored_t callback){
        if(!SteamManager.Initialized)
            return;

        if(callback.m_nGameID == (ulong)gameId){
            // A maximum progress of zero marks a full unlock, while any other value reports
            // partial progress such as (3,10).
            if (callback.m_nMaxProgress == 0){
                Debug.Log("Achievement '" + callback.m_rgchAchievementName + "' unlocked!");
            }
            else{
                Debug.Log("Achievement '" + callback.m_rgchAchievementName + "' progress callback, (" + callback.m_nCurProgress + "," + callback.m_nMaxProgress + ")");
            }
        }
    }
}
