/*
 * Menu subclass for the final stage, which is taken from the cache and attached under a parent
 * layer. Menu cells, indexed [column, row], hold Warlock elements whose focus and loss of focus go
 * to Warlock.Selected and Deselected. An accept is handled as a press followed by a release and
 * passes the focused element to the parent's FinalStageLayer. It also puts a "tower_circle"
 * selector under an element or takes it away.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinalStageMenu : Menu{
	public Material hilitie;
	public Material normal;

	/// <summary>
	/// Names the object "menu" and runs the base InitComponent with c columns and r rows before
	/// handing the component back.
	/// </summary>
	public static FinalStageMenu InitOverride(GameObject parent, int c, int r) {
		GameObject menu = CacheManager.GetThis().GetFromCache("final_stage_menu", "tower"); 
		menu.transform.parent = parent.transform;
		menu.name = "menu";
		
		menu.GetComponent<FinalStageMenu>().InitComponent(parent, c, r);
		return(menu.GetComponent<FinalStageMenu>());
	}

	/// <summary>
	/// Scans every cell; a cell holding the element stops receiving input and is emptied, so the
	/// element can no longer be reached by navigation.
	/// </summary>
	public void DeactivateElement(Transform element) {
		for(int i = 0; i < colLength; i++) {
			for(int j = 0; j < rowLength; j++) {
				if(Check(menu[i, j], false) && element == menu[i, j]) {
					InputManager.GetThis().SetEnabled(menu[i, j].gameObject, false);
					menu[i, j] = null;
				}
			}
		}
	}

	public override void Cancel(bool touch) {
		if(row == -1 || col == -1 || !parent.activeInHierarchy) {
			return;
		}
	}

	/// <summary>
	/// A press only sets beginPressed; the release that follows fires the action, so a release
	/// without a press before it is ignored. The element loses focus before FinalStageLayer.Touch
	/// is called.
	/// </summary>
	protected override void Accept(bool touch) {
		if(row == -1 || col == -1 || !parent.activeInHierarchy) {
			return;
		}

		if(touch) {
			beginPressed = true;
		}
		else if(beginPressed) {
			beginPressed = false;
			if(Check(menu[col, row], true)) {
				NoFocus(menu[col, row]);
				transform.parent.GetComponent<FinalStageLayer>().Touch(touch, menu[col, row]);
			}
		}
	}

	public override void Focus(Transform element) {
		if(Check(element, true)) {
			element.GetComponent<Warlock>().Selected();
		}
	}
	
	public override void NoFocus(Transform element) {
		if(Check(element, true)) {
			element.GetComponent<Warlock>().Deselected();
		}
	}

	/// <summary>
	/// Existing "tower_circle" children are removed first so only the new selector remains. A zero
	/// position puts the circle at local (0, 0, -30); any other position is used in world space
	/// with z moved by -30, for example (5, 2, 10) becomes (5, 2, -20).
	/// </summary>
	public void AddTowerCircle(Transform element, Vector3 position) {
		if(element != null) {
			foreach(Transform child in element) {
				if(child.name == "tower_circle") {
					DelayDestroy.Run(child.gameObject, 0);
				}
			}

			TowerCircle this_selector = null;
			this_selector = CacheManager.GetThis().GetFromCache("tower_circle", "objects").GetComponent<TowerCircle>().Init();
			this_selector.transform.parent = element;
			this_selector.Untint();

			if(position == Vector3.zero) {
				this_selector.transform.localPosition = new Vector3(0, 0, -30);
			}
			else {
				position.z = position.z + (-30);
				this_selector.transform.position = position;
			}

			this_selector.Activate();
		}
	}

	/// <summary>
	/// Untints the circle before returning it to the cache; Find returns the first child named
	/// "tower_circle" if there are several.
	/// </summary>
	public void RemoveCircle(Transform touchedElement) {
		if(touchedElement != null && touchedElement.Find("tower_circle") != null) {
			touchedElement.Find("tower_circle").GetComponent<TowerCircle>().Untint();
			CacheManager.GetThis().ReturnToCache(touchedElement.Find("tower_circle").gameObject);
		}
	}
}
