/*
 * Scales Transforms to a target over a given time, alone or with their active children, using
 * coroutines hosted on a helper GameObject that GetThis creates on demand; OnDestroy clears the
 * static reference so a later call builds a new one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScaleTo : MonoBehaviour {

	private static ScaleTo this_scaleto;

	public static List<Transform> elements = new List<Transform>();

	public static ScaleTo GetThis(){
		if (this_scaleto == null) {
			GameObject go_helper = new GameObject ("ScaleToHelper");
			this_scaleto = go_helper.AddComponent<ScaleTo> ();
		}
		return this_scaleto;
	}

	void OnDestroy(){
		this_scaleto = null;
	}

	public IEnumerator RunRecursive (Transform obj, float time, float final_scale) {
		// A Transform already listed is removed and re-added a frame later.
		if (elements.Contains(obj)) {
			elements.Remove (obj);
			yield return null;
		}
		elements.Add (obj);
		StartCoroutine (Run (obj, time, final_scale));
		foreach (Transform child in obj) {
			if (child.gameObject.activeSelf) {
				StartCoroutine(RunRecursive (child, time, final_scale));
			}
		}
		// Waits out the scaling time so a caller yielding on this resumes when the scaling is due
		// to end.
		yield return new WaitForSeconds (time);
	}

	public IEnumerator RunRecursive (Transform obj, float time, Vector3 final_scale) {
		if (elements.Contains(obj)) {
			elements.Remove (obj);
			yield return null;
		}
		elements.Add (obj);
		StartCoroutine (Run (obj, time, final_scale));
		foreach (Transform child in obj) {
			if (child.gameObject.activeSelf) {
				StartCoroutine(RunRecursive (child, time, final_scale));
			}
		}
		yield return new WaitForSeconds (time);
	}

	public IEnumerator Run (Transform obj, float time, Vector3 final_scale) {
		float accum_time = 0f;
		Vector3 init_scale = obj.localScale;
		// With time 0.5 and 0.25 elapsed the scale is halfway; a time of zero or less skips
		// straight to the final scale.
		while (accum_time < time) {					
			if (obj != null) {
				obj.localScale = Vector3.Lerp (init_scale, final_scale, accum_time / time);
			}
			yield return null;
			accum_time += Time.deltaTime;
		}
		if (obj != null) {
			obj.localScale = final_scale;
		}
	}

	public IEnumerator Run (Transform obj, float time, float final_scale) {
		float accum_time = 0f;
		if (obj != null) {
			Vector3 init_scale = obj.localScale;
			while (accum_time < time) {
			
				if (obj != null) {
					// Only x and y move to final_scale; z keeps its current value.
					obj.localScale = Vector3.Lerp (init_scale, new Vector3 (final_scale, final_scale, obj.localScale.z), accum_time / time);
				}
				yield return null;
				accum_time += Time.deltaTime;
			}
			if (obj != null) {
				obj.localScale = new Vector3 (final_scale, final_scale, obj.localScale.z);
			}
		}
	}

}
