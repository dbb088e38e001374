/*
 * Caches map objects, makes sure a SaveGameManager object exists, plays a logo video on the main
 * camera until it finishes, then loads shared player data, caches more objects and changes to the
 * RunMapScene layer.
 */
using System.Collections;
using UnityEngine;

public class LogoLayer : MonoBehaviour {
    public LogoLayer() {}

    /// <summary>
    /// Inits the component
    /// </summary>
    public void InitComponent() {
        StartCoroutine(Init());
    }

    /// <summary>
    /// Inits this layout
    /// </summary>
    /// <returns>The init.</returns>
    private IEnumerator Init(){
        Cache.CacheMapObjects();
        yield return new WaitForSeconds(0.1f);
        var save = GameObject.Find("SaveGameManager");
        // Outside play mode no manager is created.
        if(save == null && Application.isPlaying) {
            save = new GameObject("SaveGameManager");
            save.AddComponent<SteamSaveGameManager>();
        }
        var fullScreenPlayback = Camera.main.GetComponent<FullScreenPlayback>();
        fullScreenPlayback.Play("awesome_logo");
        // Starts true so the loop cannot exit before isPlaying has been seen true at least once.
        var loading_video = true;
        while(loading_video || fullScreenPlayback.isPlaying) {
            if(fullScreenPlayback.isPlaying && loading_video) {
                loading_video = false;
            }
            yield return null;
        }
        PlayerData.GetThis().LoadSharedPlayerData();
        Cache.CachePairsObjects();
        Cache.CacheGameObjects();
        SceneManager.GetThis().ChangeLayer("RunMapScene", false);
    }
}
