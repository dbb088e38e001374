/*
 * Base behaviour for tower screens where the player drags elements such as warlocks, dresses and
 * pets, marks the dragged element with a tower circle and returns elements to positions. InitBase
 * must run first, because it finds the slot transforms, creates the name label once and takes the
 * parent TowerLayer. Touch routes to TouchBegan or TouchEnded, and TouchMoved tracks the drag.
 * Each of these resets an idle timer through Moveing. Update calls the overridable
 * CancelAllDraggingElements once the timer passes 0.15 seconds. A touch that travels less than 10
 * units opens the info panel for the element.
 */
using System.Collections;
using UnityEngine;

public class TowerBaseLayer : MonoBehaviour
{
	public AudioClip SFX_warlock_pick;

	public AudioClip SFX_warlock_move;

	public TowerLayer towerLayer;

	public Transform slotAPosition;

	public Transform slotBPosition;

	protected float zTowerUI = -40f;

	protected float zTowerWarlockB = -20f;

	protected float zTowerWarlockA = -10f;

	protected float zTowerElements = -25f;

	private float tagTowerNameFade = 16f;

	private float towerNameDuration = 2f;

	private float towerNameFadeDuration = 0.4f;

	private float towerElementReturnDuration = 0.2f;

	private float zTowerWitch = -15f;

	protected float zTowerDialogs = -97f;

	protected float zTowerHandPointer = -28f;

	private float zTowerCircle = -30f;

	private float zTowerMovingElement = -35f;

	protected TowerBackground background;

	protected Hashtable cache;

	protected Transform towerNameLabel;

	protected float zTowerBackground;

	protected float time;

	protected bool returned;

	protected bool moved;

	protected Transform draggedElement;

	protected bool stopMove;

	private Vector3 towerWitchPosition;

	protected Vector3 initiatTouch;

	protected Vector3 lastTouch;

	protected Balloon leftBalloon;

	/// <summary>
	/// The name label is created only when none exists, while cache is replaced with a new
	/// Hashtable on every call. The parent must carry a TowerLayer.
	/// </summary>
	public void InitBase()
	{
		slotAPosition = base.transform.Find("SlotA");
		slotBPosition = base.transform.Find("SlotB");
		base.transform.localScale = Vector3.one;
		if (towerNameLabel == null)
		{
			GameObject fromCache = CacheManager.GetThis().GetFromCache("tower_name_sprite", "objects");
			fromCache.transform.parent = base.transform;
			PositionUtilities.SetZ(fromCache.transform, -140f);
			towerNameLabel = fromCache.transform.Find("towerNameLabel");
		}
		towerLayer = base.transform.parent.GetComponent<TowerLayer>();
		cache = new Hashtable();
	}

	/// <summary>
	/// The returned flag makes the cancel fire once per idle period until Moveing clears it. At 60
	/// frames per second (about 0.0167 s each), it fires on roughly the tenth frame without input.
	/// </summary>
	private void Update()
	{
		time += Time.deltaTime;
		if (time > 0.15f && !returned)
		{
			stopMove = true;
			returned = true;
			CancelAllDraggingElements(true);
		}
	}

	private void Start()
	{
		StartCoroutine(FadeTowerName());
	}

	/// <summary>
	/// Waits 2 seconds, then fades the child named tower_name_sprite to alpha 0 over 0.4 seconds.
	/// </summary>
	private IEnumerator FadeTowerName()
	{
		yield return new WaitForSeconds(towerNameDuration);
		StartCoroutine(FadeTo.GetThis().Run(base.transform.Find("tower_name_sprite"), towerNameFadeDuration, 0f));
	}

	/// <summary>
	/// The circle and the pick sound are added only while the element has no child named
	/// tower_circle, so in practice only on the first drag call. The element is then lifted to z
	/// -35, in front of resting elements at -25.
	/// </summary>
	public void DragTouchedElement(Vector2 pos, Transform touchedElement)
	{
		if (!(touchedElement != null))
		{
			return;
		}
		draggedElement = touchedElement;
		TowerCircle towerCircle = null;
		if (touchedElement.Find("tower_circle") == null)
		{
			PlayWarlockPick();
			towerCircle = CacheManager.GetThis().GetFromCache("tower_circle", "objects").GetComponent<TowerCircle>()
				.Init();
			towerCircle.transform.parent = touchedElement;
			towerCircle.transform.localPosition = new Vector3(0f, 0f, zTowerCircle);
			towerCircle.Activate();
		}
		touchedElement.position = new Vector3(pos.x, pos.y, zTowerMovingElement);
	}

	public void PlayWarlockMove()
	{
		AudioManager.PlaySound(SFX_warlock_move);
	}

	public void PlayWarlockPick()
	{
		AudioManager.PlaySound(SFX_warlock_pick);
	}

