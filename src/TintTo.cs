/*
 * Tints sprites and text meshes from their current color to a target color over time, either for
 * one object or for its whole active hierarchy. A static list marks the transforms being tinted,
 * and each per-renderer coroutine keeps running only while its transform stays listed, so removing
 * an entry cancels its tween. Run starts those coroutines on the lazily created helper object and
 * then waits out the duration, so callers can yield on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

////////////////////////////////////////////////////////////
// TintTo class
//
// Change the tint of the sprites and text elements over time from
// their actual color to a fixed final one
////////////////////////////////////////////////////////////
public class TintTo : MonoBehaviour
{
    /// <summary>
    /// Transforms with a tint in progress. The list is static, so it outlives the helper object and
    /// is shared by all runs.
    /// </summary>
    public static List<Transform> elements = new List<Transform>();
	private static TintTo this_tintto;
    
	public TintTo()
	{
	}

	// Singleton
	public static TintTo GetThis()
	{
		if (this_tintto == null) 
		{
			GameObject instancedObject = new GameObject("TinToHelper");
			this_tintto = instancedObject.AddComponent<TintTo>();
		}
		return this_tintto;
	}
	
	/// <summary>
	/// Clears the singleton so the next GetThis builds a fresh helper.
	/// </summary>
	void OnDestroy()
	{
		this_tintto=null;
	}
	
    //
    // Run the TintTo functionality
    public IEnumerator Run(Transform obj, float time, Color final_color, bool recursive = true, bool ignoreDuplicate = false)
    {
        // A second tint on the same transform cancels the first. Removing the entry makes the
        // running loops exit on their next check, and the one-frame wait lets them see that before
        // the entry is added again. With ignoreDuplicate the entry is added a second time instead.
        if(elements.Contains(obj) && !ignoreDuplicate)
        {
            elements.Remove(obj);
            yield return null;
        }
        if (obj != null)
        {
            elements.Add(obj);
            // animate only the element
            if (!recursive)
            {
                if (obj.GetComponent<SpriteRenderer>() != null)
                {
                    StartCoroutine(ChangeColorSpriteRender(obj, time, final_color));
                }
                if (obj.GetComponent<TextMesh>() != null)
                {
                    StartCoroutine(ChangeColorTextMesh(obj, time, final_color));
                }
            }
            // animate element and his childs
            else
            {
                if (obj.GetComponent<SpriteRenderer>() != null)
                {
                    StartCoroutine(ChangeColorSpriteRender(obj, time, final_color));
                }
                if (obj.GetComponent<TextMesh>() != null)
                {
                    StartCoroutine(ChangeColorTextMesh(obj, time, final_color));
                }
                // Children go through Run themselves, so each active child gets its own entry and
                // duplicate handling. Inactive children keep their color.
                foreach (Transform child in obj)
                {
                    if (child.gameObject.activeSelf)
                    {
                        StartCoroutine(Run(child, time, final_color, recursive, ignoreDuplicate));
                    }
                }
            }
            // Lets a caller yield on Run for the full tint time, while the tweens run on their
            // own.
            yield return new WaitForSeconds(time);
        }
    }

    //
    // Change the color of a SpriteRenderer object over time
    private IEnumerator ChangeColorSpriteRender(Transform obj, float time, Color final_color)
    {
        Color init_color = obj.GetComponent<SpriteRenderer>().color;
        float accum_time = 0.0f;

        // The lerp factor is elapsed time divided by time: with time 0.5, the color is halfway
        // after 0.25 s. With time 0 the loop never runs and the final color is set at once.
        while (accum_time < time && elements.Contains(obj))
        {
            if (obj != null)
            {
                obj.GetComponent<SpriteRenderer>().color = Color.Lerp(init_color, final_color, accum_time / time);
            }
            yield return null;
            accum_time += Time.deltaTime;
        }
        // The final color is applied only if the tween was not cancelled, and the entry is removed
        // either way.
        if (obj != null && elements.Contains(obj))
        {
            obj.GetComponent<SpriteRenderer>().color = final_color;
        }
        elements.Remove(obj);
    }

    //
    // Change the color of a TextMesh object over time
    private IEnumerator ChangeColorTextMesh(Transform obj, float time, Color final_color)
    {
        Color init_color = obj.GetComponent<TextMesh>().color;
        float accum_time = 0.0f;

        while (accum_time < time && elements.Contains(obj))
        {
            if (obj != null)
            {
                obj.GetComponent<TextMesh>().color = Color.Lerp(init_color, final_color, accum_time / time);
            }
            yield return null;
            accum_time += Time.deltaTime;
        }
        if (obj != null && elements.Contains(obj))
        {
            obj.GetComponent<TextMesh>().color = final_color;
        }
        elements.Remove(obj);
    }
}
