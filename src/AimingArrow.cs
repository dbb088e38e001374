/*
 * Picks the aiming arrow's sprite from the player's dress, the long one for the green dress and
 * the short one otherwise, and tints its material's hue and saturation from Config's values for a
 * sprite color.
 */
using UnityEngine;

public class AimingArrow : MonoBehaviour 
{
	public Sprite shortArrow;
	public Sprite longArrow;

	public void Init()
	{
		if(PlayerData.GetThis().dress == Dress.Type.Green)
			GetComponent<SpriteRenderer>().sprite = longArrow;
		else
			GetComponent<SpriteRenderer>().sprite = shortArrow;
	}

	public void SetColor(Config.SpriteColor spriteColor)
	{
		Vector2 colorValues = Config.GetThis().colorizeForColor(spriteColor);	
		GetComponent<Renderer>().material.SetFloat("_HueAdjust", colorValues.x);
		GetComponent<Renderer>().material.SetFloat("_SaturationAdjust", colorValues.y);
	}
}
