/*
 * Fades the alpha of a Transform's SpriteRenderer and TextMesh, and of its active children
 * recursively, to a target value over a set time. A shared static list marks live fades: each
 * per-renderer loop runs only while its Transform is listed, so starting a new fade on the same
 * Transform ends the old one. The coroutines run on one lazily created helper object.
 */
using UnityEngine;
using System.Collections.Generic;

public class FadeTo : MonoBehaviour {
	static List<Transform> elements = new List<Transform>();
	
	static FadeTo this_fadeto;
	/// <summary>
	/// DontDestroyOnLoad keeps fades running across scene loads; OnDestroy clears the static so the
	/// next call builds a new helper.
	/// </summary>
	public static FadeTo GetThis() {
		if (this_fadeto == null) {
			GameObject fadetoGameobject = new GameObject("FadeToHelper");
			this_fadeto = fadetoGameobject.AddComponent<FadeTo>();
            DontDestroyOnLoad(fadetoGameobject);
			
		}
		return this_fadeto;
	}

    void OnDestroy() {
        this_fadeto = null;
    }

	public System.Collections.IEnumerator Run(Transform obj, float time, float final_alfa) {
		// Unlisting makes a running loop for obj stop at its next check, and the one-frame wait
		// lets it exit before obj is listed again.
		if (elements.Contains(obj)) {
			elements.Remove(obj);
			yield return null;
		}
		
		elements.Add(obj);
	
		if (obj != null) {
			if (obj != null && obj.GetComponent<SpriteRenderer>() != null){
				StartCoroutine(Run(obj, obj.GetComponent<SpriteRenderer>(), time, final_alfa));
			}if (obj != null && obj.GetComponent<TextMesh>() != null){
				StartCoroutine(Run(obj, obj.GetComponent<TextMesh>(), time, final_alfa));
			}
			foreach (Transform child in obj) {
				if (child.gameObject.activeSelf && child != null) {
					StartCoroutine(Run(child, time, final_alfa));
				}
			}
		}

        // Callers that yield on this Run wait about as long as the fade itself.
        yield return new WaitForSeconds(time);
	}
	
	System.Collections.IEnumerator Run(Transform element, SpriteRenderer obj, float time, float final_alfa) {
		Color base_color = obj.color;
		float accum_time = 0;
		float init_alfa = obj.color.a;

		// With time 0 the loop is skipped and the step after it sets the final alpha at once.
		// Example: alpha 1 to 0 over 0.5 s gives 0.5 at 0.25 s.
		while (accum_time < time && obj != null && elements.Contains(element))
        {
			if (obj != null) {
                base_color = obj.color;
            }
			float actual_alfa = Mathf.Lerp(init_alfa, final_alfa, accum_time/time);
			if (obj != null) {
                obj.color =new Color(base_color.r, base_color.g, base_color.b, actual_alfa);
            }
            yield return null;
			accum_time += Time.deltaTime;
		}
        if (obj != null && (accum_time >= time || elements.Contains(element))) {
			obj.color = new Color(base_color.r, base_color.g, base_color.b, final_alfa);
        }

        elements.Remove(element);
	}

	System.Collections.IEnumerator Run(Transform element, TextMesh obj, float time, float final_alfa) {
		Color base_color = obj.color;
		float accum_time = 0;
		float init_alfa = obj.color.a;
		
		while (accum_time < time && elements.Contains(element)) {
			if (obj != null) {
				base_color = obj.color;
			}
			float actual_alfa = Mathf.Lerp(init_alfa, final_alfa, accum_time/time);
			if (obj != null) {
				obj.color =new Color(base_color.r, base_color.g, base_color.b, actual_alfa);
			}
			yield return null;
			accum_time += Time.deltaTime;
		}
		if (obj != null && (accum_time >= time || elements.Contains(element))) {
			obj.color = new Color(base_color.r, base_color.g, base_color.b, final_alfa);
		}

        elements.Remove(element);
	}
}
