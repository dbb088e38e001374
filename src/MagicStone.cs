/*
 * Sets up a floating map stone. Init loads its image from a map detail sheet or from a single
 * resource, attaches an optional particle effect, starts a pulsing glow, sizes the collider and
 * starts the float. The other methods adjust the shadow, the collider and the rotation of the
 * image and glow after Init.
 */
using UnityEngine;
using System.Collections;

public class MagicStone : MonoBehaviour 
{
	Transform particles;
	Transform glow;
	Transform image;

	/// <summary>
	/// Parents the stone to node before loading sprites; the image and glow child transforms must
	/// already exist.
	/// </summary>
	public void Init(string map, string fileprefix = null, string particleFile = null, Transform node = null, bool glowIn = true, bool small = false, bool spriteSheet = true)
	{
		glow = transform.Find("glow");
		image = transform.Find("image");
		transform.parent = node;
		if(spriteSheet)
		{
			image.GetComponent<SpriteRenderer>().sprite = Utils.GetThis().LoadSprite("images/Map/" + map + "_details", fileprefix);
		}
		else
		{
			image.GetComponent<SpriteRenderer>().sprite = Resources.Load("images/Map/" + fileprefix, typeof(Sprite)) as Sprite;
		}
		particles = null;
		// Particles are fetched from the cache only when no child with that name exists, so a
		// repeated Init reuses the existing effect. The field is then set by name lookup and stays
		// null for an empty name.
		if(!string.IsNullOrEmpty(particleFile) && transform.Find(particleFile) == null) 
		{
 			particles = CacheManager.GetThis().GetFromCache(particleFile, "particles").transform;
			particles.parent = transform;
			particles.localScale = new Vector3(0.75f, 0.75f, 1);
			particles.localPosition = new Vector3(0, 0, 1);
		}
		particles = string.IsNullOrEmpty(particleFile) ? null : transform.Find(particleFile);
		
		if(glowIn)
		{
			glow.gameObject.SetActive(true);
			// The glow frame is the image's frame name with _glow appended, taken from the same
			// map detail sheet.
			glow.GetComponent<SpriteRenderer>().sprite = Utils.GetThis().LoadSprite("images/Map/" + map + "_details", fileprefix + "_glow");
			glow.localScale = new Vector3(2.0f, 2.0f, 1);
			StartCoroutine(GlowAnimation());
		}
		
		Vector2 colliderSize = image.GetComponent<Renderer>().bounds.size;
		// The collider takes the image size but is at least 100 per side: a 60 by 140 image gives
		// a 100 by 140 collider.
		if(colliderSize.x < 100)
		{
			colliderSize.x = 100;
		}
		if(colliderSize.y < 100)
		{
			colliderSize.y = 100;
		}
 		GetComponent<BoxCollider2D>().size = colliderSize;
		
 		StartCoroutine(Floating.GetThis().Run(transform, 0.2f, 10, 5));
	}
	
	public void SetColliderEnabled(bool enabled)
	{
		GetComponent<BoxCollider2D>().enabled = enabled;
	}
	
	public void AddShadow(float distance)
	{
		transform.Find("shadow").gameObject.SetActive(true);
		// The shadow sits at the image's bottom edge, half its height below the centre, raised by
		// distance.
		transform.Find("shadow").localPosition = new Vector3(0, -((Vector2)image.GetComponent<Renderer>().bounds.size).y/2 + distance, 0); 
	} 
	
 	public void RotateImage(float quantity)
	{
		image.eulerAngles = new Vector3(0, 0, quantity);
	}
		
	public void RotateGlow(float quantity)
	{
		glow.eulerAngles = new Vector3(0, 0, quantity);
	}
	
	public void RotateImages(float quantity)
	{
		glow.eulerAngles = new Vector3(0, 0, quantity);
		image.eulerAngles = new Vector3(0, 0, quantity);
 	}
	
	IEnumerator GlowAnimation()
	{
		var glowDuration = 1.5f + Random.Range(0, 10)/10;

		// Pulses forever between 0.39 and full opacity, with each fade taking glowDuration.
		while(true)
		{
			yield return StartCoroutine(FadeTo.GetThis().Run(glow, glowDuration, 0.39f));
			yield return StartCoroutine(FadeTo.GetThis().Run(glow, glowDuration, 255/255f));
		}
	}

}
