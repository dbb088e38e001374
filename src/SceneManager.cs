/*
 * Swaps the single on-screen layer of the game. It fades the screen, caches or destroys the old
 * layer and builds the next one. A caller passes a method name to ChangeLayer. DoChangeLayer sets
 * the shared cleaning flag, invokes that Run method, fades, parks or destroys the old layer,
 * clears the camera's children and unloads unused assets before clearing the flag. Each Run
 * coroutine waits while cleaning is set, then gets its layer from GetLayer. GetLayer reuses an
 * inactive copy parked under the next_layer object or instantiates the prefab from Resources.
 */
using UnityEngine;
using System.Collections;

public class SceneManager : MonoBehaviour
{
	public string[] stages;
	/// <summary>
	/// Warlock name passed from RunAfterBossTutorialWithWarlock to RunTutorialWarlock, which runs
	/// later through ChangeLayer, so it must be set before that call.
	/// </summary>
	private string param;
	/// <summary>
	/// Looks the component up on the object from GameManager.GetManagerObject on each call rather
	/// than keeping a stored instance.
	/// </summary>
	public static SceneManager GetThis()
	{
		return GameManager.GetManagerObject().GetComponent<SceneManager>();
	}
	/// <summary>
	/// Layer currently shown, or null between teardown and the next Run method; while shown it is
	/// named "Layer" and has no parent.
	/// </summary>
	private GameObject layer;
	/// <summary>
	/// Container whose children are cached, inactive layers named after their prefabs; GetLayer
	/// finds or creates it on first use.
	/// </summary>
	private GameObject next_layer;
	/// <summary>
	/// True from the start of DoChangeLayer until its asset unload ends; it blocks further changes
	/// and holds every Run coroutine in its wait loop.
	/// </summary>
	bool cleaning = false;
	/// <summary>
	/// The method argument must name a method of this component, such as RunMapScene; white picks
	/// the white fade instead of the black one.
	/// </summary>
	public void ChangeLayer(string method, bool white = false)
	{
		StartCoroutine(DoChangeLayer(method, white));
	}
	IEnumerator DoChangeLayer(string method, bool white = false)
	{
		// A request that arrives during another change is dropped entirely, and its Run method is
		// never called.
		if(cleaning) yield break;
		MoveTo.elements.Clear();
		MoveBy.moveTo.Clear();
		cleaning = true;

		// The named Run method starts here, but because cleaning is already true it stays in its
		// wait loop and builds the new layer only after the cleanup below ends.
		SendMessage(method);

		// The fade is awaited so the old layer is torn down only once the screen is covered.
		if(white)
			yield return StartCoroutine(LoadingScreen.ShowWhiteScreen());
		else
			yield return StartCoroutine(LoadingScreen.ShowBlackScreen());

		if(layer != null)
		{
			if(layer.GetComponent<GameLayer>())
				EnemyGrid.Reset();
			// Map, tower and plain game layers are kept for reuse: each is renamed to the name its
			// Run method passes to GetLayer, deactivated and parented under next_layer, where
			// GetLayer will find it; any other layer is destroyed.
			if(layer.GetComponent<MapScene>())
			{
				layer.name = "map_scene";
				CleanMapLayer();
				layer.SetActive(false);
			}
			else if(layer.GetComponent<TowerLayer>())
			{
				layer.name = "tower_layer";
				layer.SetActive(false);
				layer.transform.parent = next_layer.transform;
			}
			else if(layer.GetComponent<GameLayer>() && !layer.GetComponent<BossLayer>() && !layer.GetComponent<MultiplayerGameLayer>() &&
				    !layer.GetComponent<SecretBonusLayer>() && !layer.GetComponent<TutorialBasicLayer>() && !layer.GetComponent<TutorialCandyLayer>() &&
				    !layer.GetComponent<TutorialPuzzleMode>() && !layer.GetComponent<TutorialTimedMode>() && !layer.GetComponent<TutorialWarlockLayer>())
			{
				// Tutorial, boss, bonus and multiplayer layers also carry GameLayer but are
				// excluded above; caching one as game_layer would make a later
				// GetLayer("game_layer") reactivate that variant instead of the normal stage
				// layer.
				layer.name = "game_layer";
				CleanGameLayer();
				layer.SetActive(false);
			}
			else
				Destroy(layer);
			layer = null;
		}

		CacheManager.GetThis().CleanCache(false);
		// Everything attached to the main camera is removed on each change except the loading
		// screen, which must stay to cover the transition.
		foreach (Transform child in Camera.main.transform)
		{
			if(child == LoadingScreen.GetThis().transform)
				continue;
			DelayDestroy.Run(child.gameObject, 0f);
		}

		// One frame passes so the Destroy calls above, which Unity carries out at the end of the
		// frame, have taken effect before garbage collection and asset unloading.
		yield return null;

		System.GC.Collect();

		//cleanning
		AsyncOperation op = Resources.UnloadUnusedAssets();
		
		//Reseteamos la position de la cámara para no dar antialiasing raro
		Camera.main.transform.position = new Vector3(0, 0, Camera.main.transform.position.z);

		// Waits for the unload for at most 500 frames; reaching the cap logs an error but still
		// clears cleaning, so the pending Run method goes ahead either way.
		int i=0;
		while(!op.isDone && i<500)
		{
			i++;
			yield return null;
		}
		if(i == 500) Debug.LogError("Expera maxima alcanzada");
		
		// Releases the waiting Run coroutine, which builds the new layer on a following frame.
		cleaning = false;
	}
	/* 
	 * Cleansing methods
	 * 
	 */
	void CleanMapLayer()
	{        
		// The component's name is the object's name, set to map_scene just before, so this looks
		// up map_layer/map_scene_tiles; the tiles are destroyed and only the rest of the map is
		// cached.
		Transform tiles = layer.transform.Find("map_layer/"+layer.GetComponent<MapScene>().name+"_tiles");
		if(tiles!=null)  Destroy(tiles.gameObject);
		layer.transform.parent = next_layer.transform;
	}
	void CleanGameLayer()
	{        
		// Strips per-run children (results, effects, UI, pause menu) so a reused layer starts
		// without leftovers; each lookup is by direct child name and a missing child is skipped.
		Transform game_complete = layer.transform.Find("game_complete");
		if(game_complete!=null) Destroy(game_complete.gameObject);
		
		Transform stageend_fireworks_p= layer.transform.Find("stageend_fireworks_p");
		if(stageend_fireworks_p!=null) Destroy(stageend_fireworks_p.gameObject);

		Transform backgroundParticles= layer.transform.Find("backgroundParticles");
		if(backgroundParticles!=null) Destroy(backgroundParticles.gameObject);

		Transform aiming_arrow= layer.transform.Find("aiming_arrow");
		if(aiming_arrow!=null) Destroy(aiming_arrow.gameObject);
		
		Transform warning= layer.transform.Find("warning");
		if(warning!=null) Destroy(warning.gameObject);
		
		Transform gameui= layer.transform.Find("GameUI");
		if(gameui!=null) Destroy(gameui.gameObject);

		Transform backgroundImage= layer.transform.Find("backgroundImage");
		if(backgroundImage!=null) Destroy(backgroundImage.gameObject);
		
		Transform pause_menu= layer.transform.Find("pause_menu");
		if(pause_menu!=null) Destroy(pause_menu.gameObject);

		Transform enemygrid= layer.transform.Find("EnemyGrid");
		if(enemygrid!=null)
		{
			EnemyGrid eg = enemygrid.gameObject.GetComponent<EnemyGrid>();
			// Started on this component rather than on the grid, because the layer is deactivated
			// right after and Unity stops coroutines on inactive objects; the empty list clears
			// the grid's enemies.
			StartCoroutine(eg.SetEnemiesWithArray(new ArrayList()));
			EnemyGrid.Reset();

			foreach (Transform child in enemygrid)
				Destroy(child.gameObject);
		}

		// Destroy is deferred to the end of the frame, so destroying children while iterating the
		// layer's transform does not disturb the loop.
		foreach (Transform child in layer.transform)
		{
			if(child.name == "WarlockSelector" || child.name.Contains("pet") || child.name.Contains("slider") || child.name.Contains("ogmios_menu"))
				Destroy(child.gameObject);
		}

		// The treasure layer is cleared only when this layer had an enemy grid.
		if(enemygrid!=null)
			TreasureLayer.GetThis().ClearTreasureLayer();
		
		layer.transform.parent = next_layer.transform;
	}
	/// <summary>
	/// The Run methods share one order: wait for cleaning, turn vSync off, get the layer, name it
	/// "Layer", move it to the scene root, zero its local position, then initialise its component.
	/// </summary>
	IEnumerator RunPreIntroScene()
	{
		//wait for loading...
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = GetLayer("pre_intro_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<PreIntroLayer>().Init();
	}
	
	IEnumerator RunBossScene()
	{
		while(cleaning)
			yield return null;

		QualitySettings.vSyncCount = 0;
		layer = GetLayer("boss_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<BossLayer>().InitWithStage(PlayerData.GetThis().currentCityBoss);
    }
	
    /// <summary>
    /// Picks the layer from the current city type in PlayerData. Boss and Pairs hand off to their
    /// own Run coroutines, which find cleaning already false and go straight on; a type not matched
    /// below creates no layer.
    /// </summary>
    public IEnumerator RunGameScene()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		
		if (PlayerData.GetThis().currentCityType == City.Type.Boss)
		{
			StartCoroutine(RunBossScene());
		}
		else 
		if (PlayerData.GetThis().currentCityType == City.Type.Normal || PlayerData.GetThis().currentCityType == City.Type.Time || PlayerData.GetThis().currentCityType == City.Type.Puzzle || PlayerData.GetThis().currentCityType == City.Type.Bomb)
		{
            // A first visit loads the matching tutorial: a Time city with timeModeTutorialPlayed
            // false loads tutorial_timed_layer, and the candy tutorial appears only on stage
            // map01_stage04; every choice is initialised through its GameLayer component.
            if (PlayerData.GetThis().currentCityType == City.Type.Time && !PlayerData.GetThis().timeModeTutorialPlayed)
                layer = GetLayer("tutorial_timed_layer");
			else if (PlayerData.GetThis().currentCityType == City.Type.Normal && !PlayerData.GetThis().candyTutorialPlayed && PlayerData.GetThis().currentCityStage=="map01_stage04")
				layer = GetLayer("tutorial_candy_layer");
            else if (PlayerData.GetThis().currentCityType == City.Type.Puzzle && !PlayerData.GetThis().puzzleModeTutorialPlayed)
                layer = GetLayer("tutorial_puzzle_layer");
            else
                layer = GetLayer("game_layer");
			layer.name = "Layer";
			layer.transform.parent = null;
			layer.transform.localPosition = Vector3.zero;
			layer.GetComponent<GameLayer>().InitWithStage(PlayerData.GetThis().currentCityStage);
		}
		else if (PlayerData.GetThis().currentCityType == City.Type.Pairs)
		{
			StartCoroutine(RunPairsScene());
		}
		else if (PlayerData.GetThis().currentCityType == City.Type.Portal)
		{
			layer = GetLayer("portal_layer");
			layer.name = "Layer";
			layer.transform.parent = null;
			layer.transform.localPosition = Vector3.zero;
			layer.GetComponent<PortalLayer>().Init();
		}
	}
	
	IEnumerator RunAfterPreIntroScene()
	{
		//wait for loading...
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = GetLayer("tutorial_basic_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<GameLayer>().InitWithStage("tutorialBasic");
	}

	/// <summary>
	/// Reloads the whole Main scene through Unity's scene loading instead of swapping a layer.
	/// </summary>
	public void ChangeLevel()
	{
		Application.LoadLevel("Main");
	}
	
	public IEnumerator RunLogoScene()
	{
		//wait for loading...
		while(cleaning)
			yield return null;

		QualitySettings.vSyncCount = 0;
		layer = GetLayer("logo_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.GetComponent<LogoLayer>().InitComponent();
	}
	
	IEnumerator RunPairsScene()
	{
		//wait for loading...
		while(cleaning)
			yield return null;

		QualitySettings.vSyncCount = 0;
		layer = GetLayer("pairs_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.GetComponent<PairsLayer>().InitComponent();
	}
	
	IEnumerator RunPinyataScene()
	{
		//wait for loading...
		while(cleaning)
			yield return null;

		QualitySettings.vSyncCount = 0;
		layer = GetLayer("pinyata_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<PinyataLayer>().InitComponent();
	}
	
	IEnumerator RunGameCompleteScene()
	{
		//wait for loading...
		while(cleaning)
			yield return null;

		QualitySettings.vSyncCount = 0;
		// The map is loaded only when the current city has no boss or is already Cleared.
		if(!string.IsNullOrEmpty(PlayerData.GetThis().currentCityBoss) && PlayerData.GetThis().statusForCurrentCity() != City.Status.Cleared)
		{
		}
		else
		{
			StartCoroutine(RunMapScene());
		}
	}
	
	IEnumerator RunGameOverScene()
	{
		//wait for loading...
		while(cleaning)
			yield return null;

		QualitySettings.vSyncCount = 0;
		StartCoroutine(RunMapScene());
	}
	
	/// <summary>
	/// Both multiplayer end screens return to the multiplayer menu and finish once it is set up.
	/// </summary>
	IEnumerator RunMultiplayerGameOverScene()
	{
		yield return StartCoroutine(RunMultiplayerMenuScene());
	}
	
	IEnumerator RunMultiplayerNextHordeScene()
	{
		yield return StartCoroutine(RunMultiplayerMenuScene());
	}
	
	IEnumerator RunMainMenuScene()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		// The main menu has no layer of its own: it sets showMainMenu and then loads the map
		// scene.
		PlayerData.GetThis().showMainMenu = true;
		StartCoroutine(RunMapScene());
	}
	
	public IEnumerator RunMapScene()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = GetLayer("map_scene");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<MapScene>().Init();
	}
	IEnumerator RunStoryMapScene()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = GetLayer("story_map");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<StoryMap>().Init();
	}
	
	IEnumerator RunAfterTutorialGame()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = GetLayer("game_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<GameLayer>().InitWithStage("tutorialBasic_stage");
	}
	
	IEnumerator RunIntroScene()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		// The tower layer is loaded ahead and parked inactive under next_layer, so the later tower
		// scene reactivates it through GetLayer instead of loading the prefab; this relies on
		// GetLayer having set next_layer.
		GameObject tower_layer = GetLayer("tower_layer");
		next_layer.name = "next_layer";
		tower_layer.transform.parent = next_layer.transform;
		tower_layer.SetActive(false);
		
		layer = GetLayer("intro");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<Intro>().Init();
	}
	
	IEnumerator RunTowerScene()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = GetLayer("tower_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<TowerLayer>().Init(false);
	}
	
	/// <summary>
	/// Shares the cached tower_layer with RunTowerScene; the flag passed to Init is true here and
	/// false there.
	/// </summary>
	IEnumerator RunTowerTutorialScene()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = GetLayer("tower_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<TowerLayer>().Init(true);
	}
	
	public IEnumerator RunFinalStage()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = GetLayer("final_stage_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<FinalStageLayer>().Init();
	}
	
	public IEnumerator RunCreditsScene()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = GetLayer("credits_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<CreditsLayer>().Init();
	}
	
	public void RunGameCenter()
	{
	}
	
	public IEnumerator RunMultiplayerMenuScene()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		// This layer comes from the menu's own GetThis instead of GetLayer's cache, and no Init is
		// called here.
		layer = MultiplayerMenuScene.GetThis().gameObject;
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
	}
	
