/*
 * Shows a full-screen cover parented to the main camera, taken from the object cache, and fades it
 * in or out while turning InputManager input off or on. Fading in to alpha 1 disables input and
 * leaves the cover up; fading out to 0 re-enables input, then returns the object to the cache and
 * clears the static so the next GetThis fetches a new one. An optional SendMessage call reports
 * completion.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour {
    static LoadingScreen loading_screen;

    public static LoadingScreen GetThis() {
        if (loading_screen == null) {
            GameObject cacheLoadingScreen = CacheManager.GetThis().GetFromCache("LoadingScreen", "objects");
            cacheLoadingScreen.transform.parent = Camera.main.transform;
            cacheLoadingScreen.transform.localPosition = Vector3.zero;
			PositionUtilities.SetZ(cacheLoadingScreen.transform, -995f, false);
            loading_screen = cacheLoadingScreen.GetComponent<LoadingScreen>();
            
        }
        return loading_screen;
    }

    /// <summary>
    /// White covers hide the logo, black ones show it; initialFade true fades the cover out, false
    /// fades it in.
    /// </summary>
    public static void ShowWhiteScreenInNode(bool initialFade = true, GameObject endTarget = null, string endSelector = "", float fadeDuration = 0.45f) {
        LoadingScreen.GetThis().Init(Color.white, false, fadeDuration, initialFade, endTarget, endSelector);
    }
    
    public static void ShowBlackScreenInNode(bool initialFade = true, GameObject endTarget = null, string endSelector = null, float fadeDuration = 0.15f) {
        LoadingScreen.GetThis().Init(Color.black, true, fadeDuration, initialFade, endTarget, endSelector);
	}
	
	public static void ShowBlackScreenInNode(GameObject endTarget, string endSelector) {
        LoadingScreen.GetThis().Init(Color.black, true, 0.15f, false, endTarget, endSelector);
	}
	
	public static void ShowBlackScreenInNode(Color color, float fadeDuration, GameObject endTarget, string endSelector) {
        LoadingScreen.GetThis().Init(color, true, fadeDuration, false, endTarget, endSelector);
	}

    /// <summary>
    /// For callers that yield: fades to full opacity over 1 s, and because FadeTo's Run waits the
    /// fade time, the yield ends about when the cover is opaque.
    /// </summary>
    public static IEnumerator ShowBlackScreen() {
        LoadingScreen loadingScreen = GetThis();

        InputManager.enabled = false;
        
        yield return loadingScreen.StartCoroutine(FadeTo.GetThis().Run(loadingScreen.transform, 1.0f, 1.0f));
    }

    public static IEnumerator ShowWhiteScreen() {
        LoadingScreen loadingScreen = GetThis();

        InputManager.enabled = false;
        
        // The hidden logo is inactive, so FadeTo, which only recurses into active children, leaves
        // it out of the fade.
        loadingScreen.transform.Find("loading_logo").gameObject.SetActive(false);
        loadingScreen.transform.Find("background").GetComponent<SpriteRenderer>().color = Color.white;

        yield return loadingScreen.StartCoroutine(FadeTo.GetThis().Run(loadingScreen.transform, 1.0f, 1.0f));
    }

    private void Init(Color color, bool showLogo, float fadeDuration, bool initialFade, GameObject endTarget, string endSelector) {
        this.StartCoroutine(this.InitComponent(color, showLogo, fadeDuration, initialFade, endTarget, endSelector));
    }

    private IEnumerator InitComponent(Color color, bool showLogo, float fadeDuration, bool initialFade, GameObject endTarget, string endSelector) {
		transform.Find("loading_logo").gameObject.SetActive(showLogo);
        transform.Find("background").GetComponent<SpriteRenderer>().color = color;
        
        if (initialFade) {
            yield return StartCoroutine(FadeTo.GetThis().Run(transform, fadeDuration, 0.0f));
			InputManager.enabled = true;
        } else {
			InputManager.enabled = false;
			yield return StartCoroutine(FadeTo.GetThis().Run(transform, fadeDuration, 1.0f));
        }
        
        // endSelector names a method on endTarget, called after the fade; a null or empty name
        // skips the call.
        if (endTarget != null && !string.IsNullOrEmpty(endSelector)) {
            endTarget.SendMessage(endSelector);
        }
        
        // Clearing the static before returning the object stops GetThis from handing out an
        // instance that is back in the cache.
        if (initialFade) {
            loading_screen = null;
            CacheManager.GetThis().ReturnToCache(gameObject);
        }
    }
}
