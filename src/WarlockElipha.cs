/*
 * Elipha's power fires shots one at a time. EliphaEnemyGridDestruction destroys a random selected
 * enemy, and that enemy's coroutine calls DidShoot back by name. When no shots remain, DidShoot
 * ends the turn through generalDidShoot. Otherwise it refreshes the counter and, once the grid
 * cascade settles, EliphaPrepareNextShoot hands control back to GameLayer.
 * EliphaCreateShotsIndicator must run before the indicator is shown or updated.
 */
using System;
using System.Linq;
using UnityEngine;

public class WarlockElipha: Warlock
{
	public static int kEliphaShadowDistance = 16;

	public AudioClip SFX_fire_elipha;

	Transform eliphaShotsIndicator_;

	public WarlockElipha()
	{
	}


	/// <summary>
	/// Binds the cached object's Animator and runs Init, so callers get a ready warlock.
	/// </summary>
	public static WarlockElipha Elipha()
	{
		GameObject Avatar = CacheManager.GetThis().GetFromCache("Elipha", "warlocks");
		WarlockElipha warlock = Avatar.GetComponent<WarlockElipha>();
		warlock.warlock_animation = Avatar.GetComponent<Animator>();
		warlock.Init();

		return warlock;
	}

	public override void Init()
	{
		InitWithSpritePlist("warlock2", "warlock2");

		type = Type.Elipha;
		shotsRemaining = 1;

		transform.Find("warlock").localPosition = Vector3.zero;
		transform.Find("elipha_shadow").localPosition = new Vector3(0, -125, -3);

		StartCoroutine(Floating.GetThis().Run(transform.Find("warlock"),transform.Find("elipha_shadow"), 0.2f, 5f, 10f, 0.1f));

		PostInit();
	}

	public override void DidShoot()
	{
		if(shotsRemaining == 0)
		{
			RemoveActiveEffects();
			base.generalDidShoot();
		}
		else
		{
			status = Status.Active;
			if(eliphaLbShotsRemaining_ == null)
			{eliphaLbShotsRemaining_ = eliphaShotsIndicator_.Find("text").GetComponent<TextMesh>();}
			eliphaLbShotsRemaining_.text = shotsRemaining.ToString();
			// The cascade calls EliphaPrepareNextShoot by name when it ends, so renaming that
			// method breaks this callback.
			GameLayer.GetThis().CheckCascadeWithEndTarget(gameObject,"EliphaPrepareNextShoot");
		}
	}

	void EliphaPrepareNextShoot()
	{
		// Both branches report a shot that is not the last one. When no enemy can be hit by
		// Elipha, the immune message is also shown and the selector disabled.
		if (EnemyGrid.GetThis().enemiesAvailableForWarlock(type))
		{
			GameLayer.GetThis().WarlockDidShootWithIsLastShoot(false);
		}
		else
		{
			createAllEnemiesImmuneMessage();
			GameLayer.GetThis().WarlockDidShootWithIsLastShoot(false);
			selector.Disable();
		}
	}

	protected override void EliphaCreateShotsIndicator()
	{
		if(eliphaShotsIndicator_==null)
		{
			eliphaShotsIndicator_ = transform.Find("plants_indicator");
			eliphaShotsIndicator_.gameObject.SetActive(false);
			TextUtilities.SetText(eliphaShotsIndicator_.Find("text"),string.Empty,false,0);
			if(isFlipped_)
			{
				eliphaShotsIndicator_.localScale = new Vector3(-1,1,1);
			}
		}
	}
	protected override void EliphaShowShotsIndicator()
	{
		eliphaShotsIndicator_.gameObject.SetActive(true);
		if(eliphaLbShotsRemaining_==null)
		{eliphaLbShotsRemaining_ = eliphaShotsIndicator_.Find("text").GetComponent<TextMesh>();}

		eliphaLbShotsRemaining_.text = shotsRemaining.ToString();
	}
	protected override void EliphaHideShotsIndicator()
	{
		if(eliphaShotsIndicator_!=null)
		{
			eliphaShotsIndicator_.gameObject.SetActive(false);
		}
	}
	protected override void EliphaEnemyGridDestruction()
	{
		selector.Disable();

		// Random.Range with int bounds excludes the maximum, so with 3 selected enemies the index
		// is 0, 1 or 2. At least one enemy must be selected.
		Enemy target = EnemyGrid.GetThis().selectedEnemies[UnityEngine.Random.Range(0,EnemyGrid.GetThis().selectedEnemies.Count)];
		if(target.status!=Enemy.Status.Dying)
		{
			AudioManager.PlaySound(SFX_fire_elipha,false,"SFX");
		}
		StartCoroutine(target.eliphaDestructionWithEndTarget(gameObject,"DidShoot"));
	}
}