	IEnumerator RunMultiplayerPVPMenuScene()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = GetLayer("MultiplayerMenuScene");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<MultiplayerMenuScene>().Init();
	}
	
	public void RunMultiplayerMenuSceneQuickStart()
	{
	}
	
	public void RunMultiplayerGameScene()
	{
	}
	
	public void RunMultiplayerPVPGameScene()
	{
	}
	
	public void RunMultiplayerGameRandomStageScene()
	{
	}
	
	public void RunMultiplayerGameSinglePlayerTestScene()
	{
	}
	
	public void RunMultiplayerPVPGameSinglePlayerTestScene()
	{
	}
	
	public void RunMultiplayerGameSinglePlayerTestNextHordeScene()
	{
	}
	
	public IEnumerator RunMultiplayerHordeSelection()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		// Like the multiplayer menu, this layer and the tips layer come from their own factory
		// methods, not from GetLayer.
		layer = MultiplayerHordeSelectionLayer.InitMultiplayerHordeSelectionLayer().gameObject;
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
	}

	public void RunMultiplayerGamePVPSinglePlayerTestScene()
	{
	}

	public void RunMultiplayerGameRandomStageSinglePlayerTestScene()
	{
	}
	
	IEnumerator RunMultiplayerTips()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = MultiplayerTipsLayer.multiplayerTipsLayer().gameObject;
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
	}
	
	IEnumerator RunMultiplayerPVPTips()
	{
		yield return StartCoroutine(RunMultiplayerPVPMenuScene());
	}
	
	public void RunMultiplayerTransition()
	{
		
	}
	
	/// <summary>
	/// ChangeLayer is called only after cleaning is false, so a full new change with its fade
	/// starts from here.
	/// </summary>
	public IEnumerator RunAfterCreditsScene()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		// The total is multiplied by the percentage before dividing by 100, so the threshold is a
		// share of the total stars.
		if(PlayerData.GetThis().ObtainedStars() >= PlayerData.GetThis().TotalStars()*Config.GetThis().IntWithDictionary("Quantities", "StarsPercNeededForManoloTalk")/100)
		{
			// Example: TotalStars 300 with a configured 80 gives 300*80/100 = 240, so 240 obtained
			// stars lead to the boss scene; integer division rounds down, so 7 stars at 50 gives
			// 3.
			ChangeLayer("RunBossScene");
		}
		else
		{
			ChangeLayer("RunMainMenuScene");
		}
	}
	IEnumerator RunTutorialWarlock()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		// param selects which warlock tutorial to load; each case uses its own prefab and stage
		// name, and any type not listed falls back to the map.
		switch(Warlock.TypeForName(param))
		{
			case Warlock.Type.Paracelso:
				layer = GetLayer("tutorial_paracelso_layer");
		        layer.name = "Layer";
				layer.transform.parent = null;
				layer.transform.localPosition = Vector3.zero;
				layer.GetComponent<TutorialWarlockLayer>().InitWithStage("tutorialParacelso");
				break;
			case Warlock.Type.Elipha:
				layer = GetLayer("tutorial_elipha_layer");
		        layer.name = "Layer";
				layer.transform.parent = null;
				layer.transform.localPosition = Vector3.zero;
				layer.GetComponent<TutorialWarlockLayer>().InitWithStage("tutorialElipha");
				break;
			case Warlock.Type.Nostradamus:
				layer = GetLayer("tutorial_nostradamus_layer");
		        layer.name = "Layer";
				layer.transform.parent = null;
				layer.transform.localPosition = Vector3.zero;
				layer.GetComponent<TutorialWarlockLayer>().InitWithStage("tutorialNostradamus");
				break;
			case Warlock.Type.Papus:
				layer = GetLayer("tutorial_papus_layer");
		        layer.name = "Layer";
				layer.transform.parent = null;
				layer.transform.localPosition = Vector3.zero;
				layer.GetComponent<TutorialWarlockLayer>().InitWithStage("tutorialPapus");
				break;
			case Warlock.Type.Giordano:
				layer = GetLayer("tutorial_giordano_layer");
		        layer.name = "Layer";
				layer.transform.parent = null;
				layer.transform.localPosition = Vector3.zero;
				layer.GetComponent<TutorialWarlockLayer>().InitWithStage("tutorialGiordano");
				break;
			case Warlock.Type.Ogmios:
				layer = GetLayer("tutorial_ogmios_layer");
		        layer.name = "Layer";
				layer.transform.parent = null;
				layer.transform.localPosition = Vector3.zero;
				layer.GetComponent<TutorialWarlockLayer>().InitWithStage("tutorialOgmios");
				break;
			default:
				StartCoroutine(RunMapScene());
				break;
		}
	}
	/// <summary>
	/// Stores the name before starting the change, because RunTutorialWarlock reads param only
	/// after cleanup ends.
	/// </summary>
	public void RunAfterBossTutorialWithWarlock(string warlock)
	{
		param = warlock;
		ChangeLayer("RunTutorialWarlock");
	}
	public IEnumerator RunSecretBonusStage()
	{
		while(cleaning)
			yield return null;
		
		QualitySettings.vSyncCount = 0;
		layer = GetLayer("secret_bonus_layer");
		layer.name = "Layer";
		layer.transform.parent = null;
		layer.transform.localPosition = Vector3.zero;
		layer.GetComponent<SecretBonusLayer>().Init();
	}

	/// <summary>
	/// Returns the cached child of next_layer with this name, reactivated, or else a new instance
	/// of the prefab at Resources layers/&lt;name&gt;, named after it. DoChangeLayer parks layers
	/// under these same names, so GetLayer("map_scene") after a map visit reuses the old map.
	/// </summary>
	GameObject GetLayer(string name)
	{
		if(next_layer == null)
		{
			// An existing next_layer object is looked up by name first, and one is created only
			// when none exists.
			next_layer = GameObject.Find("next_layer");
			if(next_layer == null)
			{
				next_layer = new GameObject();
				next_layer.name = "next_layer";
			}
		}
		Transform t = next_layer.transform.Find(name);

		if(t==null)
		{
			GameObject o = GameObject.Instantiate(Resources.Load("layers/"+name)) as GameObject;
			o.name = name;
			return o;
		}
		else
		{
			t.gameObject.SetActive(true);
			return t.gameObject;
		}
	}
}
