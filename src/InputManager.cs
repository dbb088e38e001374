/*
 * Dispatches input once per frame to GameObjects that registered callbacks. Each Add...Listener
 * call merges into a single InputListener per GameObject, creating it on first use and replacing a
 * callback of the same kind on repeat. Update drops listeners whose object was destroyed, then,
 * only while the static enabled is true, polls Unity's named buttons and axes for listeners tagged
 * actualTag. It also follows the left mouse button as one InputStatus, raycasting its world
 * position to send began, move, cancel and ended calls to the listener on the hit collider, with
 * Check gating each call.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager : MonoBehaviour {

	static private InputManager inputManager;
	
	public enum Type
	{
		Cancel,
		Ended,
		Began
	}

	private List<InputStatus> inputs = new List<InputStatus>();
	/// <summary>
	/// Axis values are multiplied by this and Time.deltaTime: a full axis of 1 at 60 frames per
	/// second gives about 1 per frame, about 60 per second.
	/// </summary>
	public const float ArrowSpeed = 60f;
	/// <summary>
	/// Static and false at start, so until some code sets it Update only prunes dead listeners; it
	/// is separate from the component's own enabled state.
	/// </summary>
	public static bool enabled = false;
	
	static public InputManager GetThis()
	{
		if(inputManager==null)
			inputManager = GameManager.GetManagerObject().GetComponent<InputManager>();
		
		return inputManager;
	}
	
	void OnDestroy()
	{
		inputManager = null;
	}
	
	static public InputManager input;
	/// <summary>
	/// Only listeners whose GameObject tag equals this receive button and axis calls; touch
	/// dispatch ignores tags. While it is null no tag matches.
	/// </summary>
	static public string actualTag;
	
	private List<InputListener> listeners;
	
	void Awake()
	{
		input = gameObject.GetComponent<InputManager>();
		listeners = new List<InputListener>();
	}
	

	
	/// <summary>
	/// Returns the button or axis name passed to Unity's Input for a ButtonType; these strings must
	/// match axes defined in the project's input settings, since Unity raises an error for unknown
	/// names.
	/// </summary>
	private string GetType(InputButtonListener.ButtonType type)
	{
		switch(type)
		{
		
		case InputButtonListener.ButtonType.OpenInformation:
			return "OpenInformation";
		case InputButtonListener.ButtonType.PickCoinsGems:
			return "Pick coins/gems";
		case InputButtonListener.ButtonType.MageA:
			return "MageA";
		case InputButtonListener.ButtonType.MageB:
			return "MageB";
		case InputButtonListener.ButtonType.AnalogPointX:
			return "Analog Point X";
		case InputButtonListener.ButtonType.AnalogPointY:
			return "Analog Point Y";
		case InputButtonListener.ButtonType.DigitalPointX:
			return "Digital Point X";
		case InputButtonListener.ButtonType.DigitalPointY:
			return "Digital Point Y";
		case InputButtonListener.ButtonType.CandyMenuBall:
			return "Candy menu/ball";
		case InputButtonListener.ButtonType.Cancel:
			return "Cancel";
		case InputButtonListener.ButtonType.Shoot:
			return "Shoot";
		case InputButtonListener.ButtonType.MenuAccept:
			return "Menu Accept";
		case InputButtonListener.ButtonType.Pause:
			return "Pause";
		case InputButtonListener.ButtonType.ButtonMapping:
			return "Button Mapping";
		case InputButtonListener.ButtonType.MapPointX:
			return "Map Point X";
		case InputButtonListener.ButtonType.MapPointY:
			return "Map Point Y";
		case InputButtonListener.ButtonType.MapMenu:
			return "Map Menu";
		case InputButtonListener.ButtonType.MapAction:
			return "MapAction";
		case InputButtonListener.ButtonType.MapOpenShop:
			return "MapOpenShop";
		case InputButtonListener.ButtonType.MapGoToTower:
			return "MapGoToTower";
		case InputButtonListener.ButtonType.MouseScrollWheel:
			return "Mouse ScrollWheel";
		default:
			return null;
		}
	}
	
	/// <summary>
	/// Scans from the end and stops at the first match; the Add methods keep one entry per object,
	/// so that is normally the only one.
	/// </summary>
	public void SetEnabled(GameObject obj, bool enabled)
	{
		for(int i=listeners.Count-1; i>=0; i--)
		{
			if(listeners[i].obj==obj)
			{
				listeners[i].enabled=enabled;
				break;
			}
		}
	}
	
	public void SetEnabledAll(bool enabled)
	{
		for(int i=listeners.Count-1; i>=0; i--)
		{
			listeners[i].enabled=enabled;
		}
	}
	
	
	//Axis
	public void AddAxisListener(GameObject new_listener, System.Action<float> callBack, InputButtonListener.ButtonType type)
	{
		// Registers or replaces the axis callback for one ButtonType on new_listener. The first
		// loop finds the object's existing listener; because InputListener is a class, writing it
		// back stores the same reference, and only a new one is appended. alreadyCreated and index
		// are then reused for the search over button records.
		InputListener listener = new InputListener();
		InputButtonListener button = new InputButtonListener();
		
		bool alreadyCreated = false;
		int index = 0;
		
		for(int i=listeners.Count-1; i>=0; i--)
		{
			if(listeners[i].obj==new_listener)
			{
				listener = listeners[i];
				index = i;
				alreadyCreated = true;
				break;				
			}
		}
		
		if(alreadyCreated)
		{
			listeners[index] = listener;
			alreadyCreated = false;
		}
		else
		{
			listener.obj = new_listener;
			listeners.Add(listener);
		}
		
		for(int i=listener.button.Count-1; i>=0; i--)
		{
			if(listener.button[i].type == type)
			{
				button = listener.button[i];
				index = i;
				alreadyCreated = true;
				break;				
			}
		}
		
		// Set before the branch so an existing record keeps its buttonCallBack; one ButtonType
		// record can carry both a button and an axis callback.
		button.axisCallBack = callBack;
		
		if(alreadyCreated)
		{
			listener.button[index] = button;
		}
		else
		{
			button.type = type;
			listener.button.Add(button);
		}
	}
	
	/// <summary>
	/// Same merge as AddAxisListener, filling buttonCallBack instead.
	/// </summary>
	public void AddButtonListener(GameObject new_listener, System.Action<bool> callBack, InputButtonListener.ButtonType type)
	{
		InputListener listener = new InputListener();
		InputButtonListener button = new InputButtonListener();
		
		bool alreadyCreated = false;
		int index = 0;
		
		for(int i=listeners.Count-1; i>=0; i--)
		{
			if(listeners[i].obj==new_listener)
			{
				listener = listeners[i];
				index = i;
				alreadyCreated = true;
				break;				
			}
		}
		
		if(alreadyCreated)
		{
			listeners[index] = listener;
			alreadyCreated = false;
		}
		else
		{
			listener.obj = new_listener;
			listeners.Add(listener);
		}
		
		for(int i=listener.button.Count-1; i>=0; i--)
		{
			if(listener.button[i].type == type)
			{
				button = listener.button[i];
				index = i;
				alreadyCreated = true;
				break;				
			}
		}
		
		button.buttonCallBack = callBack;
		
		if(alreadyCreated)
		{
			listener.button[index] = button;
		}
		else
		{
			button.type = type;
			listener.button.Add(button);
		}
	}
	
	/// <summary>
	/// Each touch Add method fills one slot of the object's touch record, replacing any earlier
	/// callback in that slot.
	/// </summary>
	public void AddTouchListener(GameObject new_listener, System.Action<bool, Vector2> callBack)
	{
		
		InputListener listener = new InputListener();
		
		bool alreadyCreated = false;
		int index = 0;
		
		
		
		for(int i=listeners.Count-1; i>=0; i--)
		{
			if(listeners[i].obj==new_listener)
			{
				listener = listeners[i];
				index = i;
				alreadyCreated = true;
				break;				
			}
		}
		
		listener.touch.touchCallBack = callBack;
		
		if(alreadyCreated)
		{
			listeners[index] = listener;
		}
		else
		{
			listener.obj = new_listener;
			listeners.Add(listener);
		}
	}
	
	public void AddMenuButtonListener(GameObject new_listener, System.Action<InputManager.Type> callBack)
	{
		
		InputListener listener = new InputListener();
		
		bool alreadyCreated = false;
		int index = 0;
		
		
		
		for(int i=listeners.Count-1; i>=0; i--)
		{
			if(listeners[i].obj==new_listener)
			{
				listener = listeners[i];
				index = i;
				alreadyCreated = true;
				break;				
			}
		}
		
		// A menu button callback takes priority over a touch callback: on press only it is called,
		// and on release the touch callback is skipped for this listener.
		listener.touch.menuButtonCallback = callBack;
		
		if(alreadyCreated)
		{
			listeners[index] = listener;
		}
		else
		{
			listener.obj = new_listener;
			listeners.Add(listener);
		}
	}
	
	public void AddMoveListener(GameObject new_listener, System.Action<Vector2, int> callBack)
	{
		
		InputListener listener = new InputListener();
		
		bool alreadyCreated = false;
		int index = 0;
		
		
		
		for(int i=listeners.Count-1; i>=0; i--)
		{
			if(listeners[i].obj==new_listener)
			{
				listener = listeners[i];
				index = i;
				alreadyCreated = true;
				break;				
			}
		}
		
		listener.touch.moveCallBack = callBack;
		
		if(alreadyCreated)
		{
			listeners[index] = listener;
		}
		else
		{
			listener.obj = new_listener;
			listeners.Add(listener);
		}
	}
	
	public void AddCancelListener(GameObject new_listener, System.Action<bool, Vector2> callBack)
	{
		
		InputListener listener = new InputListener();
		
		bool alreadyCreated = false;
		int index = 0;		
		
		for(int i=listeners.Count-1; i>=0; i--)
		{
			if(listeners[i].obj==new_listener)
			{
				listener = listeners[i];
				index = i;
				alreadyCreated = true;
				break;				
			}
		}
		
		listener.touch.cancelCallback = callBack;
		
		if(alreadyCreated)
		{
			listeners[index] = listener;
		}
		else
		{
			listener.obj = new_listener;
			listeners.Add(listener);
		}
	}
	
	public void RemoveAllListeners()
	{
		listeners.Clear();
	}
	
	/// <summary>
	/// Removes every entry for the object, not just the first.
	/// </summary>
	public void RemoveListener(GameObject old_listener)
	{
		for(int i=listeners.Count-1; i>=0; i--)
		{
			if(listeners[i].obj==old_listener)
			{
				listeners.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// True only for a listener whose object still exists, whose enabled flag is set and whose
	/// object is active in the hierarchy; Unity's == null also catches destroyed objects.
	/// </summary>
	public bool Check(InputListener inputListener)
	{
		if (inputListener != null)
		if(inputListener.obj!=null)
		if(inputListener.enabled)
		if(inputListener.obj.activeInHierarchy)
		{
			return true;
		}
		
		return false;
	}
	
	void Update()
	{
		// Read once so a callback that changes actualTag does not affect the rest of this frame.
		string tag = actualTag;
		
		// Runs even while disabled, so destroyed objects never stay registered.
		for(int i=listeners.Count-1; i>=0; i--)
		{
			if(listeners[i].obj==null)
			{
				listeners.RemoveAt(i);
			}
		}
		
		if(!enabled)
		{
			return;
		}
		
		//Axis
		for(int i=listeners.Count-1; i>=0; i--)
		{
			// Each record is handled on its own: a button callback gets true on the press frame
			// and false on the release frame.
			for(int j=listeners[i].button.Count-1; j>=0; j--)
			{
				if(listeners[i].button[j].buttonCallBack!=null && Check(listeners[i])
					&& listeners[i].obj.tag.Equals(tag))
				{
					if(Input.GetButtonDown(GetType(listeners[i].button[j].type)))
					{
						listeners[i].button[j].buttonCallBack(true);
					}
					// A callback may remove listeners or records, so the indices are checked again
					// before each later access.
					if(i < listeners.Count && j < listeners[i].button.Count
						&& Input.GetButtonUp(GetType(listeners[i].button[j].type)))
					{
						listeners[i].button[j].buttonCallBack(false);
					}
				}
				if (i < listeners.Count && j < listeners[i].button.Count)
				{
					if(listeners[i].button[j].axisCallBack!=null && Check(listeners[i]) 
						&& listeners[i].obj.tag.Equals(tag))
					{
						float value = Input.GetAxis(GetType(listeners[i].button[j].type)) * ArrowSpeed * Time.deltaTime;
						
						listeners[i].button[j].axisCallBack(value);
					}
				}
				else
				{
					// When the indices no longer fit, both loops end and the remaining records
					// wait for the next frame.
					j = -1;
					i = -1;
				}
			}
		}
		
		//Touch
		InputStatus nextInput;
		
		//Clear up inputs
		for(int i=inputs.Count-1; i>=0; i--)
		{
			// Entries left in Up from an earlier frame are dropped before new input is read.
			if(inputs[i].state == InputStatus.State.Up)
			{
				inputs.RemoveAt(i);
			}
		}
		
		//New inputs
		if(Input.GetMouseButtonDown(0))
		{
			// Only the left mouse button is tracked, always as id 0; the screen point is converted
			// by the main camera and z is dropped.
			nextInput = new InputStatus();
			nextInput.pos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
			nextInput.state = InputStatus.State.Down;
			nextInput.id = 0;
			
			inputs.Add(nextInput);
		}
		else if(Input.GetMouseButtonUp(0))
		{
			// Release and hold update only the first entry; if no press was recorded, nothing
			// happens.
			if(inputs.Count>0)
			{
				inputs[0].pos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
				inputs[0].state = InputStatus.State.Up;
			}
		}
		else if(Input.GetMouseButton(0))
		{
			if(inputs.Count>0)
			{
				inputs[0].pos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);	
				inputs[0].state = InputStatus.State.Pressed;
			}
		}
		else
		{
			// With the button idle the list is replaced, so no status outlives a frame without
			// mouse activity.
			inputs = new List<InputStatus>();
		}

		// reset id
		int endedId = -1;
		
		//Iteration 
		for(int i=inputs.Count-1; i>=0; i--)
		{	
			InputStatus input = inputs[i];
			
			// A zero-length ray acts as a point test and returns at most one collider, so only
			// that object can receive this pointer's calls.
			RaycastHit2D hit = Physics2D.Raycast(input.pos, Vector2.zero);
			
			bool found = false;
			
			// On press, every listener on the hit object that passes Check claims the pointer
			// through touch.used and becomes both last and begin listener, even with no callback;
			// a menu button gets Began, otherwise a touch listener gets true.
			if(input.state == InputStatus.State.Down)
			{
				if(hit.collider!=null)
				{
					for(int j=listeners.Count-1; j>=0; j--)
					{
						if(listeners[j].obj == hit.collider.gameObject
								&& Check(listeners[j]))
						{
							if(listeners[j].touch.menuButtonCallback!=null)
							{
								listeners[j].touch.menuButtonCallback(InputManager.Type.Began);
								input.last_listener_activated = listeners[j];
								input.last_began_activated = listeners[j];
								input.last_began_activated.touch.used = input;
								found = true;
							}
							else if(listeners[j].touch.touchCallBack!=null)
							{
								listeners[j].touch.touchCallBack(true, input.pos);
								input.last_listener_activated = listeners[j];
								input.last_began_activated = listeners[j];
								input.last_began_activated.touch.used = input;
								found = true;
							}
							else // There is listener but without callBack
							{
								input.last_listener_activated = listeners[j];
								input.last_began_activated = listeners[j];
								input.last_began_activated.touch.used = input;
								found = true;
							}
						}
					}
					// Pressing on an unregistered collider or on empty space leaves no begin
					// listener, which blocks the move and cancel calls below.
					if(!found)
					{
						input.last_began_activated = null;
					}
				}
				else
				{
					input.last_began_activated = null;
				}
			}
			
			found = false;
			
			// While held, moves go only to the listener where the press began, only while over its
			// collider and while it is unclaimed or claimed by this pointer; i is passed as the
			// pointer index.
			if(input.state == InputStatus.State.Pressed)
			{
				if(hit.collider!=null)
				{
					for(int j=listeners.Count-1; j>=0; j--)
					{
						if(Check(listeners[j]) && listeners[j].obj == hit.collider.gameObject 
							&& listeners[j].touch.moveCallBack!=null && input.last_began_activated != null)
						{
							if(listeners[j].touch.used==null || listeners[j].touch.used == input)
							{
								if(listeners[j].obj == input.last_began_activated.obj)
								{
									listeners[j].touch.used = input;
									listeners[j].touch.moveCallBack(input.pos, i);
									
									input.last_listener_activated = listeners[j];
									
									found = true;
								}
							}
						}
					}
					
					// When no move was delivered while over a collider, the begin listener, if it
					// has a cancel callback and is still claimed by this pointer, gets cancel with
					// true; this repeats every frame the condition holds.
					if(Check(input.last_began_activated) && input.last_began_activated.touch.cancelCallback!=null
						&& !found && input.last_began_activated.touch.used == input)
					{
						input.last_began_activated.touch.cancelCallback(true, input.pos);
					}
				}
				else
				{
					// With the finger outside the button, if it was draging, call CancelCallback
					if(Check(input.last_began_activated) && input.last_began_activated.touch.cancelCallback!=null
							&& Check(input.last_listener_activated) && input.last_listener_activated.touch.cancelCallback!=null
							&& input.last_began_activated.touch.used == input)
					{
						// Over no collider, cancel with false goes to the last listener reached,
						// and only when both it and the begin listener have a cancel callback.
						input.last_listener_activated.touch.cancelCallback(false, input.pos);
					}
				}
			}
			
			// On release, a plain touch listener under the pointer gets false and loses its claim;
			// a menu button gets Ended only if it was the last listener reached; otherwise a menu
			// button reached earlier elsewhere gets Cancel.
			if(input.state == InputStatus.State.Up)
			{
				if(hit.collider!=null)
				{
					for(int j=listeners.Count-1; j>=0; j--)
					{
						// Guards against callbacks above having removed listeners mid-loop.
						if(listeners.Count > j)
						{
							if(Check(listeners[j]) && listeners[j].obj == hit.collider.gameObject && listeners[j].touch.touchCallBack!=null
							   && listeners[j].touch.menuButtonCallback==null)
							{
								if(input==listeners[j].touch.used)
								{
									listeners[j].touch.used = null;	
								}
								
								listeners[j].touch.touchCallBack(false, input.pos);
								input.last_listener_activated = listeners[j];
							}
							else if(Check(listeners[j]) && listeners[j].obj == hit.collider.gameObject && listeners[j].touch.menuButtonCallback!=null
							   		&& input.last_listener_activated==listeners[j])
							{
								listeners[j].touch.menuButtonCallback(InputManager.Type.Ended);
								input.last_listener_activated = null;
							}
							else // No listener for this control
							{
								// This branch runs for each non-matching listener in the loop, but
								// clearing last_listener_activated makes Cancel fire at most once.
								if(Check(input.last_listener_activated) && input.last_listener_activated.touch.menuButtonCallback!=null
									&& input.last_listener_activated.obj != hit.collider.gameObject)
								{
									input.last_listener_activated.touch.menuButtonCallback(InputManager.Type.Cancel);
									input.last_listener_activated = null;
								}
							}
						}
					}
				}
				else // No listener for this control
				{
					// Released over nothing: a menu button still marked as last reached gets
					// Cancel.
					if(Check(input.last_listener_activated) && input.last_listener_activated.touch.menuButtonCallback!=null)
					{
						input.last_listener_activated.touch.menuButtonCallback(InputManager.Type.Cancel);
					}
					
					input.last_listener_activated = null;
				}

				endedId = input.id;
			}
		}	
		
		// remove if up
		for(int i=inputs.Count-1; i>=0; i--)
		{
			// Removes the released entry now; endedId is reset after one removal, so at most one
			// entry goes.
			if(inputs[i].id==endedId)
			{
				inputs.RemoveAt(i);
				endedId = -1;
			}
		}
	}
	

}
