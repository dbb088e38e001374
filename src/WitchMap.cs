/*
 * Controls the witch on the world map. Init reads mount, dress, equipped item, pet and facing from
 * PlayerData, builds the matching character sprite from the cache, and starts the idle animation.
 * Walking and idling switch the animator, a looping bob of the carried item and the pet's follow
 * behaviour, while Update plays a step sound at a fixed interval only during walking. Changing
 * dress or mount rebuilds sprite, item and pet, returns to idle and refreshes the current city's
 * sprite. Facing is written back to PlayerData and shown by flipping the root's x scale.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WitchMap : MonoBehaviour {
	public enum Orientation{
		Right = 0,
		Left = 1,
	}
	public enum Status{
		Idle = 0,
		Walking = 1,
	}

	const bool witchMapOrientationLeft = false;
	const bool witchMapOrientationRight = true;

	public AudioClip SFX_witch_walk;
	public AudioClip SFX_dragon_walk;
	public AudioClip SFX_tiger_walk;
	
	public Sprite gold_key;
	public Sprite sapphire_key;
	public Sprite wood_key;
	public Sprite titanium_key;
	public Sprite ice_key;
	public Sprite star_key;
	
	// Walking speed
	float witchMapMoveSpeed = 300.0f;
	float witchMapTigerMoveSpeed = 400.0f;
	float witchMapDragonMoveSpeed = 700.0f;

	// Sounds
	AudioClip walkSound;
	
	// Frame intervals
	float witchMapWalkSoundInterval = 0.3f;
	float witchMapIdleFrameInterval = 0.3f;
	float witchMapWalkFrameInterval = 0.15f;

	// ¿Witch Orientation?
	bool witchMapOrientation;
	
	public WitchMap.Status status;
	public WitchMap.Orientation orientation;
	/// <summary>
	/// Set from the mount in LoadMount: 300 on foot, 400 on the tiger, 700 on the dragon.
	/// </summary>
	public float mapMoveSpeed;
	float elapsedTime;
	
	public enum Mount{
		None = 0,
		Tiger = 1,
		Dragon = 2,
	}
	public Mount mount;
	int mountHeight;
	
	public Dress.Type dress;
	
	/// <summary>
	/// Base offset of the carried item. actualEquippedItemSpritePosition holds this value plus any
	/// mount shift applied by ExtraPetDistance.
	/// </summary>
	Vector3 equippedItemSpritePosition = new Vector3(-75, 40, -1);
	Vector3 actualEquippedItemSpritePosition;
	
	public Transform equippedItemSprite; 
	
	PetMap petSprite;

	public Transform witch;
	
	Animator anim;
	Animator animPet;
	
	public TowerButton towerButton;
	
	MapLayer mapLayer;
	
	public string equippedItem;
	
	
	/// <summary>
	/// Order matters in this method. actualEquippedItemSpritePosition must be set before
	/// LoadEquippedItem uses it. The witch child must be found before LoadMount so that LoadMount
	/// destroys and replaces it. LoadMount also swaps anim to the new child's Animator, so the one
	/// read here is replaced.
	/// </summary>
	public void Init(MapLayer mapLayerIn){
		actualEquippedItemSpritePosition = equippedItemSpritePosition;

		mapLayer = mapLayerIn;
		anim = GetComponent<Animator>();
		
		mapMoveSpeed = witchMapMoveSpeed;

		mount = PlayerData.GetThis().mount;
		dress = PlayerData.GetThis().dress;

		witch = transform.Find("witch");

		equippedItem = PlayerData.GetThis().equippedItem;
		
		mountHeight = 0;

		walkSound = SFX_witch_walk;
		
		status = Status.Idle;
		elapsedTime = 0;

		equippedItemSprite = transform.Find("equipped_item");

		LoadMount(mount, dress);

		LoadEquippedItem(equippedItem);

		DoIdleAnimation();
		
		orientation = PlayerData.GetThis().witchMapOrientation;

		UpdateOrientation(orientation);
		
		SetPet(PlayerData.GetThis().pet);
	}

	/// <summary>
	/// The timer only counts while walking. With a 0.3 s interval and DoWalkAnimation seeding the
	/// timer at 0.15, the first step sound comes about 0.15 s after walking starts, then one
	/// follows every 0.3 s.
	/// </summary>
	void Update () {
		if(status == Status.Walking){
			elapsedTime += Time.deltaTime;
			
			if(elapsedTime > witchMapWalkSoundInterval){
				AudioManager.PlaySound(walkSound, false, "SFX");
				elapsedTime = 0;
			}
		}else{
			elapsedTime = 0;
		}
		
	}

	/// <summary>
	/// A target to the right of the witch gives Left, which sets the root x scale to -1. LoadMount
	/// gives the witch child an x scale of -1, so the two scales multiply. Example: a target at x
	/// 500 with the witch at x 200 gives Left.
	/// </summary>
	public void UpdateOrientation(Vector3 position){
		if(position.x > transform.position.x){
			UpdateOrientation(Orientation.Left);
		}else{
			UpdateOrientation(Orientation.Right);
		}
	}

	void UpdateOrientation(Orientation orientationIn){
		orientation = orientationIn;

		PlayerData.GetThis().witchMapOrientation = orientation;
		
		float scale = (orientation == Orientation.Right) ? 1 : -1;
		transform.localScale = new Vector3 (scale, 1, 1);
		
		if(petSprite != null){
			petSprite.UpdateOrientation(orientationIn);
		}
		
	}
	
	/// <summary>
	/// The exact comparison works because UpdateOrientation writes exactly 1 or -1.
	/// </summary>
	Orientation WitchOrientation(){
		if(transform.localScale.x == 1){
			return Orientation.Right;
		}else{
			return Orientation.Left;
		}
	}

	//==============================================

	public void DoIdleAnimation(){
		status = Status.Idle;
		
		// Stops the running item bob before resetting its position, so the old loop can't shift it
		// further; the pet's walk to its idle point starts after, so it is not stopped with it.
		StopAllCoroutines();

		if(petSprite != null){
			petSprite.Idle();
			StartCoroutine(petSprite.EndFollowingWitch());
		}
		
		if(anim != null){
			anim.Play("idle");
		}
		
		if(towerButton != null){
			towerButton.EndFollowingWitch();
		}
		
		equippedItemSprite.localPosition = actualEquippedItemSpritePosition;
		StartCoroutine("DoEquippedItemIdleAnimation");
	}
	
	/// <summary>
	/// Each MoveBy has zero duration, so the item jumps 2 units down and back up every 0.3 s, with
	/// no net drift per cycle.
	/// </summary>
	IEnumerator DoEquippedItemIdleAnimation(){
		while(true){
			yield return new WaitForSeconds(witchMapIdleFrameInterval);
			yield return StartCoroutine(MoveBy.Run(equippedItemSprite, 0, new Vector3(0, -2, 0)));
			yield return new WaitForSeconds(witchMapIdleFrameInterval);
			yield return StartCoroutine(MoveBy.Run(equippedItemSprite, 0, new Vector3(0, 2, 0)));
		}
	}

	/// <summary>
	/// The same loop at twice the amplitude and half the interval: 4 units every 0.15 s.
	/// </summary>
	IEnumerator DoEquippedItemWalkAnimation(){
		while(true){
			yield return new WaitForSeconds(witchMapWalkFrameInterval);
			yield return StartCoroutine(MoveBy.Run(equippedItemSprite, 0, new Vector3(0, -4, 0)));
			yield return new WaitForSeconds(witchMapWalkFrameInterval);
			yield return StartCoroutine(MoveBy.Run(equippedItemSprite, 0, new Vector3(0, 4, 0)));
		}
	}


	/// <summary>
	/// StopAllCoroutines ends the idle bob before the position reset. Y is then set from the base
	/// position, 40 + 4 = 44, so the -4/+4 loop swings between 44 and 40.
	/// </summary>
	public void DoWalkAnimation(){
		status = Status.Walking;
		elapsedTime = witchMapWalkFrameInterval;
		
		if(petSprite != null){
			petSprite.Idle();
		}
		
		if(anim != null){
			anim.Play("walk");
		}
		
		if(petSprite != null){
			petSprite.Walk();
		}

		StopAllCoroutines();
		equippedItemSprite.localPosition = actualEquippedItemSpritePosition;
		PositionUtilities.SetY(equippedItemSprite, equippedItemSpritePosition.y + 4);
		StartCoroutine("DoEquippedItemWalkAnimation");
	}

	void DoEquippedWalkAnimation(){
	}

	//==============================================

	void LoadMount(Mount mount, Dress.Type dress){
		string mapElementString;

		switch(mount){
			case Mount.Dragon:
				walkSound = SFX_dragon_walk;
				mapMoveSpeed = witchMapDragonMoveSpeed;
				mountHeight = 16;
				
				switch(dress){
					case Dress.Type.Red:
						mapElementString = "witch_dragon_map_red";
						break;
					case Dress.Type.Yellow:
						mapElementString = "witch_dragon_map_yellow";
						break;
					case Dress.Type.Green:
						mapElementString = "witch_dragon_map_green";
						break;
					case Dress.Type.Default:
						mapElementString = "witch_dragon_map";
						break;
					default:
						mapElementString = "witch_dragon_map";
						break;
				}
				break;
			case Mount.Tiger:
				walkSound = SFX_tiger_walk;
				mapMoveSpeed = witchMapTigerMoveSpeed;
				// Tiger and None drop the current witch from the Floating list before it is
				// destroyed below. The dragon instead starts a float and shadow effect on its new
				// sprite further down.
				Floating.GetThis().elements.Remove(witch);
				mountHeight = -12;
				
				switch(dress){
					case Dress.Type.Red:
						mapElementString = "witch_tiger_map_red";
						break;
					case Dress.Type.Yellow:
						mapElementString = "witch_tiger_map_yellow";
						break;
					case Dress.Type.Green:
						mapElementString = "witch_tiger_map_green";
						break;
					case Dress.Type.Default:
						mapElementString = "witch_tiger_map";
						break;
					default:
						mapElementString = "witch_tiger_map";
						break;
				}
				break;
			case Mount.None:
			default:
				walkSound = SFX_witch_walk;
				mapMoveSpeed = witchMapMoveSpeed;
				Floating.GetThis().elements.Remove(witch);
				
				mountHeight = 5;
				
				switch(dress){
					case Dress.Type.Red:
						mapElementString = "witch_map_red";
						break;
					case Dress.Type.Yellow:
						mapElementString = "witch_map_yellow";
						break;
					case Dress.Type.Green:
						mapElementString = "witch_map_green";
						break;
					default:
						mapElementString = "witch_map";
						break;
				}
			break;
		}
		
		if(witch != null){
			Destroy(witch.gameObject);
		}
		
		// The prefab is renamed "witch" so transform.Find("witch") finds it. Its x scale of -1 is
		// combined with the root's orientation scale.
		witch = CacheManager.GetThis().GetFromCache(mapElementString, "Map").transform;
		witch.name = "witch";
		witch.parent = transform;
		
		witch.localPosition = new Vector3(0, 0, -1);
		witch.localScale = new Vector3(-1, 1, 1);
		
		anim = witch.GetComponent<Animator>();
		
		if(mount == Mount.Dragon){
			witch.Find("enemy_shadow").GetComponent<SpriteRenderer>().color = new Color(1,1,1,0.75f);
			CacheManager.GetThis().StartCoroutine(Floating.GetThis().Run(witch, witch.Find("enemy_shadow"), 0.2f, 10, 5, 0.25f));
		}

		// Reloads the pet, so the pet is rebuilt on every mount or dress change as well as in
		// Init.
		SetPet(PlayerData.GetThis().pet);
	}
	
	/// <summary>
	/// An empty name leaves the item sprite exactly as it was. An unrecognised name activates the
	/// sprite but keeps whatever sprite it held. The item is then placed at the mount-adjusted
	/// offset and turned -90 degrees.
	/// </summary>
	public void LoadEquippedItem(string equippedItem){
		if(equippedItem == string.Empty){
			return;
		}
		
		equippedItemSprite.gameObject.SetActive(true);

		switch(equippedItem){
			case "KeyGold":
				equippedItemSprite.GetComponent<SpriteRenderer>().sprite = gold_key;
				break;
			case "KeySapphire":
				equippedItemSprite.GetComponent<SpriteRenderer>().sprite = sapphire_key;
				break;
			case "KeyWood":
				equippedItemSprite.GetComponent<SpriteRenderer>().sprite = wood_key;
				break;
			case "KeyTitanium":
				equippedItemSprite.GetComponent<SpriteRenderer>().sprite = titanium_key;
				break;
			case "KeyIce":
				equippedItemSprite.GetComponent<SpriteRenderer>().sprite = ice_key;
				break;
			case "KeyStar":
				equippedItemSprite.GetComponent<SpriteRenderer>().sprite = star_key;
				break;
		}
		
		equippedItemSprite.localPosition = actualEquippedItemSpritePosition;
		equippedItemSprite.eulerAngles = new Vector3(0, 0, -90);
	}

	/// <summary>
	/// LoadMount replaces the animator, so DoIdleAnimation must come after it to play idle on the
	/// new sprite.
	/// </summary>
	public void SetDress(Dress.Type dressIn){
		dress = dressIn;

		LoadMount(mount, dress);
		LoadEquippedItem(equippedItem);
		DoIdleAnimation();
		
		mapLayer.currentCity.UpdateSprite();
	}
	
	public void SetMount(Mount mountIn){
		mount = mountIn;

		LoadMount(mount, dress);
		LoadEquippedItem(equippedItem);
		DoIdleAnimation();
				
		mapLayer.currentCity.UpdateSprite();
	}

	void SetEquippedItem(string equippedItemIn){
		equippedItem = equippedItemIn;

		LoadEquippedItem(equippedItemIn);
		DoIdleAnimation();
	}

	//==============================================

	public void Move(){
		if(status == Status.Walking){
			towerButton.FollowWitch();
						
			if(petSprite != null){
				petSprite.FollowWitch();
			}
		}
	}

	//==============================================
	public int ExtraPetDistance(){
		int petDistance = 0;
		
		actualEquippedItemSpritePosition = equippedItemSpritePosition;
				
		if(mount == Mount.Tiger){
			petDistance = 8;
			actualEquippedItemSpritePosition = equippedItemSpritePosition + new Vector3(-10, 5, 0);
		}else if(mount == Mount.Dragon){
			petDistance = 18;
			actualEquippedItemSpritePosition = equippedItemSpritePosition + new Vector3(-50, 15, 0);
		}
		
		equippedItemSprite.localPosition = actualEquippedItemSpritePosition;

		return petDistance;
	}
	
	/// <summary>
	/// Adds 26 when a pet exists. Example: dragon with a pet gives 18 + 26 = 44. Because it calls
	/// ExtraPetDistance, it also moves the item.
	/// </summary>
	public int ExtraTowerDistance(){
		int towerExtraDistanceShift = ExtraPetDistance();
		
		if(petSprite != null){
			towerExtraDistanceShift += 26;
		}

		return towerExtraDistanceShift;
	}
	
	/// <summary>
	/// Offsets per mount: tiger (120,0), dragon (150,-80), none (120,-50), all at z -1.
	/// </summary>
	Vector3 PetDistance(){
		Vector3 petDistance = Vector3.zero;
		
		if(mount == Mount.Tiger){
			petDistance = new Vector3(120, 0, -1);
		}else if(mount == Mount.Dragon){
			petDistance = new Vector3(150, -80, -1);
		}else{
			petDistance = new Vector3(120, -50, -1);
		}
		
		return petDistance;
	}
	
	//====================================
	void LoadPet(Pet.Type petType){
		if(petSprite != null){		
			mapLayer.mapElements.Remove(petSprite.transform);
			DelayDestroy.Run(petSprite.gameObject, 0);
		}
		
		if(petType != Pet.Type.None){
			petSprite = PetMap.Init(petType, this);
			petSprite.transform.parent = mapLayer.transform;
			PositionUtilities.SetZ(petSprite.transform, (transform.position.z + 1));
			mapLayer.mapElements.Add(petSprite.transform);
		}
	}
	
	public void SetPet(Pet.Type petType){
		LoadPet(petType);
	}
}
