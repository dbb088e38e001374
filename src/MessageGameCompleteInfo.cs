/*
 * Fills and animates the end-of-battle info panel, made of four title/content label pairs found by
 * child name. InitSecretBonus shows a two-row summary at once. InitMessageGame fills all four rows
 * (gold, unused soda bottles, total, time), places a medal with particles, and reveals one row
 * every 0.9 s through NextLabelVisible, with the medal arriving on the fourth. Both Init methods
 * register touch and shoot-button listeners on the parent that route to TouchHandle. TouchHandle
 * either skips the reveal or, once everything is visible, tells GameLayer the screen is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MessageGameCompleteInfo : MonoBehaviour 
{
	bool socialMenuAdded = true;
	/// <summary>
	/// Both colours have alpha 0, so the labels stay hidden until a fade raises their alpha.
	/// </summary>
	Color textColor = new Color(0.78f, 0.733f, 1f, 0f);
	Color textWhite = new Color(1f, 1f, 1f, 0f);
	/// <summary>
	/// InicialiceObj fills these in label order 1 to 4, and every index used below relies on that
	/// order.
	/// </summary>
	ArrayList titles = new ArrayList();
	ArrayList content = new ArrayList();
	
	Config.MedalType medalType;
	bool socialMenu;
	
	//Medal animations
	GameObject medal;
	GameObject medal_particles;
	
	bool medalsInfoShown;
	bool isSimpleInfo;
	bool inTransition;
	bool negativeMoney;
	
	public AudioClip SFX_medal_bronze;
	public AudioClip SFX_medal_silver;
	public AudioClip SFX_medal_gold;
	public AudioClip SFX_win_count;
	
	/// <summary>
	/// Index of the next row NextLabelVisible will reveal. The chain stops at 4, and TouchHandle
	/// sets it to 5 to end the chain early.
	/// </summary>
	private int visibleIndex;
	
	/// <summary>
	/// Must run before either Init method, because both index these lists.
	/// </summary>
	private void InicialiceObj()
	{
		titles.Add( transform.Find("lbText1") );
		titles.Add( transform.Find("lbText2") );
		titles.Add( transform.Find("lbText3") );
		titles.Add( transform.Find("lbText4") );

		content.Add( transform.Find("lbInfo1") );
		content.Add( transform.Find("lbInfo2") );
		content.Add( transform.Find("lbInfo3") );
		content.Add( transform.Find("lbInfo4") );
	}
	
	public void InitSecretBonus(int obtainedGold, int totalGold)
	{
		InicialiceObj();
		
		//Assigning texts
		TextUtilities.SetText( titles[0] as Transform, StringResources.GetThis().GetString("Endbattle_info01", string.Empty) );
		TextUtilities.SetText( titles[2] as Transform, StringResources.GetThis().GetString("Endbattle_info03", string.Empty) );
		
		TextUtilities.SetColor( titles[0] as Transform, textColor );
		TextUtilities.SetColor( titles[2] as Transform, textColor );
		
		// Only rows 0 and 2 are used here, holding obtained and total gold. Row 2 is then moved
		// into row 1's slot and rows 1 and 3 are hidden, which leaves two adjacent rows.
		TextUtilities.SetText( content[0] as Transform, "" + obtainedGold);
		TextUtilities.SetText( content[2] as Transform, "" + totalGold);

		//Set position of total lb
		(titles[2] as Transform).transform.position = (titles[1] as Transform).transform.position;
		(content[2] as Transform).transform.position = (content[1] as Transform).transform.position;

		//Remove unneccesary lbs
		(titles[1] as Transform).gameObject.SetActive(false);
		(content[1] as Transform).gameObject.SetActive(false);
		(titles[3] as Transform).gameObject.SetActive(false);
		(content[3] as Transform).gameObject.SetActive(false);

		// TOUCH LISTENER
		InputManager.GetThis().AddTouchListener(transform.parent.gameObject, (bool touch, Vector2 pos) => 
		{
	        TouchHandle(touch);
	    });
		InputManager.GetThis().AddButtonListener(transform.parent.gameObject, (bool touch) => 
		{
	        TouchHandle(touch);
	    }, InputButtonListener.ButtonType.Shoot);

		//Fade In
		foreach(Transform titleObj in titles)
			StartCoroutine(FadeTo.GetThis().Run(titleObj, 0f, 1f ));
		// Every label is faded to full alpha with zero duration, including the hidden ones.
		foreach(Transform contentObj in content)
			StartCoroutine(FadeTo.GetThis().Run(contentObj, 0f, 1f ));

		// With this flag set, the first touch in TouchHandle finishes the screen at once.
		isSimpleInfo = true;
	}

	public void InitMessageGame(int obtainedGold, int unusedSodaBottles, int unusedSodaBottlesValue, int totalGold, float time, Config.MedalType medalTypeWinned)
	{
		InicialiceObj();
		
		medalType = medalTypeWinned;
		
		//Assigning texts
		if(obtainedGold < 0)
		{
			// A negative gain is shown as a positive number under a different title, and
			// negativeMoney records the sign so the row can be orange-tinted.
			TextUtilities.SetText( titles[0] as Transform, StringResources.GetThis().GetString("Endbattle_info05", string.Empty) );
			negativeMoney = true;
			obtainedGold = obtainedGold * -1;
		}
		else
		{
			TextUtilities.SetText( titles[0] as Transform, StringResources.GetThis().GetString("Endbattle_info01", string.Empty) );
		}
		TextUtilities.SetText( titles[1] as Transform, StringResources.GetThis().GetString("Endbattle_info02", string.Empty) );
		TextUtilities.SetText( titles[2] as Transform, StringResources.GetThis().GetString("Endbattle_info03", string.Empty) );
		TextUtilities.SetText( titles[3] as Transform, StringResources.GetThis().GetString("Endbattle_info04", string.Empty) );
		
		TextUtilities.SetText( content[0] as Transform, "" + obtainedGold);
		// For example, 3 bottles worth 50 each reads "3 x 50 = 150".
		TextUtilities.SetText( content[1] as Transform, unusedSodaBottles + " x " + unusedSodaBottlesValue + " = " + (unusedSodaBottles*unusedSodaBottlesValue));
		TextUtilities.SetText( content[2] as Transform, "" + totalGold);
		
		// The time in seconds becomes mm:ss.hh with truncation. For example, 125.5 gives minutes 2
		// and seconds 5.5, shown as "02:05.50".
		int minutes = (int)(time / 60f);
		float seconds = time - ((int)(time / 60f)) * 60;
		TextUtilities.SetText( content[3] as Transform, minutes.ToString("00") + ":" + ((int)seconds).ToString("00") + "." + ((int)((seconds - ((int)seconds)) * 100f)).ToString("00"));
		
		foreach(Transform titleObj in titles)
			TextUtilities.SetColor( titleObj, textColor );
		foreach(Transform contentObj in content)
			TextUtilities.SetColor( contentObj, textWhite );

		// The tint keeps alpha 0, so this title still fades in with the others.
		if(negativeMoney)
			TextUtilities.SetColor( titles[0] as Transform, new Color(1, 0.733f, 0, 0f) );

		//Add a medal
		medal = CacheManager.GetThis().GetFromCache( Config.GetThis().MedalSpriteFrameNameForType( medalType, "_ingame" ), "messages");
		medal.name = "Medal";
		medal.transform.parent = transform;
		float medalX = 0;
		// Bronze sits at x -120, silver and gold at -135, and any other type stays at 0.
		switch(medalType)
		{
			case Config.MedalType.Bronze: medalX = 120; break;
			case Config.MedalType.Silver: medalX = 135; break;
			case Config.MedalType.Gold: medalX = 135; break;
		}
		medal.transform.localPosition = new Vector3(-medalX, -120, -2);
		
		medal_particles = CacheManager.GetThis().GetFromCache("coin_picked", "particles");
		medal_particles.transform.parent = medal.transform;
		// The particles sit at the medal's world position, one unit lower in z.
		medal_particles.transform.position = new Vector3(medal.transform.position.x, medal.transform.position.y, medal.transform.position.z-1);

		visibleIndex = 0;

		medalsInfoShown = false;

		isSimpleInfo = false;

	    inTransition = false;

		// TOUCH LISTENER
		InputManager.GetThis().AddTouchListener(transform.parent.gameObject, (bool touch, Vector2 pos) => 
		{
	        TouchHandle(touch);
	    });
		InputManager.GetThis().AddButtonListener(transform.parent.gameObject, (bool touch) => 
		{
	        TouchHandle(touch);
	    }, InputButtonListener.ButtonType.Shoot);

		// Starts the reveal chain after 0.4 s. Each step then schedules the next one 0.9 s later.
		StartCoroutine(NextLabelVisible(0.4f));
	}

	IEnumerator NextLabelVisible(float delay)
	{
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delay));
		// When visibleIndex reaches 4, or 5 after a skip, the chain stops without rescheduling.
		if(visibleIndex < 4)
		{
			//Show the next one
			StartCoroutine(FadeTo.GetThis().Run(titles[visibleIndex] as Transform, 0.4f, 1f ));
			// The fourth row also brings in the medal, its particles and its sound.
			// medalsInfoShown keeps the medals message from being requested twice here.
			if(visibleIndex == 3)
			{
				StartCoroutine(FadeTo.GetThis().Run(medal.transform, 0.4f, 1f ));
				if(!medalsInfoShown)
				{
					medalsInfoShown = true;
					GameLayer.GetThis().ShowGameCompleteMedalsMessage();
				}

				medal_particles.GetComponent<ParticleSystem>().Play();

				switch(medalType)
				{
					case Config.MedalType.Bronze: AudioManager.PlaySound(SFX_medal_bronze, false, "SFX"); break;
					case Config.MedalType.Silver: AudioManager.PlaySound(SFX_medal_silver, false, "SFX"); break;
					case Config.MedalType.Gold: AudioManager.PlaySound(SFX_medal_gold, false, "SFX"); break;
				}
			}
			// The content label is tinted in over 0.4 s. The gold row turns orange when the gain
			// was negative.
			if(negativeMoney && visibleIndex == 0)
			{
				StartCoroutine(TintTo.GetThis().Run(content[visibleIndex] as Transform, 0.4f, new Color(1, 0.7333f, 0, 1), true, false ));
			}
			else
			{
				StartCoroutine(TintTo.GetThis().Run(content[visibleIndex] as Transform, 0.4f, Color.white, true, false));
			}
			AudioManager.PlaySound(SFX_win_count, false, "SFX");

			visibleIndex ++;
			StartCoroutine(NextLabelVisible(0.9f));
		}
	}

	/// <summary>
	/// Acts only when touch is true; any other call returns at once.
	/// </summary>
	public void TouchHandle(bool touch)
	{
		if(!touch)
			return;
		
		//Send Tutorial Info about game completed
		if(isSimpleInfo && !inTransition)
		{
	    	// inTransition keeps repeated touches from calling GameCompleteDidFinish again.
	    	inTransition = true;
			GameLayer.GetThis().GameCompleteDidFinish();
			return;
		}

		// Finishing is allowed only once every title's alpha is exactly 1. A touch before that
		// skips the animation instead.
		bool canFinish = true;
		foreach(Transform title in titles)
			if(title.GetComponent<TextMesh>().color.a != 1)
				canFinish = false;

		// Only when socialMenuAdded is false can a MultiplayerGameLayer keep the screen from
		// finishing.
		if(!socialMenuAdded)
			if(GameLayer.GetThis() is MultiplayerGameLayer)
				canFinish = false;

		//Send Tutorial Info about game completed
		if(canFinish && !inTransition)
		{
	    	inTransition = true;
			GameLayer.GetThis().GameCompleteDidFinish();
		}
		else
		{
			//Skip animation
			visibleIndex = 5;
			for(int i=0; i<4; i++)
				StartCoroutine(FadeTo.GetThis().Run(titles[i] as Transform, 0f, 1f ));
			for(int i=0; i<4; i++)
				StartCoroutine(FadeTo.GetThis().Run(content[i] as Transform, 0f, 1f ));

			AudioManager.PlaySound(SFX_win_count, false, "SFX");
			if(medal!=null)
			{
				StartCoroutine(TintTo.GetThis().Run(medal.transform, 0f, Color.white, true, false));
				medal_particles.GetComponent<ParticleSystem>().Play();
			}
			if(!isSimpleInfo)
			{
				// Unlike the reveal path, this request does not check medalsInfoShown first.
				medalsInfoShown = true;
				GameLayer.GetThis().ShowGameCompleteMedalsMessage();
			}

			switch(medalType)
			{
				case Config.MedalType.Bronze: AudioManager.PlaySound(SFX_medal_bronze, false, "SFX"); break;
				case Config.MedalType.Silver: AudioManager.PlaySound(SFX_medal_silver, false, "SFX"); break;
				case Config.MedalType.Gold: AudioManager.PlaySound(SFX_medal_gold, false, "SFX"); break;
			}
		}
	}
}
