/*
 * Animates a named float property on renderer materials toward a target over a set time,
 * optionally across all active children. Run registers each transform in the static elements list
 * and starts ChangeRendererMaterial for it. That loop runs only while the transform stays listed,
 * so a second Run on the same transform removes it, ending the running fade, before registering a
 * new one. GetThis creates a helper object on first use to host the coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShaderTo : MonoBehaviour
{
    public static ShaderTo GetThis()
    {
        if (this_shaderto == null)
        {
            GameObject this_gameObject = new GameObject("ShaderToHelper");
            this_shaderto = this_gameObject.AddComponent<ShaderTo>();
        }
        return this_shaderto;
    }

    void OnDestroy()
    {
        this_shaderto = null;
    }

    public static List<Transform> elements = new List<Transform>();
    
    public IEnumerator Run(Transform obj, float time, float finaValue, string nameValue, bool recursive = true, bool ignoreDuplicate = false)
    {
        if(elements.Contains(obj) && !ignoreDuplicate)
        {
            elements.Remove(obj);
            // One frame passes so the old fade sees the removal and stops before the new fade
            // registers; ignoreDuplicate skips this and lets both run.
            yield return null;
        }
        
        if(obj != null)
        {
            elements.Add(obj);
        
            if(!recursive)
            {
                if(obj.GetComponent<Renderer>() != null && obj.gameObject.GetComponent<Renderer>().material.HasProperty (nameValue))
                {
                    StartCoroutine(ChangeRendererMaterial(obj, time, finaValue, nameValue));
                }
            }
            else
            {
                if(obj.GetComponent<Renderer>() != null && obj.gameObject.GetComponent<Renderer>().material.HasProperty (nameValue))
                {
                    StartCoroutine(ChangeRendererMaterial(obj, time, finaValue, nameValue));
                }
            
                foreach (Transform child in obj)
                {
                    if(child.gameObject.activeSelf)
                        StartCoroutine(Run(child, time, finaValue, nameValue, recursive, ignoreDuplicate));
                }
            }
            // A caller that yields on Run resumes after the full duration.
            yield return new WaitForSeconds(time);
        }       
    }
    
    static IEnumerator ChangeRendererMaterial(Transform obj, float time, float finaValue, string nameValue)
    {
        float accum_time = 0;
        if(obj!=null && obj.gameObject.GetComponent<Renderer>()!=null)
        {
            float initValue = obj.gameObject.GetComponent<Renderer>().material.GetFloat(nameValue);

            while(accum_time<time && obj!=null && elements.Contains(obj))
            {
                // Example: from 0 to 1 over 2 seconds, after 0.5 seconds the value is 0.25; the
                // exact target is written after the loop because deltaTime steps rarely land on
                // time.
                float actualValue = Mathf.Lerp(initValue, finaValue, accum_time/time);
                if(obj != null)
                    obj.gameObject.GetComponent<Renderer>().material.SetFloat(nameValue, actualValue);
                yield return null;
                
                accum_time += Time.deltaTime;
            }
            if(obj != null)
            {
                obj.gameObject.GetComponent<Renderer>().material.SetFloat(nameValue, finaValue);
            }
            elements.Remove(obj);
        }
    }

    static ShaderTo this_shaderto;
}
