/*
 * Attaches or refreshes a colour-blind marker on an object. Init either reuses the parent's
 * existing "colorblind" child or takes a pooled one from CacheManager and parents it, then picks
 * the marker sprite from the colour name given. The sprites are read from the Colorblind component
 * on the marker object itself, so the pooled prefab carries the whole sprite set.
 */
using UnityEngine;

public class Colorblind : MonoBehaviour {
	public Sprite colorblind_red;
	public Sprite colorblind_blue;
	public Sprite colorblind_green;
	public Sprite colorblind_orange;
	public Sprite colorblind_pink;
	public Sprite colorblind_purple;
	public Sprite colorblind_yellow;

	/// <summary>
	/// Returns the marker even when its sprite ends up null. This lets callers keep one marker per
	/// parent and call Init again when the colour changes.
	/// </summary>
	public static Transform Init(Transform parent, string color = "", bool colorBlindActivated = true){
		Transform colorblindObject = parent.Find("colorblind");
		
		if(parent.Find("colorblind") == null){
			colorblindObject = CacheManager.GetThis().GetFromCache("colorblind", "objects").transform;
			colorblindObject.parent = parent;
		}	

		// Both the candy type names and plain lowercase colour names map to the same seven
		// sprites. Matching is exact, so "Red" or an empty string falls to default and clears the
		// sprite.
		switch(color){
		case "CandyRed":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_red;
			break;
		case "CandyBlue":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_blue;
			break;
		case "CandyGreen":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_green;
			break;
		case "CandyOrange":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_orange;
			break;
		case "CandyPink":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_pink;
			break;
		case "CandyPurple":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_purple;
			break;
		case "CandyYellow":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_yellow;
			break;
		case "red":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_red;
			break;
		case "blue":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_blue;
			break;
		case "green":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_green;
			break;
		case "orange":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_orange;
			break;
		case "pink":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_pink;
			break;
		case "purple":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_purple;
			break;
		case "yellow":
			colorblindObject.GetComponent<SpriteRenderer>().sprite = colorblindObject.GetComponent<Colorblind>().colorblind_yellow;
			break;
		default:
			colorblindObject.GetComponent<SpriteRenderer>().sprite = null;
			break;
		}
		
		// Applied after the switch, so Init(candy, "CandyBlue", false) first picks the blue sprite
		// and then clears it.
		if(!colorBlindActivated){
			colorblindObject.GetComponent<SpriteRenderer>().sprite = null;
		}
		
		// Resets the tint to opaque white on every call, undoing any fade or tint a pooled marker
		// was left with.
		colorblindObject.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);

		return colorblindObject;
	}

}
