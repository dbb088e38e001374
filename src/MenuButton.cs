/*
 * Turns a GameObject into a menu button that reacts to input events and runs a callback. Enable
 * registers an InputManager listener that forwards each event to Touch with touch set to true, and
 * Disable removes it and can grey the button out. On Began the button shrinks and highlights. On
 * Ended it scales back, unhighlights and calls Do, while Cancel does the same without Do. Do tries
 * the delegate first, then SendMessage with the parameter, then a plain SendMessage.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {

	/// <summary>
	/// Touch ignores all input while this is false; only Enable and Disable change it.
	/// </summary>
	protected bool 			enabledButton	= false;
	public 	GameObject 		obj;
	public 	string 			method;
	public  string 			parameter;
	public System.Action 	action;

	public bool focus = false;

	protected Transform image;

	/// <summary>
	/// The image must be looked up here, because Focus and NoFocus do nothing while it is null.
	/// </summary>
	public virtual void Init(System.Action doAction, string text = "") {
		action = doAction;
		Enable();

		image = transform.Find("button/image");

		if (!string.IsNullOrEmpty(text)) {
			SetText(text, false);
		}
	}

	public virtual void Init(GameObject objInit = null, string methodInit = "", string text = "") {
		obj    = objInit;
		method = methodInit;
		Enable();

		image = transform.Find("button/image");

		if (!string.IsNullOrEmpty(text)) {
			SetText(text, false);
		}
	}

	public void InitParameter(GameObject objInit, string methodInit, string parameterInit) {
		obj    	  = objInit;
		method 	  = methodInit;
		this.Enable();

		image = transform.Find("button/image");

		parameter = parameterInit;
	}

	/// <summary>
	/// Remembers whether the last Disable greyed the button, so Enable tints back to white only in
	/// that case; it starts false, so the first Enable never tints.
	/// </summary>
	private bool changeColor;
	public void Disable(bool changeColorIn = true) {
		changeColor = changeColorIn;
		if(changeColor) StartCoroutine(TintTo.GetThis().Run(transform, 0, new Color(0.5f,0.5f,0.5f,0.753f), true, false));
		NoFocus();
		InputManager.GetThis().RemoveListener(this.gameObject);
		enabledButton = false;
	}

	public void Enable() {
		if(gameObject.active && changeColor)StartCoroutine(TintTo.GetThis().Run(transform, 0, Color.white, true, false));
		InputManager.GetThis().AddMenuButtonListener(this.gameObject, (type) => {
			Touch(type, true);
		});
		enabledButton = true;
	}

	public bool IsEnabled() {
		return enabledButton;
	}

	public void DoFloat() {
		StartCoroutine(Floating.GetThis().Run(transform, 0.2f, 10, 5));
	}

	private bool activeAnimation = false;
	public void ActivateAnimations() {
		activeAnimation = true;
	}

	public void DeactivateAnimations() {
		activeAnimation = false;
	}

	public virtual void SetText(string text, bool localized = false, float size = 400) {
		// The fade is started only when active in the hierarchy, because Unity cannot start a
		// coroutine on an inactive object.
		if(gameObject.activeInHierarchy) StartCoroutine(FadeTo.GetThis().Run(transform.Find("button/text"), 0, 1));
		TextUtilities.SetText(transform.Find("button/text"), text, localized, size);
	}

	public void SetImage(Sprite sprite) {
		// Set by OnDestroy, so the child lookup is skipped once the object is destroyed.
		if(!destroyed) {
			image = transform.Find("button/image");
			if(image != null) {
				image.GetComponent<SpriteRenderer>().sprite = sprite;
			}
		}
	}

	private bool destroyed = false;
	public void OnDestroy() {
		destroyed = true;
	}

	/// <summary>
	/// The parameter branch runs whenever parameter is not exactly empty, null included; the
	/// activeSelf check applies only to the last branch.
	/// </summary>
	public virtual void Do() {
		if(action != null) {
			action();
		} else if(obj != null && parameter != string.Empty) {
			obj.SendMessage(method, parameter);
		} else if(obj != null && obj.activeSelf) {
			obj.SendMessage(method);
		}
	}

	/// <summary>
	/// Focus changes only when touch is true, which is how the listener registered in Enable calls
	/// this.
	/// </summary>
	public virtual void Touch(InputManager.Type type, bool touch = false) {
		if(!enabledButton) return;
		switch(type) {
			case InputManager.Type.Began:
				Selected();
				if(touch)Focus();
				break;
			case InputManager.Type.Ended:
				UnSelected();
				if(touch)NoFocus();
				Do();
				break;
			case InputManager.Type.Cancel:
				UnSelected();
				if(touch)NoFocus();
				break;
		}
	}

	public virtual void Hide() {
		gameObject.SetActive(false);
	}

	public void Show() {
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Only when animations are activated and the object is active does this shrink the "button"
	/// child to 0.9; UnSelected restores it to 1.
	/// </summary>
	public void Selected() {
		if(gameObject != null && activeAnimation && gameObject.activeSelf) CacheManager.GetThis().StartCoroutine(ScaleTo.GetThis().Run(transform.Find("button"), 0.04f, 0.9f));
	}

	private float minimumShadowScale;
	public virtual void Focus() {
		if(image != null) {
			focus = true;
			// Reading .material gives Unity's instanced copy, named with an " (Instance)" suffix,
			// so both names are matched.
			if(image.GetComponent<Renderer>().material.name == "Hilite (Instance)" || image.GetComponent<Renderer>().material.name == "Hilite") {
				image.GetComponent<Renderer>().material.SetFloat("_HiliteValue", 0.18f);
			}
		}
	}

	public virtual void NoFocus() {
		if(image != null) {
			focus = false;
			if(image.GetComponent<Renderer>().material.name == "Hilite (Instance)" || image.GetComponent<Renderer>().material.name == "Hilite") {
				image.GetComponent<Renderer>().material.SetFloat("_HiliteValue", 0f);
			}
		}
	}

	public void UnSelected() {
		if(gameObject != null && activeAnimation && gameObject.activeSelf) CacheManager.GetThis().StartCoroutine(ScaleTo.GetThis().Run(transform.Find("button"), 0.04f, 1));
	}
}
