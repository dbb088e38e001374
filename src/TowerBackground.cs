/*
 * Sets a cached background object's sprite to match the chosen tower room, and for the Spellbook
 * room also turns on the cauldron liquid, fire animation, bubble particles and crystal ball,
 * pulling the particle objects from the cache. Init fetches the object and configures it through
 * InitTowerRoom. PrepareTransitionExit and PrepareTransitionEnter then stop or restart the fire
 * and bubbles around screen transitions.
 */
using UnityEngine;

public class TowerBackground : MonoBehaviour
{
	public Sprite[] backgrounds;

	public ParticleSystem liquidParticles;

	private ParticleSystem crystalballParticles;

	private Animator cauldronFire;

	private Transform crystalball;

	private float towerCauldronOffsetX = 34f;

	private float towerCauldronOffsetY = 24f;

	private Vector3 towerCauldronCenterPosition = new Vector3(5f, 12f, -3f);

	private float towerCauldronFireDuration = 1f;

	public enum TowerRoom
	{
		Warlock,
		Dress,
		Spellbook
	}

	/// <summary>
	/// Takes the background from the "tower" cache group and configures it for the room, so the
	/// caller receives a ready component.
	/// </summary>
	public static TowerBackground Init(TowerRoom room)
	{
		GameObject fromCache = CacheManager.GetThis().GetFromCache("tower_background", "tower");
		TowerBackground component = fromCache.GetComponent<TowerBackground>();
		component.InitTowerRoom(room);
		return component;
	}

	/// <summary>
	/// Sprites are picked by room order (Warlock 0, Dress 1, Spellbook 2), so the backgrounds array
	/// needs at least three entries; any other room value leaves the sprite null.
	/// </summary>
	public void InitTowerRoom(TowerRoom room)
	{
		Sprite sprite = null;
		switch (room)
		{
		case TowerRoom.Warlock:
			sprite = backgrounds[0];
			break;
		case TowerRoom.Dress:
			sprite = backgrounds[1];
			break;
		case TowerRoom.Spellbook:
			sprite = backgrounds[2];
			break;
		}
		GetComponent<SpriteRenderer>().sprite = sprite;
		// Both particle references are cleared first, so a reused cached object keeps none from an
		// earlier setup unless the Spellbook branch sets them again.
		liquidParticles = null;
		crystalballParticles = null;
		cauldronFire = base.transform.Find("effects/cauldron_fire").GetComponent<Animator>();
		if (room == TowerRoom.Spellbook)
		{
			base.transform.Find("effects/caldron_liquid").gameObject.SetActive(true);
			cauldronFire = base.transform.Find("effects/cauldron_fire").GetComponent<Animator>();
			StartFireAnimation();
			GameObject fromCache = CacheManager.GetThis().GetFromCache("cauldron_bubbles", "particles");
			fromCache.SetActive(true);
			fromCache.transform.parent = base.transform.Find("effects");
			liquidParticles = fromCache.GetComponent<ParticleSystem>();
			crystalball = base.transform.Find("crystalball");
			crystalball.gameObject.SetActive(true);
			GameObject fromCache2 = CacheManager.GetThis().GetFromCache("crystalball", "particles");
			fromCache2.SetActive(true);
			fromCache2.transform.parent = base.transform.Find("effects");
			// The crystal ball particles are placed at a fixed world position, not one relative to
			// the effects parent.
			fromCache2.transform.position = new Vector3(5f, -355f, -33f);
			crystalballParticles = fromCache2.GetComponent<ParticleSystem>();
		}
	}

	private void StartFireAnimation()
	{
		cauldronFire.Play("fade");
	}

	/// <summary>
	/// Switches the fire animator to its "none" state and fades the cauldron liquid to alpha 0 over
	/// 0.05 seconds, using a coroutine on this object.
	/// </summary>
	private void StopFireAnimation()
	{
		cauldronFire.Play("none");
		StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("effects/caldron_liquid"), 0.05f, 0f));
	}

	public void PrepareTransitionExit()
	{
		StopFireAnimation();
		liquidParticles.gameObject.SetActive(false);
	}

	public void PrepareTransitionEnter()
	{
		StartFireAnimation();
		liquidParticles.gameObject.SetActive(true);
	}
}
