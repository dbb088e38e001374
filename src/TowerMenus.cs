/*
 * Runs the tower scene's cursor menu. It is a grid addressed as menu[column, row], with columns 0
 * to 5 and rows 0 to 2, holding the room buttons, the exit and main-menu buttons, the current
 * room's equip slots and any cells placed through Add. InitComponent or Restart fill the grid and
 * itemsEnabled, and Check consults itemsEnabled so only listed cells take input; Restart also
 * derives type from towerLayer.actualLayer, which picks the branches in UpdateAll, Accept and the
 * slot logic. Equipping is a two-step state on status: accepting an item while Idle highlights it
 * and narrows input to the slots, and accepting a slot while Equiping drops the item through
 * towerLayer.selectedLayer. EnableSelectSlot(false), Pressing and Cancel rebuild itemsEnabled and
 * return to Idle, while elementSlotA/B mirror what the room layer has equipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TowerMenus : Menu {
	public enum Room {Warlockroom, Dressroom, Spellbook, Tutorial};
	public enum Status {Idle, Equiping};

	public AudioClip SFX_map_travel;

	/// <summary>
	/// Exit button sprites. Index 0 is used for the menu state and index 1 otherwise, so at least
	/// two entries are required.
	/// </summary>
	public Sprite[] backButtons;

	private TowerLayer towerLayer;

	public MenuButton almanacButton;
	public MenuButton dressroomButton;
	public MenuButton warlockroomButton;
	public MenuButton exitButton;
	public MenuButton mainMenuButton;
	/// <summary>
	/// Holds only the navigation buttons that InitComponent resolved by child path; Focus and
	/// NoFocus use it to tell these buttons apart from other MenuButton cells.
	/// </summary>
	private List<MenuButton> menuList = new List<MenuButton>();

	private GameObject almanacButtonCircle;
	private GameObject dressroomButtonCircle;
	private GameObject warlockroomButtonCircle;
	private Transform menuButtonAura;

	/// <summary>
	/// Base z of the tower UI; the exit and main-menu buttons sit 20 below it, at -120, in the menu
	/// state.
	/// </summary>
	private float zTowerSceneUI = -100f;

	private Vector3 exitButtonMenuPosition;
	private Vector3 exitButtonPosition;
	/// <summary>
	/// Grid cells of the equip slots, set by AddSlots and cleared by Restart; in the dressroom only
	/// slotA is assigned.
	/// </summary>
	private Transform slotA;
	private Transform slotB;
	/// <summary>
	/// What the room layer currently has in each slot (warlock A/B, or dress/pet in the dressroom),
	/// refreshed by UpdateAll; null means the slot is empty.
	/// </summary>
	private Transform elementSlotA;
	private Transform elementSlotB;
	private Transform selectedItem;
	/// <summary>
	/// Whitelist of cells that Check(element, true) accepts; it is rebuilt whenever the selection
	/// state changes.
	/// </summary>
	private List<Transform> itemsEnabled;
	
	private List<TowerCircle> towerList = new List<TowerCircle>();

	/// <summary>
	/// Idle means the cursor picks an item; Equiping means an item is held and only slot cells are
	/// enabled.
	/// </summary>
	public Status status;

	public Room type;

	private static TowerMenus this_towerMenus;

	/// <summary>
	/// Lazily fetches the single instance from the cache under "tower_menus"/"tower" and keeps it
	/// in a static field, so later calls reuse it.
	/// </summary>
	public static TowerMenus GetThis() {
		if (this_towerMenus == null) {
			GameObject cachedInstance = CacheManager.GetThis().GetFromCache("tower_menus", "tower");
			this_towerMenus = cachedInstance.GetComponent<TowerMenus>();
		}	
		return this_towerMenus;
	}

	public static TowerMenus Init(TowerLayer towerLayerInit) {
		GetThis().InitComponent(towerLayerInit);
		return this_towerMenus;
	}

	/// <summary>
	/// Both the input manager's active tag and this object's tag are set to "Layer" so that input
	/// is routed to this menu.
	/// </summary>
	public void InitComponent(TowerLayer towerLayerInit) {
		
		InputManager.actualTag = "Layer";
		gameObject.tag = "Layer";
		towerLayer = towerLayerInit;

		itemsEnabled = new List<Transform>();
		bool instantiated = false;

		status = Status.Idle;

		// Sizes the base grid so that menu[c, r] covers the columns 0 to 5 and rows 0 to 2 used
		// below.
		base.InitComponent(gameObject, 6, 3);

		// Each button is looked up by child path only when the field is still empty, and only then
		// is it recorded in menuList and the grid filled, so a repeated InitComponent
		// re-initialises callbacks without re-adding cells.
		if (almanacButton == null){
			almanacButton = transform.Find ("room_button_almanac" ).GetComponent<MenuButton> ();
			almanacButtonCircle = transform.Find ("room_button_almanac/battle_button_circle").gameObject;
			almanacButtonCircle.transform.localScale = new Vector3(0.7f,0.7f,1);
			menuList.Add(almanacButton);
			instantiated = true;
		}
		// The string names the method on this object that the button invokes when pressed.
		almanacButton.Init (gameObject, "SelectAlmanac", string.Empty);
		almanacButton.ActivateAnimations();

		if (dressroomButton == null){
			dressroomButton = transform.Find ("room_button_dress" ).GetComponent<MenuButton> ();
			dressroomButtonCircle = transform.Find ("room_button_dress/battle_button_circle").gameObject;
			dressroomButtonCircle.transform.localScale = new Vector3(0.7f,0.7f,1);
			menuList.Add(dressroomButton);
			instantiated = true;
		}
		dressroomButton.Init (gameObject, "SelectDressroom", string.Empty);
		dressroomButton.ActivateAnimations();

		if (warlockroomButton == null){
			warlockroomButton = transform.Find ("room_button_warlock" ).GetComponent<MenuButton> ();
			warlockroomButtonCircle = transform.Find ("room_button_warlock/battle_button_circle").gameObject;
			warlockroomButtonCircle.transform.localScale = new Vector3(0.7f,0.7f,1);
			menuList.Add(warlockroomButton);
			instantiated = true;
		}
		warlockroomButton.Init (gameObject, "SelectWarlockroom", string.Empty);
		warlockroomButton.ActivateAnimations();

		if (exitButton == null){
			exitButton = transform.Find ("room_button_back" ).GetComponent<MenuButton> ();
			menuList.Add(exitButton);
			instantiated = true;
		}
		exitButton.Init (gameObject, "ExitTower", string.Empty);
		exitButton.ActivateAnimations();

		if (mainMenuButton == null){
			mainMenuButton = transform.Find ("room_button_main_menu" ).GetComponent<MenuButton> ();
			menuList.Add(mainMenuButton);
			instantiated = true;
		}
		mainMenuButton.Init (gameObject, "MainMenuButtonCallback", string.Empty);

		Transform mainMenuText = mainMenuButton.transform.Find("button/text");
		TextUtilities.SetText(mainMenuText, "Pause_Quit");
		TextUtilities.SetColor(mainMenuText, new UnityEngine.Color(0,0,0));
		mainMenuButton.ActivateAnimations();

		// Navigation buttons go to column 5 (main menu at row 0, exit at row 2) and column 0
		// (warlock, dress, almanac at rows 0 to 2); Restart rebuilds the same layout.
		if (instantiated) {

			Add(mainMenuButton, 5, 0);
			Add(exitButton, 5, 2);

			Add(warlockroomButton, 0, 0);
			Add(dressroomButton, 0, 1);

			Add(almanacButton, 0, 2);

			foreach (MenuButton button in menuList) {
				itemsEnabled.Add(button.transform);
			}
		}

		// Initial state matches SelectWarlockroom: the warlock room button is disabled and
		// circled, so it reads as the current room and cannot be re-selected.
		warlockroomButton.Disable(false);
		dressroomButton.Enable();
		almanacButton.Enable();
		warlockroomButtonCircle.SetActive(true);
		dressroomButtonCircle.SetActive(false);
		almanacButtonCircle.SetActive(false);
		warlockroomButtonCircle.SetActive(true);

		// Parented under the tower layer, so this menu follows that layer's transform and
		// lifetime.
		transform.parent = towerLayer.transform;

		// ShowInfo is registered for the open-information button and acts only on release.
		InputManager.GetThis().AddButtonListener(gameObject, (press)=>{ ShowInfo(press); }, InputButtonListener.ButtonType.OpenInformation);
	}

	/// <summary>
	/// Each room selector shows the circle on its own button, disables that button so the current
	/// room can't be chosen twice, enables the other two and asks towerLayer to switch rooms.
	/// </summary>
	void SelectWarlockroom(){
		almanacButtonCircle.SetActive(false);
		dressroomButtonCircle.SetActive(false);
		warlockroomButtonCircle.SetActive(true);
		warlockroomButton.Disable(false);
		dressroomButton.Enable();
		almanacButton.Enable();
		towerLayer.SelectWarlockroom();
	}

	void SelectDressroom(){
		almanacButtonCircle.SetActive(false);
		dressroomButtonCircle.SetActive(true);
		warlockroomButtonCircle.SetActive(false);
		warlockroomButton.Enable();
		dressroomButton.Disable(false);
		almanacButton.Enable();
		towerLayer.SelectDressroom();
	}

	/// <summary>
	/// The almanac button leads to towerLayer.SelectWitchroom.
	/// </summary>
	void SelectAlmanac(){
		almanacButtonCircle.SetActive(true);
		dressroomButtonCircle.SetActive(false);
		warlockroomButtonCircle.SetActive(false);
		warlockroomButton.Enable();
		dressroomButton.Enable();
		almanacButton.Disable(false);
		towerLayer.SelectWitchroom();
	}

	public bool BackEnabled(){
		// Exact float comparison against -120 (zTowerSceneUI - 20), the z that
		// ReorderExitButtonForMenu(true) writes; any other z reads as false.
		return exitButton.transform.position.z == zTowerSceneUI - 20f;
	}

	public bool Enabled(){
		// Checks active state (activeSelf), as toggled by Show, not the Enable/Disable state of
		// the buttons.
		return warlockroomButton.gameObject.activeSelf && dressroomButton.gameObject.activeSelf && almanacButton.gameObject.activeSelf; 
	}

	public void SetExitEnabled(bool enabled, bool fade = false){
		if (enabled){
			exitButton.Enable();
			mainMenuButton.Enable();
		} else {
			exitButton.Disable(false);
			mainMenuButton.Disable(false);
		}
	}

	private bool ExitEnabled(){
		return exitButton.IsEnabled() && mainMenuButton.IsEnabled();
	}

    //ENABLE DISABLE
    public void Show(bool show, bool fade){
		warlockroomButton.gameObject.SetActive(show);
		dressroomButton.gameObject.SetActive(show);
		almanacButton.gameObject.SetActive(show);
		exitButton.gameObject.SetActive(show);
		mainMenuButton.gameObject.SetActive(show);
	}

	/// <summary>
	/// After enabling or disabling everything, the button of the current room is disabled again, so
	/// it never becomes selectable; Tutorial has no case and leaves all buttons as set.
	/// </summary>
	public void SetEnabledAll(bool enable){
		if (enable){
			warlockroomButton.Enable();
			dressroomButton.Enable();
			almanacButton.Enable();
			exitButton.Enable();
			mainMenuButton.Enable();
		} else {
			warlockroomButton.Disable(false);
			dressroomButton.Disable(false);
			almanacButton.Disable(false);
			exitButton.Disable(false);
			mainMenuButton.Disable(false);
		}
		switch(type){
			case Room.Warlockroom:
				warlockroomButton.Disable(false);
				break;
				
			case Room.Dressroom:
				dressroomButton.Disable(false);
				break;
				
			case Room.Spellbook:
				almanacButton.Disable(false);
				break;
		}
	}

	/// <summary>
	/// Same as SetEnabledAll but leaves the exit and main-menu buttons untouched.
	/// </summary>
	public void SetEnabled(bool enable) {
		if (enable){
			warlockroomButton.Enable();
			dressroomButton.Enable();
			almanacButton.Enable();
		} else {
			warlockroomButton.Disable(false);
			dressroomButton.Disable(false);
			almanacButton.Disable(false);
		}
		switch(type){
			case Room.Warlockroom:
				warlockroomButton.Disable(false);
				break;

			case Room.Dressroom:
				dressroomButton.Disable(false);
				break;

			case Room.Spellbook:
				almanacButton.Disable(false);
				break;
		}
	}

	void ExitTower(){
		towerLayer.Exit();
	}

	/// <summary>
	/// Menu state uses backButtons[0] and z -120; otherwise it uses backButtons[1], and
	/// ReorderExitButtonForMenu moves the buttons.
	/// </summary>
	public void UpdateExitButtonForMenu(bool menu){
		if (menu){
			exitButton.SetImage(backButtons[0]);
		} else {
			exitButton.SetImage(backButtons[1]);
		}
		ReorderExitButtonForMenu(menu);
	}

	private void ReorderExitButtonForMenu(bool menu){
		if (menu){
			PositionUtilities.SetZ(exitButton.transform, zTowerSceneUI - 20f, true);
			PositionUtilities.SetZ(mainMenuButton.transform, zTowerSceneUI - 20f, true);
		} else {
			// Outside the menu state the exit button goes to z -129 and the main-menu button to
			// the z that PositionUtilities.ZOrderOfHighestChildren reports for the tower layer.
			PositionUtilities.SetZ(exitButton.transform, -129f, true);
			PositionUtilities.SetZ(mainMenuButton.transform, PositionUtilities.ZOrderOfHighestChildren(towerLayer.transform), true);
		}
	}

	public void HideExitButton(){
		exitButton.Hide();
		mainMenuButton.Hide();
	}

	public void ShowExitButton(){
		exitButton.Show();
		mainMenuButton.Show();
	}

	/// <summary>
	/// Leaves the tower, disables all five buttons so no further presses are handled, sets the
	/// player flag to show the main menu, plays the travel sound and switches to the run map layer.
	/// </summary>
	private void MainMenuButtonCallback(){
		ExitTower();
		exitButton.Disable(false);
		mainMenuButton.Disable(false);
		warlockroomButton.Disable(false);
		dressroomButton.Disable(false);
		almanacButton.Disable(false);
		PlayerData.GetThis().showMainMenu = true;
		AudioManager.PlaySound( SFX_map_travel, false, "SFX" );
		SceneManager.GetThis().ChangeLayer("RunMapScene", false);
	}

	//ELEMENT SELECTION
	public void UpdateAll(){
		switch(type){
			case Room.Warlockroom:
				TowerWarlockroomLayer warlockroom = (TowerWarlockroomLayer)towerLayer.actualLayer;
				if (warlockroom.slotAWarlock != null){
					elementSlotA = warlockroom.slotAWarlock.transform;
				} else {
					elementSlotA = null;
				}

				if (warlockroom.slotBWarlock != null){
					elementSlotB = warlockroom.slotBWarlock.transform;
				} else {
					elementSlotB = null;
				}
				break;

			// In the dressroom the dress maps to elementSlotA and the pet to elementSlotB.
			case Room.Dressroom:
				TowerDressroomLayer dressroom = (TowerDressroomLayer)towerLayer.actualLayer;
				if (dressroom.slotDress != null){
					elementSlotA = dressroom.slotDress.transform;
				} else {
					elementSlotA = null;
				}

				if (dressroom.slotPet != null){
					elementSlotB = dressroom.slotPet.transform;
				} else {
					elementSlotB = null;
				}
				break;
		}
	}

	/// <summary>
	/// An enabled MenuButton gets the base focus; in the Spellbook room, buttons outside menuList
	/// also get a tower circle. Any other element, or a button failing the check, is highlighted
	/// only with a tower circle.
	/// </summary>
	public override void Focus(Transform element){
		if (element.GetComponent<MenuButton>() != null && base.Check(element, true)){
			base.Focus(element);
			if (type == Room.Spellbook && !menuList.Contains(element.GetComponent<MenuButton>())){
				AddTowerCircle(element, false, Vector3.zero);
			}
		} else {
			AddTowerCircle(element, false, Vector3.zero);
		}
	}

	/// <summary>
	/// Mirror of Focus that removes the circle through the selected room layer; nothing happens
	/// unless the element passes Check with the enabled requirement.
	/// </summary>
	public override void NoFocus(Transform element){
		if (Check(element, true)){
			if (element.GetComponent<MenuButton>() != null && base.Check(element, true)){
				base.NoFocus(element);
				if (type == Room.Spellbook && !menuList.Contains(element.GetComponent<MenuButton>())){
					towerLayer.selectedLayer.RemoveTowerCircle(element);
				}
			} else {
				towerLayer.selectedLayer.RemoveTowerCircle(element);
			}
		}
	}

	/// <summary>
	/// Destroys any existing "tower_circle" child first, so an element carries at most one fresh
	/// circle from this call. A position of Vector3.zero means none was given: the circle sits at
	/// local (0,0,-30). Otherwise it goes to that world point pushed 30 toward the camera, e.g.
	/// (2,1,-100) becomes (2,1,-130).
	/// </summary>
	public void AddTowerCircle(Transform element, bool green, Vector3 position){
		if (element != null){
			foreach(Transform child in element){
				if (child.name == "tower_circle"){
					DelayDestroy.Run(child.gameObject, 0f);
				}
			}
			towerLayer.selectedLayer.PlayWarlockPick();
			TowerCircle towerCircle = null;
			towerCircle = (CacheManager.GetThis().GetFromCache("tower_circle", "objects").GetComponent<TowerCircle>()).Init();
			towerCircle.transform.parent = element;
			towerCircle.Untint();
			towerList.Add(towerCircle);
			if (position == Vector3.zero) {
				towerCircle.transform.localPosition = new Vector3(0f, 0f, -30);
			} else {
				position.z += -30f;
				towerCircle.transform.position = position;
		}
			if (green){
				towerCircle.TintGreen();
			}
			towerCircle.Activate();
		}
	}

	/// <summary>
	/// Accept does nothing without a cursor cell or while the parent is inactive; MenuButton cells
	/// use the base behaviour. Other cells respond only to non-touch input and only when enabled in
	/// itemsEnabled.
	/// </summary>
	protected override void Accept(bool touch){
		if (row == -1 || col == -1 || !parent.activeInHierarchy){
			return;
		}

		if (menu[col, row].GetComponent<MenuButton>() != null){
			base.Accept(touch);
			return;
		}

		if (!touch && Check(menu[col,row], true)){
			// Accepting a filled slot while not Equiping unequips it. Because status is checked
			// here, a slot accepted while Equiping falls through to the drop branch instead.
			if ((menu[col, row] == slotA || menu[col, row] == slotB) && status != Status.Equiping){
				switch(type){
					case Room.Warlockroom:
						Transform selectedWarlock = null;
						// The chosen slot's warlock is sent back to the position indexed by its
						// Warlock.type, then unequipped from slot A or B.
						if (menu[col, row] == slotA){
							selectedWarlock = elementSlotA;
						} else if (menu[col, row] == slotB){
							selectedWarlock = elementSlotB;
						}
						towerLayer.selectedLayer.ReturnElement(selectedWarlock, ((TowerWarlockroomLayer)towerLayer.selectedLayer).warlockPositions[(int)selectedWarlock.GetComponent<Warlock>().type], true);
						((TowerWarlockroomLayer)towerLayer.selectedLayer).UnequipWarlock(menu[col, row] == slotA);
						ReturningTactil(selectedWarlock);
						break;

					case Room.Dressroom:
						// In the dressroom every slot cell is slotA, so accepting any of them
						// returns both the dress and the pet to their type-indexed positions.
						if (elementSlotA != null){
							towerLayer.selectedLayer.ReturnElement(elementSlotA, ((TowerDressroomLayer)towerLayer.selectedLayer).dressPositions[(int)elementSlotA.GetComponent<Dress>().type], true);
							((TowerDressroomLayer)towerLayer.selectedLayer).UnequipDress();
						}
						if (elementSlotB != null){
							towerLayer.selectedLayer.ReturnElement(elementSlotB, ((TowerDressroomLayer)towerLayer.selectedLayer).petPositions[(int)elementSlotB.GetComponent<Pet>().type], true);
							((TowerDressroomLayer)towerLayer.selectedLayer).UnequipPet();
						}
						ReturningTactil(elementSlotA);
						ReturningTactil(elementSlotB);
						break;
				}
				towerLayer.selectedLayer.RemoveTowerCircle(menu[col, row]);
			} else if (status == Status.Idle){

				// First step of equipping: remember the item, circle it in green, then move the
				// cursor to the slot and restrict input to the slots.
				selectedItem = menu[col, row];
				AddTowerCircle(selectedItem, true, Vector3.zero);
				EnableSelectSlot(true);
			} else if (status == Status.Equiping){
				towerLayer.selectedLayer.PlayWarlockMove();
				switch(type){
					case Room.Warlockroom:
						((TowerWarlockroomLayer)towerLayer.selectedLayer).DropWarlock(selectedItem.GetComponent<Warlock>(), menu[col, row]==slotA);
						break;

					case Room.Dressroom:
						// The dressroom has a single slot cell, so the held item's component
						// decides whether it drops as a dress or as a pet.
						if (selectedItem.GetComponent<Dress>() != null){
							((TowerDressroomLayer)towerLayer.selectedLayer).DropDress(selectedItem.GetComponent<Dress>());
						} else if (selectedItem.GetComponent<Pet>() != null){
							((TowerDressroomLayer)towerLayer.selectedLayer).DropPet(selectedItem.GetComponent<Pet>());
						}
						break;

					case Room.Tutorial:
						TowerWarlockroomTutorial tutorial = (TowerWarlockroomTutorial)towerLayer.selectedLayer;
						// In tutorial state B the tutorial is advanced one step before the warlock
						// is dropped.
						if (tutorial.status == TowerWarlockroomTutorial.TutorialStatus.B){
							tutorial.CheckTutorialStep();
						}
						tutorial.DropWarlock(selectedItem.GetComponent<Warlock>(), menu[col, row]==slotA);
						break;
				}

				towerLayer.selectedLayer.RemoveTowerCircle(selectedItem);
			}
		}
	}

	/// <summary>
	/// Called after an element leaves a slot. UpdateAll re-reads the layer, then the matching
	/// cached field is cleared in case the layer still references the element; the slot circles are
	/// removed and input returns to Idle.
	/// </summary>
	public void ReturningTactil(Transform element){
		UpdateAll();
		towerLayer.selectedLayer.RemoveTowerCircle(slotA);
		towerLayer.selectedLayer.RemoveTowerCircle(slotB);
		selectedItem = null;
		if (element == elementSlotA){
			elementSlotA = null;
		} else if (element == elementSlotB){
			elementSlotB = null;
		}
		EnableSelectSlot(false);
	}

	/// <summary>
	/// Touch path after an element lands in a slot: slot true records it as elementSlotA, false as
	/// elementSlotB, then input returns to Idle.
	/// </summary>
	public void SelectedTactil(Transform selected, bool slot){
		UpdateAll();
		if (slotA != null){
			towerLayer.selectedLayer.RemoveTowerCircle(slotA);
		}
		if (slotB != null){
			towerLayer.selectedLayer.RemoveTowerCircle(slotB);
		}
		selectedItem = selected;
		if (slot){
			elementSlotA = selected;
		} else {
			elementSlotB = selected;
		}
		EnableSelectSlot(false);
	}

	/// <summary>
	/// With enable, status becomes Equiping, the cursor jumps to the slotA cell and only slotA
	/// (plus slotB in the warlock room) stays enabled. In the dressroom slotA fills rows 0 to 2,
	/// and the scan keeps the last match, so the cursor lands on row 2.
	/// </summary>
	void EnableSelectSlot(bool enable){
		if (enable){
			status = Status.Equiping;
			towerLayer.selectedLayer.PlayWarlockMove();
			itemsEnabled.Clear();
			for (int c = 0; c < colLength; c++){
				for (int r = 0; r < rowLength; r++){
					// itemsEnabled was just cleared, so Check here passes any active cell.
					if (Check(menu[c, r])){
						if (menu[c, r] == slotA){
							col = c;
							row = r;
						}
					}
				}
			}
			itemsEnabled.Add(slotA);
			if (type == Room.Warlockroom){
				itemsEnabled.Add(slotB);
			}
		} else {
			// Rebuilds input from every active cell and removes their circles; in the tutorial
			// only the Nostradamus warlock stays pickable.
			itemsEnabled.Clear();
			for (int c = 0; c < colLength; c++){
				for (int r = 0; r < rowLength; r++){
					if (Check(menu[c, r])){
						towerLayer.selectedLayer.RemoveTowerCircle(menu[c,r]);
						if (type == Room.Tutorial){
							if (menu[c, r].GetComponent<Warlock>() != null && menu[c, r].GetComponent<Warlock>().type == Warlock.Type.Nostradamus){
								itemsEnabled.Add(menu[c, r]);
							}
						} else {
							itemsEnabled.Add(menu[c, r]);
						}
					}
				}
			}
			// Equipped elements are taken out because they sit in a slot. An empty slot's cell is
			// taken out because there is nothing there to unequip.
			if (type == Room.Warlockroom || type == Room.Tutorial){
				if (elementSlotA != null){
					itemsEnabled.Remove(elementSlotA);
				} else {
					itemsEnabled.Remove(slotA);
				}
				if (elementSlotB != null){
					itemsEnabled.Remove(elementSlotB);
				} else {
					itemsEnabled.Remove(slotB);
				}
			} else if (type == Room.Dressroom){
				if (elementSlotA != null){
					itemsEnabled.Remove(elementSlotA);
				}
				if (elementSlotB != null){
					itemsEnabled.Remove(elementSlotB);
				}
				// The dressroom slot cell stays enabled while either the dress or the pet is
				// equipped.
				if (elementSlotA == null && elementSlotB == null){
					itemsEnabled.Remove(slotA);
				}
			}
			towerLayer.selectedLayer.CancelAllDraggingElements(true);
			status = Status.Idle;
		}
	}

	/// <summary>
	/// Same rebuild as EnableSelectSlot(false), except circles go back to the cache directly; Find
	/// returns only the first "tower_circle" child of each cell.
	/// </summary>
	public void Pressing(){
		itemsEnabled.Clear();
		for (int c = 0; c < colLength; c++){
			for (int r = 0; r < rowLength; r++){
				if (Check(menu[c, r])){
					if (menu[c,r].Find("tower_circle") != null){
						CacheManager.GetThis().ReturnToCache(menu[c,r].Find("tower_circle").gameObject);
					}
					if (type == Room.Tutorial){
						if (menu[c, r].GetComponent<Warlock>() != null && menu[c, r].GetComponent<Warlock>().type == Warlock.Type.Nostradamus){
							itemsEnabled.Add(menu[c, r]);
						}
					} else {
						itemsEnabled.Add(menu[c, r]);
					}
				}
			}
		}
		if (type == Room.Warlockroom || type == Room.Tutorial){
			if (elementSlotA != null){
				itemsEnabled.Remove(elementSlotA);
			} else {
				itemsEnabled.Remove(slotA);
			}
			if (elementSlotB != null){
				itemsEnabled.Remove(elementSlotB);
			} else {
				itemsEnabled.Remove(slotB);
			}
		} else if (type == Room.Dressroom){
			if (elementSlotA != null){
				itemsEnabled.Remove(elementSlotA);
			}
			if (elementSlotB != null){
				itemsEnabled.Remove(elementSlotB);
			}
			if (elementSlotA == null && elementSlotB == null){
				itemsEnabled.Remove(slotA);
			}
		}
		towerLayer.selectedLayer.CancelAllDraggingElements(true);
		status = Status.Idle;
	}

	/// <summary>
	/// A non-touch cancel outside the tutorial drops any held item and returns to Idle.
	/// </summary>
	public override void Cancel(bool touch){
		if (!touch && type != Room.Tutorial){
			EnableSelectSlot(false);
		}
	}

	/// <summary>
	/// Placing a cell also whitelists it, so cells added through Add are selectable until the next
	/// rebuild of itemsEnabled.
	/// </summary>
	public override void Add(Transform item, int c, int r){
		menu[c, r] = item;
		itemsEnabled.Add(item);
	}

	/// <summary>
	/// Clears the grid and slots for a new room and re-derives type. An unfinished tutorial is
	/// tested first, before the warlock room; if no layer type matches, type keeps its previous
	/// value. Slots stay empty until AddSlots is called.
	/// </summary>
	public void Restart(){
		itemsEnabled.Clear();
		slotA = null;
		slotB = null;
		menu = new Transform[colLength, rowLength];
		ResetIndex();

		if (towerLayer.actualLayer is TowerWarlockroomTutorial && ((TowerWarlockroomTutorial)towerLayer.actualLayer).status != TowerWarlockroomTutorial.TutorialStatus.Ended){
			type = Room.Tutorial;
		} else if (towerLayer.actualLayer is TowerWarlockroomLayer){
			type = Room.Warlockroom;
		} else if (towerLayer.actualLayer is TowerDressroomLayer){
			type = Room.Dressroom;
		} else if (towerLayer.actualLayer is TowerSpellbookLayer){
			type = Room.Spellbook;
		}
		Add(mainMenuButton, 5, 0);
		Add(exitButton, 5, 2);

		Add(warlockroomButton, 0, 0);
		Add(dressroomButton, 0, 1);

		Add(almanacButton, 0, 2);

		foreach (MenuButton button in menuList) {
			itemsEnabled.Add(button.transform);
		}
	}

	/// <summary>
	/// Acts on release only. With no cursor cell it focuses the first enabled cell, scanning
	/// columns and then rows. Otherwise it shows info for the cursor cell, with a slot cell
	/// replaced by its equipped element, which may be null.
	/// </summary>
	void ShowInfo(bool press) {
		if (press) {
			return;
		}

		if (row == -1 && col == -1) {
			col = 0;
			row = 0;
			for (int c = 0; c < colLength; c++){
				for (int r = 0; r < rowLength; r++){
					if (Check(menu[c, r], true)){
						col = c;
						row = r;
						Focus(menu[col, row]);
						return;
					}
				}
			}
		} else {
			Transform element = menu[col, row];
			if (element == slotA) {
				element = elementSlotA;
			} else if (element == slotB) {
				element = elementSlotB;
			}
			towerLayer.ShowInfoWithElement(element);
		}
	}

	/// <summary>
	/// Puts slotA at row 0 of column c. Outside the dressroom slotB takes row 2. In the dressroom
	/// slotA fills all three rows, so any row in that column selects the single slot; type must
	/// already be set, as Restart does.
	/// </summary>
	public void AddSlots(Transform slotAIn, Transform slotBIn, int c){
		slotA = slotAIn;
		menu[c, 0] = slotA;
		if (type != Room.Dressroom){
			slotB = slotBIn;
			menu[c, 2] = slotB;
		} else {
			menu[c, 1] = slotA;
			menu[c, 2] = slotA;
		}
	}

    /// <summary>
    /// An enabled-listed MenuButton defers to the base check. Any other active element passes
    /// unless checkEnabled is set, in which case it must also be in itemsEnabled; a null or
    /// inactive element fails.
    /// </summary>
    public override bool Check(Transform element, bool checkEnabled = false) {
		if (element != null && itemsEnabled.Contains(element) && element.GetComponent<MenuButton>()){
        	return base.Check(element, checkEnabled);
        } else if (element != null && element.gameObject.activeInHierarchy) {
			if (checkEnabled && !itemsEnabled.Contains(element)) {
				return false;
			}
			return true;
		}
		return false;
    }
}
