/*
 * Keeps one object and its shadow drifting around rest positions set on the component, with the
 * shadow's scale changing on each step. Play resets and starts the loop, Pause freezes in place,
 * Stop freezes and resets; all moves and scaling run on this component, so StopAllCoroutines ends
 * them too.
 */
using UnityEngine;
using System.Collections;

public class FloatingObject : MonoBehaviour {

    public Vector3 position;
    public Vector3 shadowPosition;
    public Transform shadow;

    public float time = 0.2f;
	
	public float movementX = 10.0f;
	public float movementY = 5.0f;
	
	public float scaleShadow = 0.25f;

    public void Play() {
        StopAllCoroutines();
        RestartDefault();
        StartCoroutine(Run());
    }

    public void Pause() {
        StopAllCoroutines();
    }

    public void Stop() {
        StopAllCoroutines();
        RestartDefault();
    }

    void RestartDefault() {
        transform.localPosition = position;
        shadow.localPosition = shadowPosition;
        shadow.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }
	
	IEnumerator Run() {
		
		Vector3 shadowScale = shadow.localScale;
        while (true) {
			float random = Random.Range(-1.0f, 1.0f);
			
			Vector3 newPosition = new Vector3(position.x + movementX * random, position.y + movementY * random, position.z);
			Vector3 newPositionShadow = new Vector3(shadowPosition.x + (movementX * random / 2), shadowPosition.y, shadowPosition.z);
			
			float distance = Vector2.Distance(transform.localPosition, newPosition);
			
			float newTime = time + (time * distance);
			
			StartCoroutine(MoveTo.Run (transform, newTime, newPosition, MoveTo.Movement.Lineal));
            StartCoroutine(MoveTo.Run (shadow, newTime, newPositionShadow, MoveTo.Movement.Lineal));
            // Each step waits on the scale change, which shares the moves' duration; scale ranges
            // from shadowScale.x to shadowScale.x + 2 × scaleShadow, e.g. 1 + 0.25 × 1 = 1.25 when
            // random is 0.
            yield return StartCoroutine(ScaleTo.GetThis().Run(shadow, newTime, shadowScale.x + scaleShadow * (random + 1)));
        }
    }
}
