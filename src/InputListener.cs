/*
 * Serializable records through which InputManager routes input. One InputListener per GameObject
 * carries an enabled flag, a touch record with its callback slots and a list of button or axis
 * records, each keyed by ButtonType. InputStatus follows one pointer from press to release, with
 * its world position and the listeners it last reached and began on.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class InputListener
{
	public GameObject obj;
	public bool enabled = true;
	
	public InputTouchListener touch = new InputTouchListener();
	public List<InputButtonListener> button = new List<InputButtonListener>();	
}

[System.Serializable]
public class InputTouchListener
{
	/// <summary>
	/// The pointer that claimed this listener on press; move callbacks only run when it is unset or
	/// the same pointer, and a release on a plain touch listener clears it.
	/// </summary>
	public InputStatus used;
	public System.Action<bool, Vector2> touchCallBack;
	public System.Action<Vector2, int> moveCallBack;
	public System.Action<bool, Vector2> cancelCallback;
	public System.Action<InputManager.Type> menuButtonCallback;
}

[System.Serializable]
public class InputButtonListener
{
	
	public enum ButtonType
	{
		AnalogPointX,
		AnalogPointY,
		DigitalPointY,
		DigitalPointX,
		PickCoinsGems,
		MapMenu,
		MageA,
		MageB,
		CandyMenuBall,
		Cancel,
		Shoot,
		MenuAccept,
		OpenInformation,
		Pause,
		ButtonMapping,
		MapPointX,
		MapPointY,
		NextMageA,
		NextMageB,
		MapAction,
		MapOpenShop,
		MapGoToTower,
		MouseScrollWheel,
		/// <summary>
		/// InputManager.GetType has no name for None, NextMageA or NextMageB and returns null for
		/// them.
		/// </summary>
		None
	}
	
	public System.Action<bool> buttonCallBack;
	public System.Action<float> axisCallBack;
	public ButtonType type;
}

[System.Serializable]
public class InputStatus
{
	public int id;
	public State state;
	public Vector2 pos;
	public InputListener last_listener_activated;
	public InputListener last_began_activated;
	
	/// <summary>
	/// Down on the press frame, Pressed while held, Up on the release frame; Up entries are removed
	/// in the same or the next Update.
	/// </summary>
	public enum State
	{
		Down,
		Up,
		Pressed,
		None
	}
}
