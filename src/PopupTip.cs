/*
 * Shows a tip bubble that follows the camera while keeping track of the node that opened it.
 * ShowPopupInNode starts a coroutine that sets the text and input listeners, shrinks the bubble to
 * zero, then tints, lifts and grows it, and adds a black layer behind it under the camera. A
 * listener callback with a false flag starts CloseIE. CloseIE plays a click, tells a MapLayer
 * parent, fades the bubble out and destroys both the layer and the bubble.
 */
using UnityEngine;
using System.Collections;

// The tips popup that appear when getting stuck with the map
public class PopupTip : MonoBehaviour {
    /// <summary>
    /// The logical owner, kept apart from the transform parent, which becomes the camera; CloseIE
    /// looks up a MapLayer on it.
    /// </summary>
    private Transform parent;
    /// <summary>
    /// Layer created behind the bubble and destroyed along with it.
    /// </summary>
    private GameObject layerColor;
	public AudioClip SFX_blacktext_click;

    /// <summary>
    /// Default duration when none is given; the opening animations run for twice and four times
    /// this value, 0.1 and 0.2 seconds.
    /// </summary>
    private float popupOpenFadeDuration = 0.05f;
    private float popupCloseFadeDuration = 0.05f;

	public void ShowPopupInNode(Transform parent, string textString, Vector3 position) {
		ShowPopupInNode(parent, textString, 0.0f, popupOpenFadeDuration, position);
	}

	public void ShowPopupInNode(Transform parent, string textString, float delay, float fadeDuration, Vector3 position) {
		StartCoroutine (ShowPopupInNodeIE(parent, textString, delay, fadeDuration, position));
	}

	private IEnumerator ShowPopupInNodeIE(Transform parentIn, string textString, float delay, float fadeDuration, Vector3 position) {
        gameObject.tag = "Popup";
        InputManager.actualTag = "Popup";
        Init(textString);
        parent = parentIn;
        transform.parent = Camera.main.transform;
        transform.position = position;
        PositionUtilities.SetZ(transform, -950, false);

		// Scale is set to 0 at once, so the bubble stays invisible during the delay.
		StartCoroutine(ScaleTo.GetThis().Run(transform, 0.0f, 0.0f));
        yield return new WaitForSeconds(delay);

		StartCoroutine(TintTo.GetThis().Run(transform, fadeDuration * 2.0f, Color.white, true));
        StartCoroutine (MoveBy.Run(transform, fadeDuration * 2.0f, new Vector3(0.0f, 80.0f, 0.0f)));
		StartCoroutine(ScaleTo.GetThis().Run(transform, fadeDuration * 4.0f, 1.0f));

    	// This works out to the popup's z plus 1 minus the camera's z. Because the layer is a
    	// child of the camera, this local depth puts it one unit further along z than the bubble.
    	// For example, a popup at z -950 with the camera at z -1000 gives 51.
    	float layerColorZ = -(-(transform.position.z + 1) + Camera.main.transform.position.z);
        layerColor = LayerColor.Run(Camera.main.transform, Color.black, layerColorZ, 0.0f, -1.0f);
    }

    public void Init(string textString) {
        TextUtilities.SetText(transform.Find("title_label"), StringResources.GetThis().GetString("Tip_Title", string.Empty));
        TextUtilities.SetText(transform.Find("text"), textString, false, 380.0f);

        // Both listeners route into Close, which acts only on a false flag.
        InputManager.GetThis().AddTouchListener(gameObject, (bool touch,Vector2 position) => Close(touch));
		InputManager.GetThis().AddButtonListener(gameObject, (bool press) => Close(press), InputButtonListener.ButtonType.MapAction);
	}

    private void Close(bool touch) {
        if(!touch) {
            StartCoroutine(CloseIE());
        }
    }

    /// <summary>
    /// The MapLayer on the parent is optional; without it the popup still fades out and is
    /// destroyed.
    /// </summary>
    private IEnumerator CloseIE() {
		AudioManager.PlaySound(SFX_blacktext_click, false, "SFX");
		if(parent.GetComponent<MapLayer>() != null) {
			parent.GetComponent<MapLayer>().PopupTipClosing();
		}

		yield return StartCoroutine(FadeTo.GetThis().Run(transform, popupCloseFadeDuration, 0.0f));
        StartCoroutine(FadeTo.GetThis().Run(transform, 0.0f, 1.0f));
        DelayDestroy.Run(layerColor, 0.0f);
		DelayDestroy.Run(gameObject, 0.0f);
    }
}
