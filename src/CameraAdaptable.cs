using UnityEngine;

/// <summary>
/// Exposes the transform of the last instance to start, for static access.
/// </summary>
public class CameraAdaptable : MonoBehaviour {
	public static Transform cam_t;
	// Use this for initialization
	void Start () {
		cam_t = this.transform;
	}
}
