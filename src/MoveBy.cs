/*
 * Coroutine that slides a transform's local position by an offset over a time span, using linear
 * interpolation. The static list marks transforms being moved, so a new Run for the same transform
 * makes the earlier loop stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoveBy: MonoBehaviour
{
	public static List<Transform> moveTo = new List<Transform>();
    public static IEnumerator Run(Transform obj, float time, Vector3 final_position)
    {
		if(moveTo.Contains(obj))
		{
			moveTo.Remove(obj);
			yield return null;
		}
		
		moveTo.Add(obj);
		
        Vector3 init_pos = obj.localPosition;
        // The target is relative: a start of (1,0,0) with offset (0,2,0) ends at (1,2,0).
        final_position = obj.localPosition + final_position;
		
        float accum_time = 0;
		
        while (accum_time < time && moveTo.Contains(obj))
        {
			if(obj != (null))
			{
            	obj.localPosition = Vector3.Lerp(init_pos, final_position, accum_time / time);
			}
            yield return null;
			
            accum_time += Time.deltaTime;
        }
        
		if(obj != (null))
		{
        	obj.localPosition = final_position;
		}
		
		moveTo.Remove(obj);
    }
}
