/*
 * Poses five child sprites named ray1 to ray5 using one of three preset layouts chosen by config
 * (1 to 3). Each preset sets alpha instantly, plus world position, z rotation and scale. After
 * posing, one endless coroutine per ray repeatedly fades it down and back up. Init stops all
 * running coroutines first, so calling it again, as OnEnable does, replaces the loops instead of
 * stacking them. A config outside 1 to 3 leaves the rays where they are but still starts the
 * animation.
 */
using UnityEngine;
using System.Collections;

public class SunLayer : MonoBehaviour {
	/// <summary>
	/// Stored so OnEnable can rebuild the same layout. Before any Init it is 0, which matches no
	/// case.
	/// </summary>
	private int config;
	
	public void Init(int configIn){
		StopAllCoroutines ();
		config = configIn;
		switch(config){
		case 1: 
			// A zero-duration tint applies the colour at once. It is started on this component so
			// StopAllCoroutines can also cancel it.
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray1"), 0f, new Color(1f,1f,1f,0.33f)));
			// These positions are world coordinates, not local ones.
			transform.Find("ray1").position = new Vector3(192f,756f,0f);
			transform.Find("ray1").eulerAngles = new Vector3(0f,0f,-36f);
			transform.Find("ray1").localScale = new Vector3(3f,6f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray2"), 0f, new Color(1f,1f,1f,0.274f)));
			transform.Find("ray2").position = new Vector3(384f,648f,0f);
			transform.Find("ray2").eulerAngles = new Vector3(0f,0f,-25f);
			transform.Find("ray2").localScale = new Vector3(6f,7.5f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray3"), 0f, new Color(1f,1f,1f,0.353f)));
			transform.Find("ray3").position = new Vector3(230.4f,648f,0f);
			transform.Find("ray3").eulerAngles = new Vector3(0f,0f,-30f);
			transform.Find("ray3").localScale = new Vector3(5f,7f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray4"), 0f, new Color(1f,1f,1f,0.0784f)));
			transform.Find("ray4").position = new Vector3(153.6f,648f,0f);
			transform.Find("ray4").eulerAngles = new Vector3(0f,0f,-35f);
			transform.Find("ray4").localScale = new Vector3(1.5f,4.5f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray5"), 0f, new Color(1f,1f,1f,0.098f)));
			transform.Find("ray5").position = new Vector3(576f,648f,0f);
			transform.Find("ray5").eulerAngles = new Vector3(0f,0f,-21f);
			transform.Find("ray5").localScale = new Vector3(2.3f,5.2f,1f);
			break;
		case 2:
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray1"), 0f, new Color(1f,1f,1f,0.33f)));
			transform.Find("ray1").position = new Vector3(76.8f,766.8f,0f);
			transform.Find("ray1").eulerAngles = new Vector3(0f,0f,-36f);
			transform.Find("ray1").localScale = new Vector3(2.3f,5.2f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray2"), 0f, new Color(1f,1f,1f,0.117f)));
			transform.Find("ray2").position = new Vector3(576f,648f,0f);
			transform.Find("ray2").eulerAngles = new Vector3(0f,0f,-25f);
			transform.Find("ray2").localScale = new Vector3(4f,8f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray3"), 0f, new Color(1f,1f,1f,0.223f)));
			transform.Find("ray3").position = new Vector3(307.2f,648f,0f);
			transform.Find("ray3").eulerAngles = new Vector3(0f,0f,-30f);
			transform.Find("ray3").localScale = new Vector3(6.1f,7.1f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray4"), 0f, new Color(1f,1f,1f,0.078f)));
			transform.Find("ray4").position = new Vector3(-19.2f,648f,0f);
			transform.Find("ray4").eulerAngles = new Vector3(0f,0f,-35f);
			transform.Find("ray4").localScale = new Vector3(1.9f,6f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray5"), 0f, new Color(1f,1f,1f,0.149f)));
			transform.Find("ray5").position = new Vector3(576f,648f,0f);
			transform.Find("ray5").eulerAngles = new Vector3(0f,0f,-21f);
			transform.Find("ray5").localScale = new Vector3(3.3f,7f,1f);
			break;
		case 3: 
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray1"), 0f, new Color(1f,1f,1f,0.294f)));
			transform.Find("ray1").position = new Vector3(710.4f,756f,0f);
			transform.Find("ray1").eulerAngles = new Vector3(0f,0f,-75f);
			transform.Find("ray1").localScale = new Vector3(12f,7.5f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray2"), 0f, new Color(1f,1f,1f,0.196f)));
			transform.Find("ray2").position = new Vector3(1017.6f,756f,0f);
			transform.Find("ray2").eulerAngles = new Vector3(0f,0f,-50f);
			transform.Find("ray2").localScale = new Vector3(6f,7.2f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray3"), 0f, new Color(1f,1f,1f,0.2157f)));
			transform.Find("ray3").position = new Vector3(960f,756f,0f);
			transform.Find("ray3").eulerAngles = new Vector3(0f,0f,-55f);
			transform.Find("ray3").localScale = new Vector3(5f,7f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray4"), 0f, new Color(1f,1f,1f,0.196f)));
			transform.Find("ray4").position = new Vector3(441.6f,648f,0f);
			transform.Find("ray4").eulerAngles = new Vector3(0f,0f,-50f);
			transform.Find("ray4").localScale = new Vector3(2f,5f,1f);
			
			StartCoroutine(TintTo.GetThis().Run(transform.Find("ray5"), 0f, new Color(1f,1f,1f,0.2157f)));
			transform.Find("ray5").position = new Vector3(576f,648f,0f);
			transform.Find("ray5").eulerAngles = new Vector3(0f,0f,-55f);
			transform.Find("ray5").localScale = new Vector3(7.1f,7.8f,1f);
			break;
		}
		
		ActiveAnimation();
	}
	
	/// <summary>
	/// Ray numbers 1 to 5 must match the child names ray1 to ray5.
	/// </summary>
	public void ActiveAnimation() {
		for(int exp=1; exp<=5; ++exp) {
			StartCoroutine(DoRayAnimation(exp));
		}
	}
	
	/// <summary>
	/// Coroutines stop when the GameObject is deactivated, so enabling calls Init again to restore
	/// the layout and restart the loops.
	/// </summary>
	void OnEnable() {
		Init(config);
	}
	
	IEnumerator DoRayAnimation(int rayNumber) {
		// Integer division: Random.Range(0,200) gives 0 to 199, and dividing by 10 gives 0 to 19,
		// so the wait is 0.5 to 19.5 seconds in whole-second steps.
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds((Random.Range(0,200)/10) + 0.5f));
		
		if(gameObject.activeSelf) {
			// The current colour is kept as the target for fading back.
			Color temp = transform.Find ("ray" + rayNumber).GetComponent<SpriteRenderer>().color;
			// Scales alpha to 0 to 255 and adds one because the integer Random.Range excludes its
			// upper bound; for example a = 0.33 gives 84 + 1 = 85.
			int alpha = (int)((temp.a*255) + 1);
			yield return StartCoroutine(TintTo.GetThis().Run(transform.Find ("ray" + rayNumber), 2f, new Color(1,1,1, Random.Range(0,alpha)/2/255)));
			yield return StartCoroutine(TintTo.GetThis().Run(transform.Find ("ray" + rayNumber), 1.5f, temp));
		}
		// Each cycle starts a fresh coroutine and lets the current one end. The loop runs until
		// StopAllCoroutines or deactivation, and it also continues while the object is
		// inactive-self, since only the fade is skipped.
		StartCoroutine(DoRayAnimation(rayNumber));
	}
}
