/*
 * Tracks a player's gold and soda bottles for a session and pushes each change to the game UI.
 * InitWithGold must run first: it loads the mana-use sound, caches the UI from GameLayer, records
 * starting gold, and reads the bottle cap from Config, using a separate cap when the spellbook
 * flag is set.
 */
using UnityEngine;

public class GamePlayerData
{
	public int gold
	{
		set;
		get;
	}

	public int sodaBottles
	{
		set;
		get;
	}

	public int maxSodaBottles
	{
		set;
		get;
	}

	public GameUI gameUI
	{
		set;
		get;
    }

	public AudioClip SFX_mana_use;
	
	public void InitWithGold(int _gold, int _sodaBottles, bool spellbookSoda)
	{
		SFX_mana_use = Resources.Load("Sounds/SFX/OB005-MANA_USE") as AudioClip;


        gameUI = GameLayer.GetThis().gameUIA;
		gold = _gold;
		// Starting gold is kept so CollectedGold reports only the gain, e.g. start 100, now 250
		// gives 150.
		initialGold_ = _gold;

		sodaBottles = _sodaBottles;
		
		spellbookSoda_ = spellbookSoda;
		
		maxSodaBottles = Config.GetThis().IntWithDictionary("Quantities", "MaxSodaBottles");
		
		if(spellbookSoda_)
		{
			maxSodaBottles = Config.GetThis().IntWithDictionary("Quantities", "MaxSodaBottlesWithSpell");
		}
    }

	int initialGold_;
	bool spellbookSoda_;
    
    public int CollectedGold()
	{
		return gold - initialGold_;
	}


	public void AddGold(int _gold)
	{
		AddGold(_gold, false);
	}

	public void AddGold(int _gold, bool showAndHide)
	{
		gold = gold + _gold;

		if(showAndHide)
		{
			UpdateAndShowGoldCounter();
		}
		else
		{
			UpdateGoldCounter();
		}
	}

	

	public void UpdateAndShowGoldCounter()
	{
		gameUI.goldCounter.UpdateAndShow(gold, true, null, string.Empty);
	}

	public void UpdateGoldCounter()
	{
		gameUI.goldCounter.UpdateLabel(gold);
    }

	public Vector3 SodaBottlePosition()
	{
		// Full bottles or no warlocks send the bottle target to the gold counter instead.
		if(SodaBottlesMaxed() || GameLayer.GetThis().noWarlocks)
		{
			return gameUI.GoldCounterPosition();
		}
		
		return gameUI.SodaBottlePosition(sodaBottles);
	}

	public Vector3 GoldCounterPosition()
	{
		return gameUI.GoldCounterPosition();
	}

	public bool SodaBottlesMaxed()
	{
		return sodaBottles == maxSodaBottles;
	}

	public void AddSodaBottles(int bottles)
	{
		if(bottles > 0)
		{
			if(spellbookSoda_)
			{
				// Gains double with the spellbook: adding 2 gives 4, before the cap clamp below.
				bottles*=2;
			}

		}
		else if(bottles < 0)
		{
			if(sodaBottles > 0)
			{
				// The aura goes on the last filled bottle's index.
				gameUI.AddSodaBottleAuraWithBottle(sodaBottles-1);
			}
			
			AudioManager.PlaySound(SFX_mana_use, false, "SFX");
		}

		sodaBottles = sodaBottles + bottles;

		if(sodaBottles > maxSodaBottles)
		{
			sodaBottles = maxSodaBottles;
		}
		else if(sodaBottles < 0)
		{
			sodaBottles = 0;
		}

		gameUI.UpdateSodaBottles();

	}

	public void SetSodaBottles(int _sodaBottles)
	{
		// Only the upper cap is applied here.
		sodaBottles = _sodaBottles;

		if(sodaBottles > maxSodaBottles)
		{
			sodaBottles = maxSodaBottles;
		}
	}

	public CandyLayer CandyMenu()
	{
		return gameUI.CandyMenu();
	}
}
