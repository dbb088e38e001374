/*
 * Covers a parent with a 1020 × 600 tinted sprite and fades it from transparent to a target
 * opacity, reusing the parent's existing layer_color child unless newLayer asks for another.
 */
using UnityEngine;

public class LayerColor : MonoBehaviour {
    public static float backgroundLayerColorOpacity = 0.753f;

    public static GameObject Run(Transform parent, Color color, float z = 1.0f, float fade = 0.0f, float opacity = -1, bool newLayer = false) {
        GameObject layerColor;

        if (!newLayer && parent.Find("layer_color") != null) {
            layerColor = parent.Find("layer_color").gameObject;
        } else {
			layerColor = CacheManager.GetThis().GetFromCache("colored", "images");
            layerColor.name = "layer_color";
            layerColor.transform.parent = parent;
        }

        layerColor.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 0);
        layerColor.transform.localPosition = new Vector3(0, 0, 1);
        layerColor.transform.localScale = new Vector3(1020, 600, 1);
        PositionUtilities.SetZ(layerColor.transform, z);

        // An opacity of -1 selects the shared default 0.753; a fade of 0 sets the alpha at once,
        // since FadeTo skips its loop when the time is zero.
        if (opacity == -1) {
            FadeTo.GetThis().StartCoroutine(FadeTo.GetThis().Run(layerColor.transform, fade, LayerColor.backgroundLayerColorOpacity));
        } else {
            FadeTo.GetThis().StartCoroutine(FadeTo.GetThis().Run(layerColor.transform, fade, opacity));
        }

        return layerColor;
    }
}
