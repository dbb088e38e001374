/*
 * Shows one coloured dress sprite with its shadow, a cached particle effect and an idle floating
 * motion. Init must run first: it finds the image and shadow children, picks matching sprites,
 * attaches the particle object and starts floating. The pause and resume methods rely on the
 * transforms Init stores. Name and NameForType turn the stored or given colour into text keys and
 * return null for values they do not list.
 */
using UnityEngine;

public class Dress : MonoBehaviour
{
	public enum Type
	{
		Red,
		Yellow,
		Green,
		Default = 99
	}

	/// <summary>
	/// Equals the number of colour members; Default is not counted.
	/// </summary>
	public static int kDressAmount = 3;

	public Sprite[] dressSprites;

	public Sprite[] shadowSprites;

	public Type type;

	private bool isIdleAnimated;

	private ParticleSystem particles;

	private Transform image;

	private Transform shadow;

	/// <summary>
	/// Holds the transform of the particle object taken from the cache in Init; pause and resume
	/// stop and play the ParticleSystem on it.
	/// </summary>
	private Transform dress;

	public string Name()
	{
		switch (type)
		{
		case Type.Yellow:
			return "HatYellow";
		case Type.Red:
			return "HatRed";
		case Type.Green:
			return "HatGreen";
		default:
			return null;
		}
	}

	public string NameForType(Type dressType)
	{
		switch (dressType)
		{
		case Type.Yellow:
			return "Yellow";
		case Type.Red:
			return "Red";
		case Type.Green:
			return "Green";
		case Type.Default:
			return "Default";
		default:
			return null;
		}
	}

	public void Init(Type dressType)
	{
		image = base.transform.Find("image");
		shadow = base.transform.Find("shadow");
		switch (dressType)
		{
		case Type.Yellow:
			((Component)image).GetComponent<SpriteRenderer>().sprite = dressSprites[0];
			((Component)shadow).GetComponent<SpriteRenderer>().sprite = shadowSprites[0];
			break;
		case Type.Red:
			((Component)image).GetComponent<SpriteRenderer>().sprite = dressSprites[1];
			((Component)shadow).GetComponent<SpriteRenderer>().sprite = shadowSprites[1];
			break;
		case Type.Green:
			((Component)image).GetComponent<SpriteRenderer>().sprite = dressSprites[2];
			((Component)shadow).GetComponent<SpriteRenderer>().sprite = shadowSprites[2];
			break;
		}
		type = dressType;
		GameObject fromCache = CacheManager.GetThis().GetFromCache("dress_particle", "particles");
		dress = fromCache.transform;
		fromCache.transform.parent = image;
		fromCache.transform.localPosition = new Vector3(0f, 0f, 1f);
		DoIdleAnimation();
	}

	public void DoIdleAnimation()
	{
		// The float starts at most once per instance, and only while the object is active in the
		// hierarchy, because nothing in this class sets the flag back to false.
		if (((Component)this).gameObject.activeInHierarchy && !isIdleAnimated)
		{
			isIdleAnimated = true;
			image.localPosition = Vector3.zero;
			shadow.localPosition = new Vector3(0f, -150f, 1f);
			StartCoroutine(Floating.GetThis().Run(image, shadow, 0.2f, 10f, 5f, 0.05f));
		}
	}

	public void PauseSchedulerAndActions()
	{
		((Component)dress).GetComponent<ParticleSystem>().Stop();
		StopAllCoroutines();
	}

	public void ResumeSchedulerAndActions()
	{
		((Component)dress).GetComponent<ParticleSystem>().Play();
		// Resetting both positions gives the floating coroutine the same starting pose that
		// DoIdleAnimation uses.
		image.localPosition = Vector3.zero;
		shadow.localPosition = new Vector3(0f, -150f, 1f);
		StartCoroutine(Floating.GetThis().Run(image, shadow, 0.2f, 10f, 5f, 0.05f));
	}
}
