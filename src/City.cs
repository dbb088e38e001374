/*
 * Represents one selectable city node on the map. It is built from the cache with its stage, type,
 * requisites, status and medal, then keeps its visuals (rotating rings, selector arrow, cleared
 * badge with medal, tint) in step with that data. Status changes go through SetStatus, SetClosed
 * and SetMedal, which redraw and then push the status, closed flag and medal into PlayerData
 * through UpdatePlayerData. The map sets the witch's relation to each city with MakeCurrent,
 * MakeNeighbour and MakeNotNeighbour, and each of these redraws only when the relation changes.
 * UnlockAnimation plays the reveal sequence and reports back with SendMessage, while
 * UnmetRequisites and Requisites decide what the player still needs to enter the city.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class City : MonoBehaviour {

	public enum Status {
		Locked = 0,
		Unlocked = 4,
		Cleared = 10
	};
	
	public enum Type {
		Normal = 0,
		ChangeMap,
		Boss,
		Arcade,
		Pairs,
		Time,
		Puzzle,
		Bomb,
		Portal
	};
	
	public enum WitchToCityStatus {
		kCityCurrent = 0,
		kCityNeighbour,
		kCityNotNeighbour
	};
	
	private int zMapCities = -14;
	/// <summary>
	/// Z depth given to each firework burst in AddUnlockCityParticle, applied after the burst is
	/// parented to this city.
	/// </summary>
	private int zMapParticles = -90;
	/// <summary>
	/// Gap in seconds between the three firework bursts started by AddUnlockCityParticles.
	/// </summary>
	private float unlockCityFireworksDelay = 0.5f;
	
	public bool closed;
	public ArrayList items;
	public AudioClip SFX_city_unlock;
	
	public List<string> requisites = new List<string>();
	
	public string name;
	/// <summary>
	/// Ring sprites looked up by child path in InitWithName; each ring gets its own random spin
	/// angle.
	/// </summary>
	Transform innerCircle;
	Transform outerCircle;
	Transform arrowCircle;
	/// <summary>
	/// The city_cleared badge. It is looked up again on every UpdateMedalSprite call and tinted by
	/// IsThundering, so UpdateMedalSprite must have run before IsThundering.
	/// </summary>
	Transform cleared;
	/// <summary>
	/// Selector arrow, shown only while the city is a neighbour of the witch.
	/// </summary>
	Transform arrow;
	
	/// <summary>
	/// Witch's relation to this city. InitWithName starts it at kCityNotNeighbour, and after that
	/// only the Make methods change it.
	/// </summary>
	public WitchToCityStatus witchToCityStatus;
	
	public string stage;
	public Type type;
	public string boss;
	public string unlockWarlock;
	public Vector2 shopPosition;
	private Vector2 manuelPosition;
	public bool manuelFlipX;
	public Hashtable mapItems;
	public Status status;
	private Config.MedalType medal;
	
	/// <summary>
	/// Local position reapplied to the badge on each medal redraw, one unit toward negative z from
	/// the city.
	/// </summary>
	private Vector3 clearedPosition = new Vector3(0,0, -1);
	/// <summary>
	/// Names of adjacent cities; null after InitWithName until SetNeighbours supplies the list.
	/// </summary>
	public List<string> neighbours;
	
	MapLayer mapLayer;

	public ShopButton shopButton;
	
	 
	/// <summary>
	/// Takes a pooled City object from the cache instead of instantiating one, initialises it
	/// against the MapLayer singleton and parents it there, so the caller receives a city that is
	/// already set up and placed.
	/// </summary>
	public static City CreateCity(string nameIn, string stageIn, string typeIn, string bossIn, string unlockWarlockIn, ArrayList itemsIn, 
	                                    List<string> requisitesIn, Vector2 shopPositionIn, Vector2 manuelPositionIn, bool manuelFlipXIn, 
	                                    Hashtable mapItemsIn, Status statusIn, bool closedIn, Config.MedalType _medal)
	{
		City city = CacheManager.GetThis().GetFromCache("City", "Map").GetComponent<City>();
		city.InitWithName(nameIn, MapLayer.GetThis(), stageIn, typeIn, bossIn, unlockWarlockIn, itemsIn, requisitesIn, 
		              				shopPositionIn, manuelPositionIn, manuelFlipXIn, mapItemsIn, statusIn, closedIn, _medal);
		
		city.transform.parent = MapLayer.GetThis().transform;
		return city;
	}


	/// <summary>
	/// Matches the type name exactly and case-sensitively. Null, empty, "Normal" or any unknown
	/// string falls through to Normal; for example, "boss" yields Normal.
	/// </summary>
	public static Type TypeForString(string _type)
	{
		if(!string.IsNullOrEmpty (_type))
		{
			if(_type == "ChangeMap")
				return Type.ChangeMap;
			if(_type == "Arcade")
			{
				return Type.Arcade;
			}
			if(_type == "Boss")
				return Type.Boss;
			if(_type == "Pairs")
				return Type.Pairs;
			if(_type == "Time")
				return Type.Time;
			if(_type == "Puzzle")
				return Type.Puzzle;
			if(_type == "Bomb")
				return Type.Bomb;
			if(_type == "Portal")
				return Type.Portal;
		}
		return Type.Normal;
	}
	
	
	/// <summary>
	/// Data fields are copied first because SetTypeForString, UpdateMedalSprite and UpdateSprite
	/// read type, status and medal. The child transforms must also be looked up before those
	/// redraws use them.
	/// </summary>
	public void InitWithName(string _name, MapLayer _mapLayer, string _stage, string _type, string _boss, string unlockedWarlock, ArrayList _items, 
	                         List<string> _requisites, Vector2 _shopPosition, Vector2 _manuelPosition, bool manuelFlipX, Hashtable _mapItems, Status _status,
	                         bool _closed, Config.MedalType _medal)
	{
		name = _name;
		mapLayer = _mapLayer;
		stage = _stage;
		boss = _boss;
		unlockWarlock = unlockedWarlock;
		items = _items;
		requisites = _requisites;
		shopPosition = _shopPosition;
		manuelPosition = _manuelPosition;
		this.manuelFlipX = manuelFlipX;
		mapItems = _mapItems;
		status = _status;
		closed = _closed;
		medal = _medal;
		
		SetTypeForString(_type);
		
		innerCircle = transform.Find("button/image");
		outerCircle = transform.Find("button/outer");
		arrow = transform.Find("city_selector_arrow");
		arrowCircle = transform.Find("arrow_circle"); 
		
		// ChangeMap cities show the travel ring, and Portal cities show the final-city ring at 1.2
		// scale; other types keep the default arrow circle.
		if(type == Type.ChangeMap)
		{
			arrowCircle.Find("city_travel").gameObject.SetActive(true);
		}
		else if(type == Type.Portal)
		{
			arrowCircle.Find("final_city_circle").gameObject.SetActive(true);
			arrowCircle.localScale = new Vector3(1.2f, 1.2f, 1f);
		}
		
		// Random starting angles keep the rotating rings of different cities out of phase.
		if(arrowCircle != null)
			arrowCircle.transform.eulerAngles = new Vector3(0, 0, Random.Range(0,360));  
		innerCircle.transform.eulerAngles = new Vector3(0, 0, Random.Range(0,360)); 	
		outerCircle.transform.eulerAngles = new Vector3(0, 0, Random.Range(0,360));
		
			
		UpdateMedalSprite();
		
		witchToCityStatus = WitchToCityStatus.kCityNotNeighbour;
		
		// With status Locked this deactivates the object, which hides the city until Unlock is
		// called.
		UpdateSprite();		
		neighbours = null;
	}


	/// <summary>
	/// Reads the stored medal for this city on the current map, redraws it, then writes the status,
	/// closed flag and that medal back, so PlayerData and this object agree.
	/// </summary>
	public void UpdatePlayerData()
	{
		medal = PlayerData.GetThis().MedalForCity(name, PlayerData.GetThis().currentMap);
		UpdateMedalSprite();
		
		PlayerData.GetThis().SetStatus(status, closed, medal, name, PlayerData.GetThis().currentMap);
	}
	
	/// <summary>
	/// Each Make method redraws only when the relation actually changes.
	/// </summary>
	public void MakeCurrent ()
	{
		if (witchToCityStatus != WitchToCityStatus.kCityCurrent) 
		{
			witchToCityStatus = WitchToCityStatus.kCityCurrent;
			UpdateSprite();
		}
	}
	
	public void MakeNotNeighbour ()
	{
		if (!(witchToCityStatus == WitchToCityStatus.kCityNotNeighbour)) 
		{
			witchToCityStatus = WitchToCityStatus.kCityNotNeighbour;
			UpdateSprite();
		}
		
	}
	
	public void MakeNeighbour()
	{
		if (!(witchToCityStatus == WitchToCityStatus.kCityNeighbour)) 
		{
			witchToCityStatus = WitchToCityStatus.kCityNeighbour;
			UpdateSprite();
		 }
	}
	
	/// <summary>
	/// An unchanged status is ignored; a real change redraws the city and persists it through
	/// UpdatePlayerData.
	/// </summary>
	private void SetStatus(Status newStatus)
	{
		//alterar status se for diferente do antigo
		if (newStatus != status)
		{
			status = newStatus;
			//atualizar o sprite
			
			UpdateSprite();
		
			UpdatePlayerData();
		 }	
	}
	
	/// <summary>
	/// Persists every time, even when the flag is unchanged.
	/// </summary>
	private void SetClosed(bool _closed)
	{
		closed = _closed;
		
		UpdatePlayerData();
	}
	
	private void SetMedal(Config.MedalType _medal)
	{
		medal = _medal;
		
		UpdateMedalSprite();
		
		UpdatePlayerData();
	}

	/// <summary>
	/// Rebuilds the cleared badge. It is visible only for Cleared cities that are not ChangeMap;
	/// old medal children are removed, and a cached medal sprite is attached when Config returns a
	/// frame name. The base badge sprite is hidden while a medal sits on top of it.
	/// </summary>
	private void UpdateMedalSprite()
	{
		string medalSprite = Config.GetThis().MedalSpriteFrameNameForType(medal, "_ingame");
		
		cleared = transform.Find("city_cleared");
		if(status == Status.Cleared && type != Type.ChangeMap)
		{
			cleared.gameObject.SetActive(true);
		}
		else
		{
			cleared.gameObject.SetActive(false);
		}
		
		//remove icons
		foreach(Transform child in cleared)
		{
			// Destroy is deferred until the end of the frame, so removing children inside this
			// loop does not disturb the iteration.
			if(child.name == "medal")
				GameObject.Destroy(child.gameObject);
		}
		
		if(!string.IsNullOrEmpty(medalSprite))
		{
			Transform medalObj = CacheManager.GetThis().GetFromCache(medalSprite, "messages").transform;
			
			medalObj.name = "medal";
			medalObj.parent = cleared;
			medalObj.localScale = Vector3.one;
			medalObj.localPosition = Vector3.zero;
			cleared.GetComponent<SpriteRenderer>().enabled = false;
		}
		else
		{
			cleared.GetComponent<SpriteRenderer>().enabled = true;
		}
		
		cleared.localPosition = clearedPosition;
		cleared.localScale = new Vector3(0.6f, 0.6f, 1.0f);
		
		// Boss badges get a pink tint and Pairs badges a lavender one, the same colours
		// IsThundering restores after thunder; the duration argument here is 0.
		if(type == Type.Boss)
		{
			CacheManager.GetThis().StartCoroutine(TintTo.GetThis().Run(cleared, 0, new Color(1f, 0.753f, 0.753f), true, false));
		}
		else if (type == Type.Pairs)
		{
			CacheManager.GetThis().StartCoroutine(TintTo.GetThis().Run(cleared, 0, new Color(0.7059f, 0.6589f, 1f), true, false));
		}
		else
		{
			CacheManager.GetThis().StartCoroutine(TintTo.GetThis().Run(cleared, 0, Color.white, true, false));
		}
		
	}
	
	/// <summary>
	/// Redraws once the component starts, which again hides a city that is still Locked.
	/// </summary>
	void Start()
	{
		UpdateSprite();
	}
	
	public void SetNeighbours(List<string> neighboursIn)
	{
		neighbours = neighboursIn;
	}
	
	public Type GetCityType()
	{
		return type;
	}
	
	/// <summary>
	/// Locked cities, and ones already inactive, are hidden and skipped, so only Unlock, which
	/// reactivates the object first, brings a city back. Otherwise the rotate animation restarts,
	/// and the arrow and badge follow the witch relation.
	/// </summary>
	public void UpdateSprite()
	{
		if(status == Status.Locked || gameObject.activeSelf == false)
		{ 
			gameObject.SetActive(false);
			return;
		}
		
		GetComponent<Animator>().Play("rotate");
		
		gameObject.SetActive(true);
		
		if(witchToCityStatus == WitchToCityStatus.kCityNeighbour)
		{	
			arrow.gameObject.SetActive(true);
		}
		
		// The current city hides its arrow and shows the badge without rebuilding the medal; every
		// other city rebuilds it through UpdateMedalSprite.
		if(witchToCityStatus == WitchToCityStatus.kCityCurrent)
		{
			if (arrow != null)
			{
				arrow.gameObject.SetActive(false);
			}
		
			if(status == Status.Cleared && type != Type.ChangeMap)
			{
				cleared.gameObject.SetActive(true);
			}
		}
		else
		{
			UpdateMedalSprite();
			
			if(witchToCityStatus == WitchToCityStatus.kCityNeighbour)
			{
				arrow.gameObject.SetActive(true);
			}
			else if(witchToCityStatus == WitchToCityStatus.kCityNotNeighbour)
			{
				arrow.gameObject.SetActive(false);
			}
		}
	}
	
	public void CleanArrow()
	{
		arrow.gameObject.SetActive(false);
	}
	
	
	
	/// <summary>
	/// Reveal sequence: hide by fading and scaling to 0, wait 0.5 s, then play the sound and
	/// fireworks. After a further 0.1 s it starts three bursts, fades in over 0.6 s and scales to
	/// 1.2, 0.9 and 1 over 0.45 s in total. It then waits 1 s and calls endSelector on endTarget
	/// with SendMessage, which needs a receiver with that method name.
	/// </summary>
	public IEnumerator UnlockAnimation (GameObject endTarget, string endSelector)
	{
		StartCoroutine(FadeTo.GetThis().Run(transform, 0, 0));
		StartCoroutine(ScaleTo.GetThis().Run(transform, 0, 0));
		yield return new WaitForSeconds(0.5f);
		
		AudioManager.PlaySound(SFX_city_unlock, false, "SFX");
		
		GameObject fireworks = CacheManager.GetThis().GetFromCache("city_unlock", "particles");
		// The burst is removed 2 s later through DelayDestroy; z -1 places it just off the city's
		// plane.
		DelayDestroy.Run(fireworks, 2.0f);
		fireworks.transform.parent = transform;
		fireworks.transform.localPosition = new Vector3(0, 0, -1);
		
		
		yield return new WaitForSeconds(0.1f);
		
		StartCoroutine(AddUnlockCityParticles());
		
		StartCoroutine(FadeTo.GetThis().Run(transform, 0.6f, 1.0f));
		
		// Each scale step is awaited, so the overshoot to 1.2, the undershoot to 0.9 and the
		// settle at 1 run one after another.
		yield return StartCoroutine(ScaleTo.GetThis().Run(transform, 0.2f, 1.2f));
		yield return StartCoroutine(ScaleTo.GetThis().Run(transform, 0.15f, 0.9f));
		yield return StartCoroutine(ScaleTo.GetThis().Run(transform, 0.1f, 1));
		
		yield return new WaitForSeconds(1.0f);
		
		endTarget.SendMessage(endSelector);
	}
	
	/// <summary>
	/// Starts three bursts numbered 1 to 3, at 0, 0.5 and 1 s after this coroutine begins.
	/// </summary>
	IEnumerator AddUnlockCityParticles()
	{
		for(var i = 0; i < 3; i++)
		{
			AddUnlockCityParticle(i + 1);
			yield return new WaitForSeconds(unlockCityFireworksDelay);
		}
	}
	
	void AddUnlockCityParticle(int number) 
	{
		GameObject systemNew = CacheManager.GetThis().GetFromCache("city_unlock_fireworks", "particles");
		int x;
		int y;
		// Only the default case exists, so every burst number gets a random integer offset from
		// -100 to 99 on each axis.
		switch(number)
		{
			default:
				x = Random.Range(-100, 100);
				y = Random.Range(-100, 100);
			break;
		}
		
		systemNew.transform.parent = this.transform;
		systemNew.transform.localPosition = new Vector3(x, y);
		PositionUtilities.SetZ(systemNew.transform, zMapParticles, false);
		AudioManager.PlaySound(SFX_city_unlock, false, "SFX");
		DelayDestroy.Run(systemNew, 2.0f);
	} 
	
	/// <summary>
	/// Clears the flag only when it is set, so an open city is not persisted again.
	/// </summary>
	public void Open()
	{
		if(closed == true)
		{
			SetClosed(false);
		}
	}
	
	/// <summary>
	/// Pairs cities close again when cleared. The closed flag is persisted before the status, and
	/// SetStatus persists once more only if the city was not already Cleared.
	/// </summary>
	public void Clear()
	{
		if(type == Type.Pairs)
		{
			SetClosed(true);
		}
		SetStatus(Status.Cleared);
	}
	
	/// <summary>
	/// Counts requisites the player has not bought. The two transport requisites also count as met
	/// when the mount is Dragon: for ["Token01", "TransportEpicDragon"], with only Token01 bought
	/// and a Dragon mount, the result is 0. A null or empty list gives 0.
	/// </summary>
	public int UnmetRequisites()
	{
		var requisitesMissing = 0;
		
		if(requisites != null && requisites.Count > 0)
		{
			requisitesMissing = requisites.Count;
			
			foreach(string requisite in requisites) 
			{
				if(PlayerData.GetThis().BoughtItem(requisite) == true)
				{
					--requisitesMissing;
				}
				else
				{
					if((requisite == "TransportBrightEyedTiger"
						|| requisite == "TransportEpicDragon")
						&& PlayerData.GetThis().mount == WitchMap.Mount.Dragon)
					{
						--requisitesMissing;
					}
				}
			}
		}
		return requisitesMissing;
	}
	
	public void SetTypeForString(string _type)
	{
		type = TypeForString(_type);
	}
	
	/// <summary>
	/// A cleared and closed Pairs city returns a single Token01 in place of its configured list;
	/// otherwise the stored list is returned as it is, which may be null.
	/// </summary>
	public List<string> Requisites()
	{
		if(type == Type.Pairs && status == Status.Cleared && closed)
		{
			List<string> requisites = new List<string>();
			requisites.Add("Token01");
			return requisites;
		}
		
		return requisites;
	}
	
	/// <summary>
	/// Reactivates the object first so UpdateSprite does not bail out on an inactive city. A Locked
	/// city with requisites becomes closed as well as Unlocked, and SetStatus persists both; an
	/// already unlocked city is only reactivated.
	/// </summary>
	public void Unlock()
	{
		if(gameObject.activeSelf == false)
			gameObject.SetActive(true);
		
		if(status == Status.Locked)
		{
			if(requisites != null && requisites.Count > 0)
			{
				closed = true;
			}
			SetStatus(Status.Unlocked);
		}
	}

	public string MapName ()
	{
		return this.mapLayer.name;
	}
	
	/// <summary>
	/// Thunder darkens the badge to grey and plays to_black. Otherwise the badge returns to the
	/// type tint used by UpdateMedalSprite and to_normal plays. Both tints fade over
	/// Rain.rainThunderFadeInDuration.
	/// </summary>
	public void IsThundering(bool thundering)
	{
		Color color; 
		Color fromColor;
		
		if(thundering == true)
		{
			color = new Color(0.1255f, 0.1255f, 0.1255f);
			fromColor = new Color(0.1255f, 0.1255f, 0.1255f);
			
			GetComponent<Animator>().Play("to_black");
		}
		else
		{
			fromColor = new Color(1f, 1f, 1f);
			
			if(type == Type.Boss)
			{
				color = new Color(1f, 0.753f, 0.753f);
			}
			else if(type == Type.Pairs)
			{
				color = new Color(0.7059f, 0.6589f, 1f);
			}
			else
			{
				color = new Color(1f, 1f, 1f);
			}
			
			GetComponent<Animator>().Play("to_normal");
		}
		
		CacheManager.GetThis().StartCoroutine(TintTo.GetThis().Run(cleared, Rain.rainThunderFadeInDuration, color, true, false));

	}
	
}