	/// <summary>
	/// Does nothing if the element or its circle is absent. Otherwise it untints the circle and
	/// hands it back to the cache.
	/// </summary>
	public void RemoveTowerCircle(Transform touchedElement)
	{
		if (!(touchedElement != null) || !(touchedElement.Find("tower_circle") != null))
		{
			return;
		}
		touchedElement.Find("tower_circle").GetComponent<TowerCircle>().Untint();
		CacheManager.GetThis().ReturnToCache(touchedElement.Find("tower_circle").gameObject);
	}

	public void ReturnElement(Transform element, Vector3 position, bool animated = true)
	{
		RemoveTowerCircle(element);
		if (element.parent != base.transform)
		{
			element.parent = base.transform;
		}
		// A zero duration sets the element's alpha straight to 1.
		FadeTo.GetThis().StartCoroutine(FadeTo.GetThis().Run(element.transform, 0f, 1f));
		if (animated)
		{
			// The move runs on CacheManager, so it does not depend on this layer staying active.
			CacheManager.GetThis().StartCoroutine(DoMovement(element, position));
		}
		else
		{
			element.position = position;
			PositionUtilities.SetZ(element, zTowerElements);
		}
		// Every returned element is flipped horizontally by the negative x scale.
		element.localScale = new Vector3(-1f, 1f, 1f);
		if (element != null && element.gameObject.activeInHierarchy)
		{
			element.gameObject.SendMessage("DoIdleAnimation", null, SendMessageOptions.DontRequireReceiver);
		}
		towerLayer.menu.UpdateAll();
	}

	private IEnumerator DoMovement(Transform element, Vector3 position)
	{
		PositionUtilities.SetZ(element, zTowerMovingElement);
		yield return CacheManager.GetThis().StartCoroutine(MoveTo.Run(element, towerElementReturnDuration, position, MoveTo.Movement.Lineal));
		// The null check covers an element destroyed during the move, which would otherwise be
		// restored to the resting depth.
		if (element != null)
		{
			PositionUtilities.SetZ(element, zTowerElements);
		}
	}

	public virtual void CancelAllDraggingElements(bool anim)
	{
	}

	public virtual void CheckText()
	{
	}

	protected void Touch(bool touch, Transform element, int touchId = 0)
	{
		if (touch)
		{
			TouchBegan(element);
		}
		else
		{
			TouchEnded(element);
		}
	}

	protected virtual void TouchCancelled(bool touch, Transform element)
	{
	}

	/// <summary>
	/// Records the element's position as lastTouch and the pointer's world point as initiatTouch,
	/// then restarts the idle timer.
	/// </summary>
	protected virtual void TouchBegan(Transform element)
	{
		towerLayer.menu.Pressing();
		lastTouch = element.transform.position;
		initiatTouch = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Moveing();
	}

	/// <summary>
	/// A tap is a lastTouch closer than 10 units to initiatTouch. For example, a start at (0,0) and
	/// a last point at (6,8) are exactly 10 apart, so this counts as a move.
	/// </summary>
	protected virtual void TouchEnded(Transform element)
	{
		if (Vector2.Distance(lastTouch, initiatTouch) < 10f)
		{
			moved = false;
			if (element.GetComponent<Dress>() != null)
			{
				towerLayer.ShowInfoWithElement(element);
			}
			else if (element.GetComponent<Pet>() != null)
			{
				towerLayer.ShowInfoWithElement(element);
			}
			else if (element.GetComponent<Warlock>() != null)
			{
				towerLayer.ShowInfoWithElement(element);
			}
		}
		else
		{
			moved = true;
		}
	}

	/// <summary>
	/// lastTouch is replaced only when pos is farther from the element's current position than the
	/// stored point is.
	/// </summary>
	protected virtual void TouchMoved(bool cancel, Vector2 pos, Transform element, int touchId = 0)
	{
		if (Vector2.Distance(pos, element.transform.position) > Vector2.Distance(lastTouch, element.transform.position))
		{
			lastTouch = pos;
		}
		moved = Vector2.Distance(lastTouch, initiatTouch) < 10f;
		Moveing();
		stopMove = false;
	}

	protected void Moveing()
	{
		stopMove = false;
		returned = false;
		time = 0f;
	}

	/// <summary>
	/// The balloon is built once, 275 units up with its collider off, and later calls only reshow
	/// it and set the text.
	/// </summary>
	protected void ShowLeftDialog(string text)
	{
		if (leftBalloon == null)
		{
			leftBalloon = Balloon.CreateBalloon(Balloon.Type.Up);
			leftBalloon.transform.parent = base.transform;
			leftBalloon.transform.localPosition = new Vector3(0f, 275f, 0f);
			PositionUtilities.SetZ(leftBalloon.transform, zTowerDialogs);
			leftBalloon.DeactivateCollider();
			leftBalloon.Show(false);
		}
		leftBalloon.Show(false, true);
		leftBalloon.SetText(text);
	}

	public virtual void PrepareTransitionExit()
	{
		if (leftBalloon != null)
		{
			leftBalloon.Hide();
		}
	}

	/// <summary>
	/// Refreshes the text through CheckText and replays the tower name fade.
	/// </summary>
	public virtual void PrepareTransitionEnter()
	{
		CheckText();
		StartCoroutine(FadeTowerName());
	}
}
