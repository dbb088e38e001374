/*
 * Shared MonoBehaviour helper, created on first use. It offers coroutines to show or hide objects
 * with an optional fade, a wait that stops counting while the game is paused, and small
 * conversions: scaling, the angle between two points, sprite lookup in a sheet and parsing a
 * vector string. The Show overloads fill in defaults and run ShowIE on the singleton, which drives
 * FadeTo for the opacity change.
 */
using UnityEngine;
using System.Collections;

public class Utils : MonoBehaviour
{
	private static Utils utils;
    /// <summary>
    /// Default fade length in seconds for the Show overloads.
    /// </summary>
    private float defaultFadeDuration = 0.1f;
    
	public Utils()
    {
	}

	// Singleton
	public static Utils GetThis()
	{
		if (utils == null) 
		{
			GameObject instancedObject = new GameObject("Utils");
			utils = instancedObject.AddComponent<Utils>();
		}
		return utils;
	}
	
	void OnDestroy()
	{
		utils=null;
	}

	// Show function with only the transform
	public IEnumerator Show(Transform element, bool show)
	{
		// Starts the work on the singleton rather than on this instance. The defaults are fade on,
		// 0.1 s and full opacity.
		yield return GetThis().StartCoroutine(GetThis().ShowIE(element, show, true, defaultFadeDuration, 1.0f));
	}

	// Show function with the transform and fade activation
	public IEnumerator Show(Transform element, bool show, bool fade)
	{
		yield return GetThis().StartCoroutine(GetThis().ShowIE(element, show, fade, defaultFadeDuration, 1.0f));
	}

	// Show function with the transform, fade and time activation
	public IEnumerator Show(Transform element, bool show, bool fade, float duration)
	{
		yield return GetThis().StartCoroutine(GetThis().ShowIE(element, show, fade, duration, 1.0f));
	}

    //
    // Shows or hides a transform, with a fading effect or not
    public IEnumerator ShowIE(Transform element, bool show, bool fade, float duration, float opacity)
    {
        if (element != null)
        {
            // Acts only on a change of state: showing an already active object or hiding an
            // inactive one does nothing, and leaves its opacity as it is.
            if (show && !element.gameObject.activeSelf)
            {
                element.gameObject.SetActive(true);
                if (fade)
                {
                    // Snaps to transparent first so the fade starts from zero, then fades to the
                    // target opacity over duration.
                    yield return StartCoroutine(FadeTo.GetThis().Run(element, 0.0f, 0.0f));
                    yield return StartCoroutine(FadeTo.GetThis().Run(element, duration, opacity));
                }
                else
                {
                    // Without a fade, the opacity is set with zero duration and is not awaited.
                    StartCoroutine(FadeTo.GetThis().Run(element, 0.0f, opacity));
                }
            }
            else if (!show && element.gameObject.activeSelf)
            {
                if (fade)
                {
                    yield return StartCoroutine(FadeTo.GetThis().Run(element, duration, 0.0f));
                }
                else
                {
                    StartCoroutine(FadeTo.GetThis().Run(element, 0.0f, 0.0f));
                }
                // The element may be destroyed during the fade, so it is checked again before it
                // is deactivated.
                if (element!=null)
                {
                    element.gameObject.SetActive(false);
                }
            }
        }
    }

    public IEnumerator WaitForSeconds(float time)
    {
        float actualTime = 0.0f;
        // Skips the starting frame. After that, time counts only on frames where the game is not
        // paused or no GameLayer exists, so time 1 lasts about one second of unpaused play.
        yield return null;
        while (actualTime < time)
        {
            if (GameLayer.GetThis() != null && GameLayer.GetThis().gamePaused)
            {
                // In pause, not updateTime
            }
            else
            {
                actualTime += Time.deltaTime;
            }
            yield return null;
        } 
    }

	public float CorrectRotation(float originalRotation)
	{
        originalRotation *= -1;
        return originalRotation; 
	}

	public float CorrectValue(float originalValue)
	{
        originalValue *= 2.5f;
        return originalValue;
    }
    

	/// <summary>
	/// Scales x and y by 2.5, and the Vector3 overload leaves z unchanged.
	/// </summary>
	public Vector2 CorrectPosition(Vector2 originalPosition)
	{
        originalPosition.x = originalPosition.x * 2.5f;
        originalPosition.y = originalPosition.y * 2.5f;
        return originalPosition; 
	}

	public Vector3 CorrectPosition(Vector3 originalPosition)
	{
        originalPosition.x = originalPosition.x * 2.5f;
        originalPosition.y = originalPosition.y * 2.5f;
        return originalPosition; 
	}

	// Locates and returns the correct path from a multi-sprite object
	public Sprite LoadSprite(string originalPath, string texture)
	{
		Sprite [] sprites;
		sprites = Resources.LoadAll<Sprite>(originalPath);
		string[] spriteNames = new string[sprites.Length];
		for (int j =0; j < spriteNames.Length; j++) 
		{
			spriteNames[j] = sprites[j].name;
		}
		// Logs the missing name. The lookup matches the exact sprite name, and the first match
		// wins.
		if (System.Array.IndexOf(spriteNames, texture) == -1)
		{
			Debug.Log(texture);
		}
		return sprites[System.Array.IndexOf(spriteNames, texture)];
	}
    
	public void PrintHashtable(Hashtable table)
	{
		// Entries come out in the Hashtable's own order.
		foreach(DictionaryEntry element in table) 
		{
			Debug.Log(element.Key + " " + element.Value);
		}
	}

    /// <summary>
    /// Returns the direction from point 1 to point 2 in radians, measured clockwise from +Y, in the
    /// range 0 to 2 pi. Straight up gives 0, right gives pi/2, down gives pi and left gives 3pi/2,
    /// while (0,0) to (1,1) gives pi/4. Equal points give pi.
    /// </summary>
    public static float calcAngleWithPoints(float point1X, float point1Y, float point2X, float point2Y)
    {
       float angle;

       if ((point2X - point1X) == 0) 
       {
          if (point2Y > point1Y) 
          {
              angle = 0;
          }
          else
          {
              angle = Mathf.PI;
          }
       }
       
       else
       {
          // Divides only when dx is nonzero. Atan alone covers a half turn, so the sign of x picks
          // which half.
          angle = Mathf.Atan((point2Y-point1Y)/(point2X-point1X));
          
          if (point2X > point1X)
          {
             angle = Mathf.PI/2 - angle;
          }
          else 
          {
             angle = Mathf.PI*3/2 - angle;
          }
       }
       
       return angle;
    }

    public Vector2 Vector2DFromString(string inString)
    {
        // Expects one wrapping character at each end, e.g. "(1.5,2)" gives (1.5, 2); parsing
        // uses the invariant culture.
        string modifiedString = inString.Substring(1, inString.Length-2);
        string[] vectors = modifiedString.Split(new char[] {','});
        // Needs at least two comma-separated parts, and any after the second are ignored.
        return new Vector2(float.Parse(vectors[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(vectors[1], System.Globalization.CultureInfo.InvariantCulture));
    }
}
