/*
 * Wall rebound effect that, for the upper wall, flips itself vertically by negating its y scale,
 * and removes itself.
 */
using UnityEngine;
 
public class WallRebound : UnityEngine.MonoBehaviour
{
	public void initWallRebound(bool isUp)
	{
		if(isUp) {
			UnityEngine.Vector3 scale = this.transform.localScale;
			this.transform.localScale = new UnityEngine.Vector3(scale.x, -scale.y, scale.z);
		} 
	}

	public void remove()
	{
		DelayDestroy.Run(this.gameObject, 0f);
	}
}
