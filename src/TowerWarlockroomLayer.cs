/*
 * Builds the warlock room as a cached singleton. It places each warlock the player owns at a fixed
 * home spot and lets the player drag them onto two equip slots, A and B. InitComponent reuses
 * warlock objects already under the layer or either slot before creating new ones, and wires
 * touch, move and cancel listeners. TouchMoved drags and tints the circle over a slot, and
 * TouchEnded drops into a slot or sends the warlock home. EquipWarlock keeps the slot fields, the
 * slot parenting and PlayerData.warlockA/warlockB in step. On entry, the saved selection is
 * re-equipped once towerLayer.actualLayer is set, and the menu grid is rebuilt.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using SimpleJSON;

public class TowerWarlockroomLayer : TowerBaseLayer 
{
	/// <summary>
	/// Home position per Warlock.Type value, six entries, indexed by (int)type throughout.
	/// </summary>
	public List<Vector3> warlockPositions;
	/// <summary>
	/// Holds only owned warlocks, in type order, so a list index need not equal the type; lookups
	/// go through warlock.type.
	/// </summary>
	protected List<Warlock> warlockArray;

	public Warlock slotAWarlock;
	public Warlock slotBWarlock;

	int warlockAmount;

	/// <summary>
	/// Named values for the bool slot argument: true is slot A, false is slot B.
	/// </summary>
	const bool slotA = true;
	const bool slotB = false;

	private static TowerWarlockroomLayer this_towerWarlockroomLayer;
	public static TowerWarlockroomLayer GetThis() {
		if(this_towerWarlockroomLayer == null) {
			GameObject towerGameObject = CacheManager.GetThis().GetFromCache("tower_warlock_room_layer", "tower");
			this_towerWarlockroomLayer = towerGameObject.GetComponent<TowerWarlockroomLayer>();
		}
		// Unlike the spellbook layer, this reactivates the object on every call.
		this_towerWarlockroomLayer.gameObject.SetActive(true);
		return this_towerWarlockroomLayer;
	}

	public static TowerWarlockroomLayer Init(Transform parent) {
		TowerWarlockroomLayer.GetThis().transform.parent = parent;
		this_towerWarlockroomLayer.InitComponent();
		return this_towerWarlockroomLayer;
	}
		
	/// <summary>
	/// Rebuilds positions, clears both slots and rebuilds warlockArray on every call; the title and
	/// no-warlocks text are cached once.
	/// </summary>
	public virtual void InitComponent() {
		InitBase();

		// GUI
		if(cache["Tower_Room_Warlocks"] == null) {
			cache.Add("Tower_Room_Warlocks", StringResources.GetThis().GetString("Tower_Room_Warlocks", string.Empty));
			// Wraps the no-warlocks text to the balloon width; both keys are added together, only
			// when the title key is missing.
			cache.Add("Tower_NoWarlocks", TextUtilities.WrapText(Balloon.maxTextWidth, towerNameLabel.GetComponent<TextMesh>(), StringResources.GetThis().GetString("Tower_NoWarlocks", string.Empty)));
		}
		TextUtilities.SetText(towerNameLabel, cache.GetKey<string>("Tower_Room_Warlocks"), false);

		// Background
		if(background == null) {
			background = TowerBackground.Init(TowerBackground.TowerRoom.Warlock);
			background.transform.parent = transform;
		}
		background.transform.localPosition = new Vector3(0, 0, zTowerBackground);
		
		// Warlocks
		warlockPositions = new List<Vector3>();
		warlockPositions.Add(new Vector3(-185, 100, zTowerElements));
		warlockPositions.Add(new Vector3(-185, 400, zTowerElements));
		warlockPositions.Add(new Vector3(-185, -300, zTowerElements));
		warlockPositions.Add(new Vector3(285, 400, zTowerElements));
		warlockPositions.Add(new Vector3(285, 100, zTowerElements));
		warlockPositions.Add(new Vector3(285, -300, zTowerElements));

		// Slots start empty here; WaitUntilSelectedLayer later re-equips them from PlayerData.
		slotAWarlock = slotBWarlock = null;

		warlockArray = new List<Warlock>();
		for (int i = 0; i < Warlock.kWarlockAmount; i++) {
			Warlock warlock = null;
			// A level of -1 means not owned, and that type gets no object, list entry or
			// listeners.
			if(PlayerData.GetThis().LevelForWarlock((Warlock.Type)i) != -1) {
				// Looks for an existing object by type name, first as a direct child, then under
				// slot A, then slot B. An equipped warlock from an earlier build is reused and
				// brought back to its home spot.
				Transform temp = transform.Find(Warlock.NameForType((Warlock.Type)i));
				if(temp == null) {
					temp = slotAPosition.Find(Warlock.NameForType((Warlock.Type)i));
				}
				if(temp == null) {
					temp = slotBPosition.Find(Warlock.NameForType((Warlock.Type)i));
				}
				if(temp == null) {
					warlock = Warlock.WarlockForType((Warlock.Type)i);
				} else {
					warlock = temp.GetComponent<Warlock>();
				}
				warlock.transform.parent = transform;
				warlock.transform.localPosition = warlockPositions[i];
				warlock.transform.localScale = new Vector3(-1, 1, 1);
				warlockArray.Add(warlock);
				warlock.AddLevelUpParticles();

				PositionUtilities.SetZ(warlock.transform, zTowerElements);
				InputManager.GetThis().AddTouchListener(warlock.gameObject, (touch, pos) => {
					Touch(touch, warlock.transform, 0);
				});
				InputManager.GetThis().AddMoveListener(warlock.gameObject, (pos, touchId) => {
					TouchMoved(false, pos, warlock.transform, touchId);
				});
				// A cancel passes the current mouse position in world space, and TouchMoved
				// returns at once when cancel is true.
				InputManager.GetThis().AddCancelListener(warlock.gameObject, (cancel, pos) => {
					TouchMoved(cancel, (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition), warlock.transform);
				});
			}
		}
	}

	protected IEnumerator WaitUntilSelectedLayer() {
		// Polls once per frame until towerLayer.actualLayer is set; a saved type with no owned
		// warlock gives null, which EquipWarlock ignores apart from refreshing the menu.
		while(towerLayer.actualLayer == null) {
			yield return null;
		}
		EquipWarlock(WarlockForType(PlayerData.GetThis().warlockA), true);
		EquipWarlock(WarlockForType(PlayerData.GetThis().warlockB), false);
	}

	public override void CheckText() {
		// With no owned warlocks the wrapped message is shown; otherwise any balloon child, cached
		// on first lookup, is hidden.
		if(warlockArray.Count == 0) {
			ShowLeftDialog(cache.GetKey<string>("Tower_NoWarlocks"));
		} else {
			Transform balloon = transform.Find("balloon");
			if(leftBalloon == null && balloon != null) {
				leftBalloon = balloon.GetComponent<Balloon>();
			}
			if(leftBalloon != null) {
				leftBalloon.Hide();
			}
		}
	}

	// *****************************************************************************

	protected override void TouchEnded(Transform element) {
		base.TouchEnded(element);

		// Returns unless the touch included a drag.
		if(moved == false) return;

		Warlock warlock = element.GetComponent<Warlock>();
		PlayWarlockMove();
		RemoveTowerCircle(element);
		// Slot A is tested first, so a position touching both slots goes to A.
		if(PositionUtilities.CheckCollision(slotAPosition, element.position, element.position)) {
			DropWarlock(warlock, true);
		} else if(PositionUtilities.CheckCollision(slotBPosition, element.position, element.position)){
			DropWarlock(warlock, false);
		} else {
			// Dropped outside both slots: the warlock goes home and is removed from whichever slot
			// held it.
			ReturnElement(element, warlockPositions[(int)warlock.type]);
			if(slotAWarlock == warlock) {
				UnequipWarlock(true);
			}
			if(slotBWarlock == warlock) {
				UnequipWarlock(false);
			}
		}
		Moveing();
	}

	protected override void TouchMoved(bool cancel, Vector2 pos, Transform element, int touchId = 0) {
		if(cancel || stopMove) return;

		base.TouchMoved(cancel, pos, element);

		if(moved) return;

		// Only Warlock elements drag; the circle tints green over either slot and is untinted
		// elsewhere.
		if(element.GetComponent<Warlock>() != null) {
			DragTouchedElement(pos, element);
			if(PositionUtilities.CheckCollision(slotAPosition, element.position, element.position) || 
					PositionUtilities.CheckCollision(slotBPosition, element.position, element.position)) {
				if(element.transform.Find("tower_circle") != null) {
					element.transform.Find("tower_circle").GetComponent<TowerCircle>().TintGreen();
				}
			} else {
				if(element.transform.Find("tower_circle") != null) {
					element.transform.Find("tower_circle").GetComponent<TowerCircle>().Untint();
				}
			}
		}
	}

	public override void CancelAllDraggingElements(bool anim) {
		if(draggedElement != null) {
			// Sends the warlock being dragged home, with or without animation.
			ReturnElement(draggedElement, warlockPositions[(int)draggedElement.GetComponent<Warlock>().type], anim);
		}
	}

	/// <summary>
	/// Linear search by type; returns null when that type is not owned.
	/// </summary>
	private Warlock WarlockForType(Warlock.Type warlockType) {
		foreach (Warlock warlock in warlockArray) {
			if(warlock.type == warlockType) {
				return warlock;
			}
		}
		return null;
	}

	/// <summary>
	/// Equips first, then plays the aura and equip particles at the warlock, with the particles
	/// removed after 1 s.
	/// </summary>
	public void DropWarlock(Warlock warlock, bool slot) {
		EquipWarlock(warlock, slot);
		CityAura.Init(new Vector3(warlock.transform.position.x, warlock.transform.position.y, zTowerUI));
		GameObject equipPetParticles = CacheManager.GetThis().GetFromCache("equip_pet", "particles");
		equipPetParticles.transform.parent = warlock.transform;
		equipPetParticles.transform.localPosition = Vector3.zero;
		PositionUtilities.SetZ(equipPetParticles.transform, zTowerUI);
		equipPetParticles.GetComponent<ParticleSystem>().Play();
		DelayDestroy.Run(equipPetParticles, 1.0f);
		towerLayer.menu.UpdateAll();
	}

	/// <summary>
	/// Example: slot A holds Y and slot B holds X, and X is dropped on A. Y is sent home, X is
	/// unequipped from B (warlockB becomes None), then X is parented to A and warlockA is set to
	/// X's type. A null warlock only refreshes the menu.
	/// </summary>
	public void EquipWarlock(Warlock warlock, bool slot) {
		if(warlock != null) {
			draggedElement = null;
			if(slot) {
				if(slotAWarlock != null && slotAWarlock != warlock) {
					towerLayer.menu.ReturningTactil(slotAWarlock.transform);
					ReturnElement(slotAWarlock.transform, warlockPositions[(int)slotAWarlock.type]);
				}
				if(warlock == slotBWarlock) {
					UnequipWarlock(false);
				}
				slotAWarlock = warlock;
				RemoveTowerCircle(warlock.transform);
				warlock.transform.parent = slotAPosition.transform;
				// Sits 75 units above the slot origin at unit scale, dropping the mirrored scale
				// used at home.
				warlock.transform.localPosition = new Vector3(0, 75, zTowerElements);
				warlock.transform.localScale = Vector3.one;
				warlock.DoIdleAnimation();
				PlayerData.GetThis().warlockA = warlock.type;
				towerLayer.menu.SelectedTactil(warlock.transform, true);
			}else {
				if(slotBWarlock != null && slotBWarlock != warlock) {
					towerLayer.menu.ReturningTactil(slotBWarlock.transform);
					ReturnElement(slotBWarlock.transform, warlockPositions[(int)slotBWarlock.type]);
				}				
				if(warlock == slotAWarlock) {
					UnequipWarlock(true);
				}
				slotBWarlock = warlock;
				RemoveTowerCircle(warlock.transform);
				warlock.transform.parent = slotBPosition.transform;
				warlock.transform.localPosition = new Vector3(0, 75, zTowerElements);
				warlock.transform.localScale = Vector3.one;
				warlock.DoIdleAnimation();
				PlayerData.GetThis().warlockB = warlock.type;
				towerLayer.menu.SelectedTactil(warlock.transform, false);
			}
		}
		towerLayer.menu.UpdateAll();
	}

	/// <summary>
	/// Expects the slot to hold a warlock, since its transform is used before clearing; the warlock
	/// itself is not moved, so callers send it home or reparent it.
	/// </summary>
	public void UnequipWarlock(bool slot) {
		if(slot) {
			towerLayer.menu.ReturningTactil(slotAWarlock.transform);
			slotAWarlock = null;
			PlayerData.GetThis().warlockA = Warlock.Type.None;
		} else {
			towerLayer.menu.ReturningTactil(slotBWarlock.transform);
			slotBWarlock = null;
			PlayerData.GetThis().warlockB = Warlock.Type.None;
		}
		towerLayer.menu.UpdateAll();
	}

	public override void PrepareTransitionExit() {
		base.PrepareTransitionExit();
		foreach (Warlock warlock in warlockArray) {
			warlock.pauseSchedulerAndActions();
		}
	}

	/// <summary>
	/// Puts owned warlocks found as direct children back at their home positions.
	/// </summary>
	private void PositionWarlocks() {
		for (int i = 0; i < Warlock.kWarlockAmount; i++) {
			Vector3 warlockPosition = warlockPositions[i];
			if(PlayerData.GetThis().LevelForWarlock((Warlock.Type)i) != -1) {
				Transform temp = transform.Find(Warlock.NameForType((Warlock.Type)i));
				if(temp == null) {
					return;
				}
				temp.localPosition = warlockPosition;
			}
		}
	}

	public override void PrepareTransitionEnter() {
		base.PrepareTransitionEnter();
		PositionWarlocks();
		towerLayer.menu.Restart();

		// Equipping is deferred to the coroutine, so it happens after the menu entries below are
		// registered.
		StartCoroutine(WaitUntilSelectedLayer());

		for (int i = 0; i < warlockArray.Count; ++i) {
			// Each warlock type 0 to 5 gets a fixed grid cell; any other value gets no menu entry.
			switch((int)warlockArray[i].type) {
				case 0: towerLayer.menu.Add(warlockArray[i].transform, 3, 1); break;
				case 1: towerLayer.menu.Add(warlockArray[i].transform, 3, 0); break;
				case 2: towerLayer.menu.Add(warlockArray[i].transform, 3, 2); break;
				case 3: towerLayer.menu.Add(warlockArray[i].transform, 2, 0); break;
				case 4: towerLayer.menu.Add(warlockArray[i].transform, 2, 1); break;
				case 5: towerLayer.menu.Add(warlockArray[i].transform, 2, 2); break;
			}
		}
		// Registers both slots with the menu, then marks any warlock already in a slot as
		// selected.
		towerLayer.menu.AddSlots(slotAPosition, slotBPosition, 4);
		if(slotAWarlock != null){
			towerLayer.menu.SelectedTactil(slotAWarlock.transform, true);
		}
		if(slotBWarlock != null){
			towerLayer.menu.SelectedTactil(slotBWarlock.transform, false);
		}

		// Restarts the warlocks' scheduled actions that PrepareTransitionExit paused.
		foreach (Warlock warlock in warlockArray) {
			warlock.resumeSchedulerAndActions();
		}
	}
}
