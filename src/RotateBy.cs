/*
 * Coroutines that turn a Transform about z over a given time by interpolating Euler angles; a
 * MonoBehaviour must start them with StartCoroutine.
 */
using UnityEngine;
using System.Collections;

public class RotateBy : MonoBehaviour {

	public static IEnumerator Run (Transform obj, float time, float final_angle) {
		float accum_time = 0f;
		Vector3 init_angle = obj.eulerAngles;
		// The angle is an offset: z at 30 with final_angle 90 targets 120.
		final_angle += init_angle.z;
		Vector3 final_rotation = Vector3.forward * final_angle;

		while (accum_time < time) {
			if (obj != null) {
				obj.eulerAngles = Vector3.Lerp(init_angle, final_rotation, accum_time / time);
			}
			yield return null;
			accum_time += Time.deltaTime;
		}
			
		if (obj != null) {
			// Set the exact target, since the loop exits before the fraction reaches 1.
			obj.eulerAngles = final_rotation;
		}
	}

	public static IEnumerator ForEverRun (Transform obj, float time, float final_angle) {
		float originalFinalAngle = final_angle;
		// Never ends; each cycle rebases on the current z, so the object turns a further
		// final_angle every time period.
		while (true) {
			float accum_time = 0f;
			Vector3 init_angle = obj.eulerAngles;
			final_angle = originalFinalAngle + init_angle.z;
			Vector3 final_rotation = Vector3.forward * final_angle;

			while (obj != null && accum_time < time) {
				if (obj != null) {
					obj.eulerAngles = Vector3.Lerp(init_angle, final_rotation, accum_time / time);
				}
				yield return null;
				accum_time += Time.deltaTime;
			}

			if (obj != null) {
				obj.eulerAngles = final_rotation;
			}
		}
	}

}
