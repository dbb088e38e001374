/*
 * Moves transforms frame by frame as coroutines: Run slides a local position to a fixed point or
 * to another, possibly moving, transform along an easing curve, and RunCurve follows a quadratic
 * path through three points. The shared elements list marks transforms a Run is moving, and each
 * Run stops once its entry is removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoveTo : MonoBehaviour {

public enum Movement {Lineal, EaseIn, EaseOut, EaseInOut, EaseQuad}
public static List<Transform> elements = new List<Transform>();
/// <summary>
/// Curve parameters where the path passes the start, middle and end points.
/// </summary>
static float []_lagrangeKnot = new float[]{0.0f, 0.5f, 1.0f};

public static IEnumerator Run(Transform obj, float time, Vector3 final_position,  Movement movement = Movement .Lineal){

	// Removing obj fails an earlier Run's loop check; the one-frame wait comes before re-adding.
	if ( elements.Contains(obj) ){
		elements.Remove(obj);
		yield return null;
	}

	elements.Add(obj);

	float accum_time = 0;

	var init_pos = Vector3.zero;

	if (obj != null){
		init_pos = obj.localPosition;
	}

	// Zero or negative time skips the loop and snaps to final_position, avoiding division by zero.
	while (accum_time<time && elements.Contains(obj) && obj!=null  ){

		float percent = 0;

		switch(movement ){
			case Movement.Lineal:
				percent = Lineal(accum_time/time);
				break;
			case Movement.EaseIn:
				percent = EaseIn(accum_time/time);
			break;
		    case Movement.EaseOut:
			percent = EaseOut(accum_time/time);
			break;
			case Movement.EaseInOut:
			percent = EaseInOut(accum_time/time);
			break;
			case Movement.EaseQuad:
			percent = EaseQuad(accum_time/time);
			break;
		}
		
		if (obj != null)
			obj.localPosition = Vector3.Lerp(init_pos, final_position,percent);

		yield return null;

		accum_time += Time.deltaTime;
	}

	// Snaps to the exact target, since the last eased step stays below 1; skipped if another Run
	// removed obj.
	if (obj !=null && elements.Contains(obj))
		obj.localPosition = final_position;


	elements.Remove(obj );
	

}

public static IEnumerator Run(Transform obj, float time, Transform final_element_position,  Movement movement = Movement .Lineal){

		if ( elements.Contains(obj) ){
			elements.Remove(obj);
			yield return null;
		}

	elements.Add(obj );

	float accum_time = 0;

	Vector3 init_pos = obj.localPosition;

	// Targets convert from world space into obj's parent space, since localPosition is
	// parent-relative; the loop redoes this each frame to follow a moving target.
	Vector3 final_position= obj.parent != null ? obj.parent.InverseTransformPoint(final_element_position.position) : final_element_position.position ;

	while (accum_time<time && elements.Contains (obj) ){

		final_position = (obj != null && obj.parent != null) ? obj.parent.InverseTransformPoint(final_element_position.position) : final_element_position.position ;

		float percent = 0;
		switch(movement ){
			case Movement.Lineal:
			percent = Lineal(accum_time/time);
			break;
			case Movement.EaseIn:
			percent = EaseIn(accum_time/time);
			break;
			case Movement.EaseOut:
			percent = EaseOut(accum_time/time);
			break;
			case Movement.EaseInOut:
			percent = EaseInOut(accum_time/time);
			break;
			case Movement.EaseQuad:
			percent = EaseQuad(accum_time/time);
			break;
		}

		if (obj != null)
			obj.localPosition = Vector3.Lerp(init_pos, final_position,percent);

		yield return null;

		accum_time += Time.deltaTime;
	}
	if (obj !=null && elements.Contains(obj))
		obj.localPosition = final_position;

	elements.Remove(obj );

}


static float Lineal(float step){

	return step;
}

static float EaseIn(float step){

	// Equals 1 − cos(π·step/2): 0 at step 0, about 0.29 at 0.5, 1 at 1.
	return Mathf.Pow(Mathf.Sqrt(2.0f)*Mathf.Sin( (Mathf.PI/4)*step ), 2.0f );
}

static float EaseOut(float step){
	step +=1;
	return Mathf.Pow(2.0f*Mathf.Sin( (Mathf.PI/4)*step )- 1.0f, 2.0f );
}

static float EaseInOut( float step){
	
	return Mathf.Pow( Mathf.Sin(Mathf.PI*step*0.5f), 2.0f);
}

static float EaseQuad(float step){

	return step*step;
}

/// <summary>
/// Quadratic Lagrange interpolation: at time 0.25 the weights are 0.375, 0.75 and −0.125, and at
/// 0.5 the result is exactly CP[1].
/// </summary>
static Vector3 evalLagrangePath(float time, Vector3[] CP){
	
	float []q = new float[3];
	
	for (int i=0; i<3; ++i){
		
		float val =1.0f;
		for (int j=0; j<3; ++j){
			if (j!=i){
				val = val*(time-_lagrangeKnot[j])/( _lagrangeKnot[i]-_lagrangeKnot[j] );
			}
		}
		
		q[i] = val;
		
	}
	
	Vector3 P = Vector3.zero;
	
	for (int i=0; i<3; ++i){
		
		P += q[i]*CP[i];
	}
	
	return P;
}

static public IEnumerator RunCurve(Transform obj, float time, Vector3 mid_pos, Vector3 final_pos){
	
	// RunCurve never touches elements, so no Run stops it.
	Vector3 init_pos = obj.localPosition;
	Vector3 [] path = { init_pos, mid_pos, final_pos};
	
	float accum_time = 0;
	
	while (accum_time < time ){
		
		float accum_val = accum_time/time;
		
		obj.localPosition = evalLagrangePath(accum_val, path);
		
		yield return null;
		
		accum_time += Time.deltaTime;
		
	}
	
	obj.localPosition = final_pos;
}

}
