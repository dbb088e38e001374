/*
 * Builds the horde selection screen for multiplayer and starts matchmaking for the chosen tier.
 * GetThis fetches the single instance from CacheManager the first time it is needed, and OnDestroy
 * clears it. InitHordeSelectionLayer wires the buttons and shows tiers according to PlayerData's
 * play counts. Each tier callback picks a stage number, stores it as
 * PlayerData.currentMultiplayerStage and opens the waiting-for-players layer as a child, while the
 * back button returns to the multiplayer menu. menu_ holds the buttons that are disabled once a
 * choice is made, so one press can't start a second action.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MultiplayerHordeSelectionLayer:MonoBehaviour {
	static MultiplayerHordeSelectionLayer multiplayerHordeSelectionLayer;
	public List<MenuButton> menu_;
	public bool randomStage;
	public static MultiplayerHordeSelectionLayer GetThis(){
		if(multiplayerHordeSelectionLayer==null){
			multiplayerHordeSelectionLayer = CacheManager.GetThis().GetFromCache("MultiplayerHordeSelectionLayer","multiplayer").GetComponent<MultiplayerHordeSelectionLayer>();
		}
		return multiplayerHordeSelectionLayer;
	}
	void OnDestroy(){
		multiplayerHordeSelectionLayer=null;
	}
	public static MultiplayerHordeSelectionLayer InitMultiplayerHordeSelectionLayer(){
		MultiplayerHordeSelectionLayer multiplayerHordeSelectionLayer = GetThis();
		multiplayerHordeSelectionLayer.InitHordeSelectionLayer();
		return multiplayerHordeSelectionLayer;
	}
	public void InitHordeSelectionLayer(){
		//init texts
		Transform text = transform.Find("text");
		TextUtilities.SetText(text, "Multiplayer_Tittle_HerdSelection");
		//init buttons
		MenuButton b1 = transform.Find("multiplayer_Bronze").GetComponent<MenuButton>();
		// Callbacks are passed by method name, so renaming the Horde and Back methods means
		// changing these strings too.
		b1.Init(gameObject,"Horde1Callback","multiplayer_Bronze");
		MenuButton b2 = transform.Find("multiplayer_Silver").GetComponent<MenuButton>();
		b2.Init(gameObject,"Horde2Callback","multiplayer_Silver");
		b2.gameObject.SetActive(false);
		MenuButton b3 = transform.Find("multiplayer_Gold").GetComponent<MenuButton>();
		b3.Init(gameObject,"Horde3Callback","multiplayer_Gold");
		b3.gameObject.SetActive(false);
		MenuButton b4 = transform.Find("multiplayer_MegaBattle").GetComponent<MenuButton>();
		b4.Init(gameObject,"Horde4Callback","multiplayer_MegaBattle");
		b4.gameObject.SetActive(false);
		MenuButton bBack = transform.Find("backButton").GetComponent<MenuButton>();
		bBack.Init(gameObject,"BackButtonCallback");
		      
                // Five gold hordes played unlock every tier; otherwise the higher tiers stay
                // hidden and a label tells how many more gold hordes remain.
                if(PlayerData.GetThis().playedGoldHordes>=5){
			b2.gameObject.SetActive(true);
			b3.gameObject.SetActive(true);
			b4.gameObject.SetActive(true);
			menu_ = new List<MenuButton>(){bBack,b1,b2,b3,b4};
		}else{
			// left is at least 1 here. For example, 3 gold hordes played gives 2, so the label
			// reads the plural text followed by " 2", while 4 played gives 1 and shows the
			// singular text alone.
			int left = 5-PlayerData.GetThis().playedGoldHordes;
			string unlock;
			if(left<2){
				unlock = StringResources.GetThis().GetString("multiplayer_unlock_singular");
			}else{
				unlock = StringResources.GetThis().GetString("multiplayer_unlock_plural")+" "+left;
			}
			Transform unlock_label = transform.Find("unlock_label");
			TextUtilities.SetText(unlock_label,unlock,false);
			if(PlayerData.GetThis().playedSilverHordes>=5){
				// The label takes the height of the first tier still hidden (Mega Battle here,
				// Gold or Silver below), at x 0 and z -1 in world space.
				unlock_label.position = Vector3.back + Vector3.up*b4.transform.position.y;
				b2.gameObject.SetActive(true);
				b3.gameObject.SetActive(true);
				menu_ = new List<MenuButton>(){bBack,b1,b2,b3};
			}else if(PlayerData.GetThis().playedBronzeHordes>=5){
				unlock_label.position = Vector3.back + Vector3.up*b3.transform.position.y;
				b2.gameObject.SetActive(true);
				menu_ = new List<MenuButton>(){bBack,b1,b2};
			}else{
				unlock_label.position = Vector3.back + Vector3.up*b2.transform.position.y;
				menu_ = new List<MenuButton>(){bBack,b1,b2};
			}
		}
		randomStage = false;
		LoadingScreen.ShowWhiteScreenInNode();
	}

	void DisableButtons(){
		foreach(MenuButton b in menu_){
			b.Disable();
		}
	}
	
	void Horde1Callback(){
		WaitPlayers(MultiplayerWaitingForPlayerLayer.CoopCategory.Bronze);
	}
	
	void Horde2Callback(){
		WaitPlayers(MultiplayerWaitingForPlayerLayer.CoopCategory.Silver);
	}
	
	void Horde3Callback(){
		WaitPlayers(MultiplayerWaitingForPlayerLayer.CoopCategory.Gold);
	}

	void Horde4Callback(){
		WaitPlayers(MultiplayerWaitingForPlayerLayer.CoopCategory.LastHorde, 30);
	}

	/// <summary>
	/// Random.Range with ints excludes the top value, so the stage is 1 to 10, drawn again while it
	/// equals the last played herd; the debug config can then force a stage.
	/// </summary>
	void WaitPlayers(MultiplayerWaitingForPlayerLayer.CoopCategory category){
		int horde;
		do{
			horde= UnityEngine.Random.Range(1,11);
		}while(PlayerData.GetThis().IsLastPlayedHerd(horde));		
		if(Config.GetThis().BoolWithDictionary("Debug", "GeneralCoopDebug")){
			horde=Config.GetThis().IntWithDictionary("Debug","GeneralCoopStageDebug");
		}
		WaitPlayers(category, horde);
	}
	
	void WaitPlayers(MultiplayerWaitingForPlayerLayer.CoopCategory category, int horde){
		DisableButtons();
		AudioManager.PlaySound(SFX_menu_click,false,"SFX");
		// Two-digit stage name: stage 7 becomes "multiplayer_herd07", and the Mega Battle's 30
		// becomes "multiplayer_herd30".
		PlayerData.GetThis().currentMultiplayerStage = string.Format("multiplayer_herd{0:00}",horde);
		MultiplayerWaitingForPlayerLayer m = MultiplayerWaitingForPlayerLayer.GetThis();
		m.InitMultiplayerWaitingForPlayer();
		m.transform.parent = transform;
		m.transform.localPosition = new Vector3(0,0,-5);
	}
	
	void BackButtonCallback (){
		DisableButtons();
		AudioManager.PlaySound(SFX_menu_back,false,"SFX");
		SceneManager.GetThis().ChangeLayer("RunMultiplayerMenuScene",false);
	}

	public AudioClip SFX_menu_click;
	public AudioClip SFX_menu_back;
	//herds
	int kHordeSelectionOption1=1;
	int kHordeSelectionOption2=10;
	int kHordeSelectionOption3=20;
	int kHordeSelectionOption4=30;
}
