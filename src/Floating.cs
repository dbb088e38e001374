/*
 * Makes a Transform drift to random nearby points around its start position, one MoveTo step after
 * another, until it is destroyed or taken off this helper's list. A second variant also moves a
 * shadow, on x only, and starts its moves on the lazily created helper. StopEffect unlists a
 * Transform so its loop ends once the current step finishes, and Update drops destroyed entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class Floating : MonoBehaviour {
	static Floating this_float;
	public List<Transform> elements = new List<Transform>();
	
	public static Floating GetThis() {
		if (this_float == null) {
			GameObject floatingGameobject = new GameObject("FloatingHelper");
			this_float = floatingGameobject.AddComponent<Floating>();
		}
		return this_float;
	}
	
	void OnDestroy() {
        this_float = null;
    }

	void Update() {
        for (int i = elements.Count - 1; i >= 0; --i) {
            if (elements[i] == null) {
                elements.RemoveAt(i);
            }
        }
    }
	
	public System.Collections.IEnumerator Run(Transform obj, float time = 0.2f, float movementX = 10.0f, float movementY = 5.0f) {
        // A Transform already floating is unlisted here and from MoveTo's list, and the frame wait
        // comes before it is listed again.
        if (elements.Contains(obj)) {
			MoveTo.elements.Remove(obj);
			elements.Remove(obj);
			yield return null;
		}
		
		elements.Add(obj);
		
		Vector3 position = obj.localPosition;
		
		float mX = movementX;
		float mY = movementY;
        while (obj != null && elements.Contains(obj)) {
            // One random factor scales both axes, so targets lie on a line through the start.
            // Example: movementX 10, movementY 5, random 0.5 give offset (5, 2.5); duration is
            // time × (1 + distance), so time 0.2 and distance 5 give 1.2 s.
            float random = Random.Range(-1.0f, 1.0f);
            Vector3 newPosition = new Vector3(position.x + mX * random, position.y + mY * random, position.z);
            
            float distance = Vector2.Distance(obj.localPosition, newPosition);
            
            if (elements.Contains(obj)) {
				yield return StartCoroutine(MoveTo.Run (obj, time + (time * distance), newPosition, MoveTo.Movement.Lineal));
			}
        }
    }
	
	public System.Collections.IEnumerator Run(Transform obj, Transform shadow, float time = 0.2f, float movementX = 10.0f, float movementY = 5.0f, float scale = 0.25f) {
		if (elements.Contains(obj)) {
			elements.Remove(obj);
			yield return null;
		}
		
		elements.Add(obj);
		
		Vector3 position = obj.localPosition;
		Vector3 shadowPosition = shadow.localPosition;
		
		shadow.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		Vector3 shadowScale = shadow.localScale;
		
		float mX = movementX;
		float mY = movementY;
        while (obj != null && elements.Contains(obj)) {
			shadow.gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.75f);
            float random = Random.Range(-1.0f, 1.0f);
            Vector3 newPosition = new Vector3(position.x + mX * random, position.y + mY * random, position.z);
            // The shadow shifts by half the x offset and keeps its y; the object's move is not
            // awaited because both moves share newTime.
            Vector3 newPositionShadow = new Vector3(shadowPosition.x + (mX * random / 2), shadowPosition.y, shadowPosition.z);
            
            float distance = Vector2.Distance(obj.localPosition, newPosition);
            
            float newTime = time + (time * distance);

            GetThis().StartCoroutine(MoveTo.Run(obj, newTime, newPosition, MoveTo.Movement.Lineal));
            yield return GetThis().StartCoroutine(MoveTo.Run(shadow, newTime, newPositionShadow, MoveTo.Movement.Lineal));
        }
    }
    
    public void StopAll() {
		StopAllCoroutines();
	}
	
	public void StopEffect(Transform obj) {
		if (elements.Contains(obj)) {
			elements.Remove(obj);
        }
	}
}
