/*
 * Runs the unisheep pet's ray attack on one enemy: DestroyEnemy stores the start and end positions
 * and the target, plays the shoot animation, then after 0.67 s UnisheepRay aims and stretches the
 * ray, flashes the horn light and starts the enemy's reaction. The enemy is given ShootDidEnd as
 * its end target, which returns the pet to idle and notifies GameLayer.
 */
using UnityEngine;
using System.Collections;

public class PetUnisheep : Pet
{
	public UnityEngine.Transform hornLight_;
	
	public Enemy enemyToDestroy_;
	
	public UnityEngine.AudioClip SFX_hit_overcornio;
	
	public UnityEngine.AudioClip SFX_overcornio_active;
	
	public static PetUnisheep Pet()
	{
		UnityEngine.GameObject g = CacheManager.GetThis().GetFromCache("pet_unisheep", "pets");
		return g.GetComponent<PetUnisheep>();
	}
	
	public IEnumerator RemoveHornLight() {
		yield return this.StartCoroutine(Utils.GetThis().WaitForSeconds(0.75f));
		yield return this.StartCoroutine(FadeTo.GetThis().Run(hornLight_, 0.2f, 0f));
		hornLight_.gameObject.SetActive(false);
	}
	
	public override IEnumerator DestroyEnemy(Enemy enemy)
	{
		iniPos_ = this.transform.position;
		endPos_ = enemy.transform.position;
		enemyToDestroy_ = enemy;
		
		AudioManager.PlaySound(SFX_overcornio_active, false, "SFX");
		this.transform.Find("image").GetComponent<UnityEngine.Animator>().Play("unisheepshoot");
		
		yield return this.StartCoroutine(Utils.GetThis().WaitForSeconds(0.67f));
		
		UnisheepRay();
	}
	
	public void UnisheepRay()
	{
		UnityEngine.Transform ray = this.transform.Find("ray");

		// For start (0,0) and end (100,100), atan(1) is 45°, angle is -45, and Vector3.back * -45
		// sets a z rotation of 45°.
		float angle = -Mathf.Rad2Deg * (Mathf.Atan( (endPos_.y - iniPos_.y) / (endPos_.x - iniPos_.x)));
		ray.eulerAngles = UnityEngine.Vector3.back * angle;

		// Stretches the ray along x: a distance of 640 gives a scale of 2.
		ray.localScale = new UnityEngine.Vector3( UnityEngine.Vector2.Distance(iniPos_, endPos_) / 320.0f, 1, 1);
		ray.position = iniPos_;
		
		if(hornLight_ == null) {
			hornLight_ = this.transform.Find("hornLight");	
		} 
		
		hornLight_.gameObject.SetActive(true);
		this.StartCoroutine(FadeTo.GetThis().Run(hornLight_, 0f, 1f));
		
		AudioManager.PlaySound(SFX_hit_overcornio, false, "SFX");
		ray.GetComponent<UnityEngine.Animator>().Play("ray");
		
		this.StartCoroutine(RemoveHornLight());
		
		//No te rompe los canjes de bombas
		if(enemyToDestroy_.spriteColor != Config.SpriteColor.kBombA && enemyToDestroy_.spriteColor != Config.SpriteColor.kBombB) {
			this.StartCoroutine(enemyToDestroy_.ComboDestructionWithEndTarget(this.gameObject, "ShootDidEnd", 0));
		} else {
			this.StartCoroutine(enemyToDestroy_.ShowAnimatedShieldWithEndTarget(gameObject, "ShootDidEnd"));
		}
	}
	
	public void ShootDidEnd()
	{
		this.transform.Find("image").GetComponent<UnityEngine.Animator>().Play("idle");
		GameLayer.GetThis().UnisheepShootDidEnd();
	}
}
