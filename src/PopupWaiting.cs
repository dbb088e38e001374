/*
 * A waiting overlay: ShowPopupInNode fades it in after an optional delay, Start adds a black layer
 * behind it, and Close fades it out and destroys it. Close is private, so it can only be reached
 * by name, for example through SendMessage.
 */
using UnityEngine;
using System.Collections;

public class PopupWaiting : MonoBehaviour {
    private GameObject backgroundLayerColor;

    /// <summary>
    /// Both fades default to 0.1 seconds.
    /// </summary>
    private float popupOpenFadeDuration = 0.1f;
    private float popupCloseFadeDuration = 0.1f;

	public void ShowPopupInNode() {
		ShowPopupInNode(0.0f, popupOpenFadeDuration);
	}

	public void ShowPopupInNode(float delay, float fadeDuration) {
		StartCoroutine (ShowPopupInNodeIE(delay, fadeDuration));
	}

	/// <summary>
	/// Unlike PopupItem's fade, this coroutine starts the fade without waiting for it to finish.
	/// </summary>
	private IEnumerator ShowPopupInNodeIE(float delay, float fadeDuration) {
        yield return new WaitForSeconds(delay);
		StartCoroutine(FadeTo.GetThis().Run(transform, fadeDuration, 1));
    }

    public void Init(string textString) {
        TextUtilities.SetText(transform.Find("text"), textString);
    }

	private void Start () {
		// Runs once per instance, before the object's first frame update.
		LayerColor.Run(transform, Color.black, -222, 0.0f, -1.0f);
	}

	public void SetOpacity(float opacity) {
		StartCoroutine(FadeTo.GetThis().Run(transform.Find("layer_color"),0.0f,opacity * LayerColor.backgroundLayerColorOpacity));
	}

    private void Close() {
        StartCoroutine(CloseIE());
    }

    /// <summary>
    /// Destruction waits for the full fade-out to finish.
    /// </summary>
    private IEnumerator CloseIE() {
		yield return StartCoroutine(FadeTo.GetThis().Run(transform, popupCloseFadeDuration, 0.0f));
        DidClose();
    }

    private void DidClose() {
        DelayDestroy.Run(gameObject, 0.0f);
    }
}
