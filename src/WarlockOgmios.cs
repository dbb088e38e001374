/*
 * Runs a warlock that spends soda to destroy randomly ordered enemies in the last columns of the
 * grid. OgmiosShowMenu enables each of the three power levels the player can afford, or all of
 * them in full-unlock mode. A chosen button then goes through ShootOgmiosWithButton, which closes
 * the menu and pays the cost. OgmiosDestroyEnemiesWithButton starts each enemy's destruction and
 * counts it in ogmiosEnemiesDying. DidShoot is called once that count falls back to zero, or at
 * once if no enemy was hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using SimpleJSON;

public class WarlockOgmios : Warlock
{
	/// <summary>
	/// Number of enemy destructions still running. It is reset in Init and returns to zero when the
	/// last one reports back.
	/// </summary>
	int ogmiosEnemiesDying;
	
	public AudioClip SFX_spell_ogmios;
	public AudioClip SFX_fire_ogmios;
	
	public static WarlockOgmios Ogmios()
	{
		GameObject wlGO = CacheManager.GetThis().GetFromCache("Ogmios", "warlocks");
		WarlockOgmios wl = wlGO.GetComponent<WarlockOgmios>();
		wl.warlock_animation = wlGO.GetComponent<Animator>();
		wl.Init();
		return wl;
	}
	
	public override void Init()
	{
		InitWithSpritePlist("warlock6", "warlock6");
		ogmiosEnemiesDying = 0;
		type = Warlock.Type.Ogmios;
		PostInit();
	}
	
	public override void ShootOgmiosWithButton(int button)
	{
		GameLayer.GetThis().WarlockShootDidStart();
		status = Status.Shooting;
		ShootPowerOgmiosWithButton(button);
	}

	private void ShootPowerOgmiosWithButton(int button){
		// Passing 0 clears the column preview set by SelectEnemies.
		GameLayer.GetThis().warlockOgmiosSelection(0);
		RemoveActiveEffects();
		if (MJsonTools.GetBool(powerDictionary_, "UseBlackScreen")) {
			GameLayer.GetThis().tintScreenToBlack();
		}
		AudioManager.PlaySound(SFX_spell_ogmios, false, "SFX");
		GameLayer.GetThis().stopWaitingForOgmiosMenu();
		DelayDestroy.Run(ogmiosPowerMenu_.gameObject, 0.0f);
		// Subtracts the soda cost for the selected level, which OgmiosSodaNeededForLevel makes
		// zero when the cost is free.
		GameLayer.GetThis().currentTurnGamePlayerData_.AddSodaBottles(-OgmiosSodaNeededForLevel(ogmiosSelectedButton));
		OgmiosDestroyEnemiesWithButton(button);
	}

	/// <summary>
	/// Shuffles by repeatedly moving a random element out of the input list, which is left empty.
	/// Range with int arguments excludes list.Count, so each index is valid.
	/// </summary>
	private List<Enemy> RandomList(List<Enemy> list){
		List<Enemy> newlist = new List<Enemy>();
		while(list.Count != 0){
			var index = UnityEngine.Random.Range(0, list.Count);
			newlist.Add(list[index]);
			list.RemoveAt(index);
		}
		return newlist;
	}

	/// <summary>
	/// Previews how many last columns the power at this level would hit.
	/// </summary>
	public override void SelectEnemies(int level){
		var enemiesInAOE = MJsonTools.GetInt(powerDictionary_, "DestroyColumns" + level);
		GameLayer.GetThis().warlockOgmiosSelection(enemiesInAOE);
	}
	
	protected override void OgmiosShowMenu()
	{
		bool setLevel1PowerEnable = false;
		bool setLevel2PowerEnable = false;
		bool setLevel3PowerEnable = false;
		if (PlayerData.mode == PlayerData.Mode.FullUnlock) {
			OgmiosFreeCost();
		}
		// Each level is enabled when the current soda meets its SodaCost setting, or for every
		// level when the cost is free.
		if (currentSoda_ >= MJsonTools.GetInt(powerDictionary_, "SodaCost1") || ogmiosFreeCost_) { 
			setLevel1PowerEnable = true; 
		}

		if (currentSoda_ >= MJsonTools.GetInt(powerDictionary_, "SodaCost2") || ogmiosFreeCost_) { 
			setLevel2PowerEnable = true; 
		}
		
		if (currentSoda_ >= MJsonTools.GetInt(powerDictionary_, "SodaCost3") || ogmiosFreeCost_) { 
			setLevel3PowerEnable = true; 
		}

		ogmiosPowerMenu_ = OgmiosMenu.OgmiosMenuWithWithLevel1Available(setLevel1PowerEnable, setLevel2PowerEnable, setLevel3PowerEnable, powerDictionary_, this);
		ogmiosPowerMenu_.transform.parent = GameLayer.GetThis().transform;
		// Clears the selection each time the menu opens.
		ogmiosSelectedButton = 0;
	} 

	protected override int OgmiosSodaNeededForLevel(int level) {
		if (ogmiosFreeCost_) {
			return 0;
		}
		return MJsonTools.GetInt(powerDictionary_, "SodaCost" + level);
	}

	protected override void OgmiosDestroyEnemies()
	{
		OgmiosDestroyEnemiesWithButton(ogmiosSelectedButton);
	}
	
	private void OgmiosDestroyEnemiesWithButton(int button)
	{
		AudioManager.PlaySound(SFX_fire_ogmios, false, "SFX");
		var enemiesInAOE = MJsonTools.GetInt(powerDictionary_, "DestroyColumns"+ button);

		var enemies = EnemyGrid.GetThis().enemiesAtLastColumns(enemiesInAOE);
		enemies = RandomList(enemies);
		foreach (Enemy enemy in enemies) { 
			// Each enemy gets the running count as its index (1, 2, 3, ...) and reports back
			// through OgmiosEnemyDidDie by name.
			ogmiosEnemiesDying++;
			StartCoroutine(enemy.meteoriteDestructionWithIndex(ogmiosEnemiesDying, gameObject, "OgmiosEnemyDidDie")); 
		}
		// With no enemies hit, no callback will come, so the shot ends here.
		if (enemies.Count == 0) {
			DidShoot();
		}
	}

	/// <summary>
	/// Called by name as the callback, so it must keep this name. If no enemies were chosen, this
	/// is never called, and DidShoot is called directly instead.
	/// </summary>
	void OgmiosEnemyDidDie(){
		ogmiosEnemiesDying--;
		if (ogmiosEnemiesDying == 0) {
			DidShoot();		
		}	
	}

	public override void OgmiosFreeCost(){
		ogmiosFreeCost_ = true;
	}

}
