/*
 * Runs the tower's dressing room, where the player equips one unlocked dress (hat) and one pet by
 * dragging it onto the witch. InitComponent rebuilds the shelf objects from PlayerData, with each
 * item's slot chosen by its type index, and wires every one to InputManager touch, move and cancel
 * callbacks. Dragging an equipped item unequips it, and a drag released over the witch equips it.
 * Otherwise the item slides back to its shelf slot. Equip and unequip keep slotDress, slotPet,
 * PlayerData and the tower menu in step. On transition enter, the saved choices are re-equipped
 * once the tower layer has picked its active layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class TowerDressroomLayer : TowerBaseLayer {

	/// <summary>
	/// The dress currently worn by the witch, or null; shared by the touch, equip and transition
	/// code.
	/// </summary>
	public Dress slotDress = null;

	/// <summary>
	/// The pet currently placed at the tower's pet position, or null.
	/// </summary>
	public Pet slotPet = null;

	/// <summary>
	/// Only the dresses the player has unlocked, rebuilt on each InitComponent.
	/// </summary>
	List<Dress> dressArray;
	List<Pet> petArray;

	/// <summary>
	/// Shelf slots indexed by type value, so type 0 goes to (-85, 350, zTowerElements).
	/// </summary>
	public List<Vector3> dressPositions;
	public List<Vector3> petPositions;

	int dressAmount;
	int petAmount;

	static TowerDressroomLayer this_towerDressroomLayer = null;

	/// <summary>
	/// Lazily takes the layer from the cache once and returns the same instance on later calls.
	/// </summary>
	public static TowerDressroomLayer GetThis() {
		if (this_towerDressroomLayer == null) {
			GameObject obj = CacheManager.GetThis().GetFromCache ("tower_dress_room_layer", "tower");
			this_towerDressroomLayer = obj.GetComponent<TowerDressroomLayer>();
		}
		return this_towerDressroomLayer;
	}

	/// <summary>
	/// Reparents the shared instance and rebuilds its contents on every call.
	/// </summary>
	public static TowerDressroomLayer Init(Transform parent) {
		GetThis ().transform.parent = parent;
		this_towerDressroomLayer.InitComponent ();
		return this_towerDressroomLayer;
	}



	//init component after prefab is loaded
	public void InitComponent() {
		InitBase ();

		//cache base elements
		if (cache["Tower_Room_HatsPets"] == null) {
			cache.Add("Tower_Room_HatsPets", StringResources.GetThis().GetString("Tower_Room_HatsPets"));
			cache.Add("Tower_NoDresses", TextUtilities.WrapText(Balloon.maxTextWidth, towerNameLabel.GetComponent<TextMesh>(), StringResources.GetThis().GetString("Tower_NoDresses")));
		}
		TextUtilities.SetText (towerNameLabel, cache.GetKey<string>("Tower_Room_HatsPets"));

		//init background
		if (background == null) {
			background = TowerBackground.Init (TowerBackground.TowerRoom.Dress);
			background.transform.parent = transform;
		}
		background.transform.localPosition = new Vector3 (0, 0, zTowerBackground);

		//clean all slots and draggeds
		slotDress = null;

		dressPositions = new List<Vector3>();
		dressPositions.Add(new Vector3(-85, 350, zTowerElements));
		dressPositions.Add(new Vector3(-85, 75, zTowerElements));
		dressPositions.Add(new Vector3(-85, -200, zTowerElements));

		petPositions = new List<Vector3>();
		petPositions.Add(new Vector3(300, 240, zTowerElements));
		petPositions.Add(new Vector3(300, -40, zTowerElements));
		petPositions.Add(new Vector3(300, -40 - 280, zTowerElements));

		//destoy all existing dresses
		if (dressArray != null) {
			foreach (Dress dress in dressArray) {
				Destroy(dress.gameObject);
			}
		}
		
		//destroy all existing pets
		if (petArray != null) {
			foreach (Pet pet in petArray) {
				Destroy(pet.gameObject);
			}
		}
		
		//create arrays
		dressArray = new List<Dress>();
		petArray = new List<Pet>();

		// Each type is visited by its index, and that index also picks the shelf slot from
		// dressPositions.
		for (int i = 0; i < Dress.kDressAmount; i++) {
			Dress dress = null;
			if (PlayerData.GetThis().unlockedDress((Dress.Type) i)) {
				GameObject dressObject = CacheManager.GetThis().GetFromCache("dress", "objects");
				dress = dressObject.GetComponent<Dress>();
				if (dress != null) {
					dress.Init((Dress.Type) i);
					dress.transform.parent = transform;
					dress.transform.localPosition = dressPositions[i];
					// The x scale of -1 mirrors items on the shelf, and equipping restores a
					// positive scale.
					dress.transform.localScale = new Vector3(-1f, 1, 1);
					dress.transform.SetZ (zTowerElements, true);
					dressArray.Add(dress);
					// The dress variable is declared inside the loop, so each delegate captures
					// its own item rather than the last one created.
					InputManager.GetThis().AddTouchListener(dress.gameObject, delegate(bool touch, Vector2 pos) {this.Touch (touch, dress.transform);});
					InputManager.GetThis().AddMoveListener(dress.gameObject, delegate(Vector2 pos, int touchId){this.TouchMoved (false, pos, dress.transform, touchId);});
					InputManager.GetThis().AddCancelListener(dress.gameObject, delegate(bool cancel, Vector2 pos){this.TouchMoved(cancel, Camera.main.ScreenToWorldPoint (Input.mousePosition), dress.transform);});
				}
			}
		}

		for (int i = 0; i < Pet.kPetAmount; i++) {
			Pet pet = null;
			if (PlayerData.GetThis().unlockedPet((Pet.Type) i)) {
				pet = Pet.PetWithType ((Pet.Type) i);

				if (pet != null) {
					// Reparented first, so the slot position is taken in this room's space.
					pet.transform.name = pet.transform.name + "_dresroom";
					pet.transform.parent = transform;
					pet.transform.localPosition = petPositions [i];
					pet.transform.localScale = new Vector3 (-1f, 1, 1);
					petArray.Add(pet);
					pet.transform.SetZ (zTowerElements, true);
					InputManager.GetThis().AddTouchListener(pet.gameObject, delegate(bool touch, Vector2 pos) {this.Touch (touch, pet.transform);});
					InputManager.GetThis().AddMoveListener(pet.gameObject, delegate(Vector2 pos, int touchId){this.TouchMoved (false, pos, pet.transform, touchId);});
					InputManager.GetThis().AddCancelListener(pet.gameObject, delegate(bool cancel, Vector2 pos){this.TouchMoved(cancel, Camera.main.ScreenToWorldPoint (Input.mousePosition), pet.transform);});
				}
			}
		}

	}

	/// <summary>
	/// Polls once per frame until towerLayer.actualLayer is set, then equips the saved dress and
	/// pet. If a saved type is not unlocked, the lookup gives null and the Equip call only
	/// refreshes the menu.
	/// </summary>
	protected IEnumerator WaitUntilSelectedLayer() {
		
		while (towerLayer.actualLayer == null) {
			yield return null;
		}

		EquipDress (DressForType (PlayerData.GetThis().dress));
		EquipPet (PetForType (PlayerData.GetThis().pet));
	}
	
	public override void CheckText() {
		
		// The message shows only when neither a dress nor a pet is unlocked; otherwise any open
		// left balloon is hidden.
		if (dressArray.Count == 0 && petArray.Count == 0) {
			ShowLeftDialog(cache.GetKey<string>("Tower_NoDresses"));
		} else {
			if (leftBalloon != null) {
				leftBalloon.Hide();
			}
		}
	}
	
	protected override void TouchEnded(Transform element) {

		base.TouchEnded ( element);
		// A touch that never moved is a tap, and it leaves the element where it is.
		if (!moved) {
			return;
		}

		
		if (element.GetComponent<Dress>() != null) {
			RemoveTowerCircle(element);
			PlayWarlockMove();
			// The item counts as dropped when its local position collides with the witch;
			// otherwise it animates back to the slot for its type.
			if ( PositionUtilities.CheckCollision(towerLayer.witch.transform, element.localPosition, element.localPosition)) {
				DropDress(element.GetComponent<Dress>());
			} else {
				ReturnElement(element, dressPositions[(int) element.GetComponent<Dress>().type], true);
			}
			
		} else if (element.GetComponent<Pet>() != null) {
			RemoveTowerCircle(element);
			PlayWarlockMove();
			if ( PositionUtilities.CheckCollision(towerLayer.witch.transform , element.localPosition, element.localPosition)) {
				DropPet(element.GetComponent<Pet>());
			} else {
				ReturnElement(element, petPositions[(int) element.GetComponent<Pet>().type], true);
			}
		}

		Moveing ();
	}
	
	protected override void TouchMoved(bool cancel, Vector2 pos, Transform element, int touchId = 0) {
		// A cancel, or movement locked by stopMove, ends handling before the base class records
		// anything.
		if (cancel || stopMove) {
			return;
		}

		base.TouchMoved (cancel, pos, element);

		// The base call sets moved while the drag is still within 10 units of where it began, so
		// the unequip and drag steps below run only once it has left that spot.
		if (moved) {
			return;
		}

		//dragging an element that was already equipped
		if (element.GetComponent<Dress> () != null && slotDress == element.GetComponent<Dress>()) {
			UnequipDress();
			towerLayer.UpdateWitch(element.GetComponent<Dress>().type, false);
			this.StartCoroutine (FadeTo.GetThis().Run (element.transform, 0, 1));
			element.GetComponent<Dress>().ResumeSchedulerAndActions();
		} else if (element.GetComponent<Pet> () != null && slotPet == element.GetComponent<Pet>()) {
			UnequipPet();
			this.StartCoroutine (FadeTo.GetThis().Run (element.transform, 0, 1));
		}

		DragTouchedElement (pos, element);
		
		// The circle under the dragged item turns green while it is over the witch, as a preview
		// of a successful drop.
		if (PositionUtilities.CheckCollision(towerLayer.witch.transform , element.localPosition, element.localPosition)) {
			if (element.transform.Find("tower_circle") != null) {
				element.transform.Find("tower_circle").GetComponent<TowerCircle>().TintGreen();
			}
		} else {
			if (element.transform.Find("tower_circle") != null) {
				element.transform.Find("tower_circle").GetComponent<TowerCircle>().Untint();
			}
		}
	}
	
	public override void CancelAllDraggingElements(bool anim) {
		
		// Only the single tracked draggedElement is returned, to the slot for its type.
		if (draggedElement != null) {
			RemoveTowerCircle(draggedElement);
			if (draggedElement.GetComponent<Dress>() != null) {
				ReturnElement(draggedElement, dressPositions[(int) draggedElement.GetComponent<Dress>().type], anim);
			} else if (draggedElement.GetComponent<Pet>() != null) {
				ReturnElement(draggedElement, petPositions[(int) draggedElement.GetComponent<Pet>().type], anim);
			}
		}	
	}
	
	#region DRESS STUFF

	/// <summary>
	/// Linear search of the unlocked dresses; returns null when the type was never unlocked.
	/// </summary>
	Dress DressForType(Dress.Type dressType) {
		foreach (Dress dress in dressArray) {
			if (dress.type == dressType) {
				return dress;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Equips the dress, then plays the aura and a one-second particle burst at the dress's new
	/// position on the witch.
	/// </summary>
	public void DropDress(Dress dress) {
		EquipDress(dress);
		
		CityAura.Init(towerLayer.witch.transform.position, 1f, 1f);
		GameObject particle = CacheManager.GetThis().GetFromCache("equip_hat", "particles");
		particle.transform.position = dress.transform.position;
		particle.GetComponent<ParticleSystem>().Play();
		DelayDestroy.Run(particle, 1);
		towerLayer.menu.UpdateAll();
	}
	
	public void EquipDress(Dress dress) {
		// A null dress only refreshes the menu.
		if (dress != null) {
			
			
			draggedElement = null;
			dress.transform.Find("image").gameObject.SetActive(false);
			dress.transform.Find("shadow").gameObject.SetActive(false);
			
			// A different dress already worn is made visible and sent back to its shelf slot
			// before the new one takes its place.
			if (slotDress != null && slotDress.type != dress.type) {
				
				slotDress.transform.Find("image").gameObject.SetActive(true);
				slotDress.transform.Find("shadow").gameObject.SetActive(true);
				towerLayer.menu.ReturningTactil(slotDress.transform);
				ReturnElement(slotDress.transform, dressPositions[(int)slotDress.type], true);
				
			}
			
			
			// The fade runs on towerLayer, so its lifetime is tied to that object rather than to
			// this layer.
			towerLayer.StartCoroutine(FadeTo.GetThis().Run(dress.transform, 0, 0));
			dress.PauseSchedulerAndActions();
			
			// The worn dress sits at the witch's local position at normal scale, with its image
			// and shadow hidden.
			dress.transform.localPosition = towerLayer.witch.transform.localPosition;
			dress.transform.localScale = Vector3.one;
			dress.transform.SetZ(zTowerElements, true);
			dress.DoIdleAnimation();
			slotDress = dress;
			
			// The choice is saved in PlayerData, so WaitUntilSelectedLayer can restore it later.
			PlayerData.GetThis().dress = dress.type;
			towerLayer.UpdateWitch(Dress.Type.Default, false);
			
			towerLayer.menu.SelectedTactil(dress.transform, true);
			
		}
		towerLayer.menu.UpdateAll();
	}
	
	/// <summary>
	/// Expects slotDress to be non-null; the caller in TouchMoved checks this first.
	/// </summary>
	public void UnequipDress() {

		towerLayer.menu.ReturningTactil(slotDress.transform);
		slotDress.transform.Find("image").gameObject.SetActive(true);
		slotDress.transform.Find("shadow").gameObject.SetActive(true);
		slotDress = null;
		
		// Resets the saved dress to Default, which the witch is also redrawn with.
		PlayerData.GetThis().dress = Dress.Type.Default;
		
		towerLayer.UpdateWitch(Dress.Type.Default, false);

		towerLayer.menu.UpdateAll();
	}
	#endregion
	
	#region PET STUFF
	
	Pet PetForType(Pet.Type petType) {
		foreach (Pet pet in petArray) {
			if (pet.type == petType) {
				return pet;
			}
		}
		return null;
	}

	/// <summary>
	/// Same sequence as DropDress, but the aura is centred on the pet rather than on the witch.
	/// </summary>
	public void DropPet(Pet pet) {
		EquipPet(pet);
		
		CityAura.Init(pet.transform.position, 1f, 1f);
		GameObject particle = CacheManager.GetThis().GetFromCache("equip_pet", "particles");
		particle.transform.position = pet.transform.position;
		particle.GetComponent<ParticleSystem>().Play();
		DelayDestroy.Run(particle, 1);
		towerLayer.menu.UpdateAll();
	}

	public void EquipPet(Pet petEquip) {
		if (petEquip != null) {
			
			draggedElement = null;
			petEquip.Show(false);
			
			// Pets are compared by reference, while dresses are compared by type.
			if (slotPet != null && slotPet != petEquip) {
				slotPet.Show(true);
				towerLayer.menu.ReturningTactil(slotPet.transform);
				ReturnElement(slotPet.transform, petPositions[(int)slotPet.type], true);
			}
			
			CacheManager.GetThis().StartCoroutine(FadeTo.GetThis().Run(petEquip.transform, 0, 0));
			
			petEquip.transform.localPosition = towerLayer.towerPetPosition;
			// The equipped pet sits one unit off zTowerElements, at the tower's pet position.
			petEquip.transform.SetZ(zTowerElements-1, true);
			petEquip.DoIdleAnimation();
			petEquip.transform.localScale = new Vector3(1, 1, 1);
			slotPet = petEquip;
			
			PlayerData.GetThis().pet = petEquip.type;
			
			towerLayer.UpdatePet();
			towerLayer.menu.SelectedTactil(petEquip.transform, false);
			
		}
		towerLayer.menu.UpdateAll();
	}


	
	/// <summary>
	/// Expects slotPet to be non-null, and saves Pet.Type.None as the player's choice.
	/// </summary>
	public void UnequipPet() {
		towerLayer.menu.ReturningTactil(slotPet.transform);
		slotPet.Show(true);
		slotPet = null;
		
		PlayerData.GetThis().pet = Pet.Type.None;
		
		towerLayer.UpdatePet();
		
		
		towerLayer.menu.UpdateAll();
	}
	#endregion
	

	
	/// <summary>
	/// Dress actions are paused and the placed pet is deactivated while the room is left;
	/// PrepareTransitionEnter undoes both.
	/// </summary>
	public override void PrepareTransitionExit() {
		base.PrepareTransitionExit ();
		
		//pause schedulers
		foreach (Dress dress in dressArray) {
			dress.PauseSchedulerAndActions();
		}
		if (slotPet != null) {
			slotPet.gameObject.SetActive(false);
		}

	}
	
	public override void PrepareTransitionEnter() {
		base.PrepareTransitionEnter ();
		
		//resume schedulers
		foreach (Dress dress in dressArray) {
			dress.ResumeSchedulerAndActions();
		}

		towerLayer.menu.Restart ();

		// The coroutine re-equips the saved items only after towerLayer has chosen its actual
		// layer.
		StartCoroutine (WaitUntilSelectedLayer ());

		//add pet to menu
		for (int i = 0; i < petArray.Count; i++) {
			switch (petArray[i].type)
			{
			case Pet.Type.Turtle:
				towerLayer.menu.Add(petArray[i].transform, 2, 0);
				break;
			case Pet.Type.Unisheep:
				towerLayer.menu.Add(petArray[i].transform, 2, 1);
				break;
			case Pet.Type.Lovehamster:	
				towerLayer.menu.Add(petArray[i].transform, 2, 2);
				break;
			}
		}
		
		//add dresses to menu
		for (int i = 0; i < dressArray.Count; i++) {
			switch (dressArray[i].type)
			{
			case Dress.Type.Red:
				towerLayer.menu.Add(dressArray[i].transform, 3 , 0);
				break;
			case Dress.Type.Yellow:
				towerLayer.menu.Add(dressArray[i].transform, 3 , 1);
				break;
			case Dress.Type.Green:
				towerLayer.menu.Add(dressArray[i].transform, 3 , 2);
				break;
			}
		}
		
		// Slot markers are added after all items, then the equipped dress and pet are marked
		// selected again, since Restart came earlier.
		towerLayer.menu.AddSlots(slotAPosition, slotBPosition, 4);
		
		
		if (slotDress != null) {
			towerLayer.menu.SelectedTactil(slotDress.transform, true);
		}
		if (slotPet != null) {
			towerLayer.menu.SelectedTactil(slotPet.transform, false);
		}
		if (slotPet != null) {
			slotPet.gameObject.SetActive(true);
		}


	}

}
