/*
 * Moves the kraken to a random spot near its starting position, then loops an enter animation
 * followed by a long random pause.
 */
using UnityEngine;
using System.Collections;

public class Kraken : MonoBehaviour 
{
	private Vector3 middlePosition;		  
	private float krakenXVariation = 60.0f;  
	private float krakenYVariation = 40.0f;  
	private float krakenTimeBeetweenAnimations = 14.0f;
	
	public void Init()
	{
		// Stops any earlier loop so repeated Init calls do not stack animations.
		StopAllCoroutines();
		// The middle point is shifted down-left by half the range. The later offset of 1 to 31 on
		// x therefore places the kraken between 29 units left and 1 unit right of its start.
		middlePosition = new Vector3(transform.localPosition.x - krakenXVariation / 2, transform.localPosition.y - krakenYVariation / 2, transform.localPosition.z);
		
		StartCoroutine(Animate());
	}
	
	IEnumerator Animate()
	{
		var xVariation = Random.Range(0, krakenXVariation) / 2 + 1;
		var yVariation = Random.Range(0, krakenYVariation) / 2 + 1;
		transform.localPosition = new Vector3(middlePosition.x + xVariation, middlePosition.y + yVariation, transform.localPosition.z);
		yield return StartCoroutine(AnimationAction());
		yield return StartCoroutine(Animate());
	}
	
	IEnumerator AnimationAction()
	{
		GetComponent<Animator>().Play("enter");
		yield return new WaitForSeconds(1.8f);
		
		
		GetComponent<Animator>().Play("none");
		yield return new WaitForSeconds(krakenTimeBeetweenAnimations);
		yield return new WaitForSeconds(Random.Range(0, 6));
		
		
	}
}
