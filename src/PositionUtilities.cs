using UnityEngine;

public static class PositionUtilities {

	/* Set a new z position to the element*/
	public static void SetZ (this Transform element, float z, bool local = true) {
		Vector3 _temp = Vector3.zero;
		if (local) { 
			_temp = element.localPosition;
			element.localPosition = new Vector3 (_temp.x, _temp.y, z);
		} else {
			_temp = element.position;
			element.position = new Vector3 (_temp.x, _temp.y, z);
		}
	}

	/* Set a new x position to the element*/
	public static void SetX (this Transform element, float x, bool local = true) {
		Vector3 _temp = Vector3.zero;
		if (local) { 
			_temp = element.localPosition;
			element.localPosition = new Vector3 (x, _temp.y, _temp.z);
		} else {
			_temp = element.position;
			element.position = new Vector3 (x, _temp.y, _temp.z);
		}
	}

	/* Set a new y position to the element*/
	public static void SetY (Transform element, float y, bool local = true) {
		Vector3 _temp = Vector3.zero;
		if (local) { 
			_temp = element.localPosition;
			element.localPosition = new Vector3 (_temp.x, y, _temp.z);
		} else {
			_temp = element.position;
			element.position = new Vector3 (_temp.x, y, _temp.z);
		}
	}
		
	/* Return the z-order (distance between the camera) of the highest children*/
	public static float ZOrderOfHighestChildren(Transform element)
	{
		// Starts at 0, so the result is never above 0; with no children, or only children at z >=
		// 0, it returns 0.
		float _zDistance = 0;

		foreach (Transform e in element) {
			// Recursing first lets a deeper descendant with a lower z win over its parent.
			float _temp = ZOrderOfHighestChildren (e);
			// Compares world z, so parent offsets are included.
			if (e.position.z < _zDistance) {
				_zDistance = e.position.z;
			}
			if (_temp < _zDistance) {
				_zDistance = _temp;
			}
		}

		return _zDistance;
	}

	public static bool CheckCollision (Transform element, Vector3 start, Vector3 end) {
		// Every collider on the segment is checked, not only the first, so an object behind
		// another still counts.
		RaycastHit2D[] hits = Physics2D.LinecastAll (start, end);

		foreach (RaycastHit2D h in hits) {
			// Matches only the transform holding the collider; a child collider of element does
			// not count.
			if (h.transform == element) {
				return true;
			}
		}

		return false;
	}
}
