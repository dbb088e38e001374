using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The last stage, after the ending video. The six warlocks stand in a row, each in a tower
/// circle; a release on one (or the menu's accept) puts it in its portal pose. When all six are
/// in it the cork spell flies to the portal, becomes the cork and calls back ShakeScreen,
/// FinalCorkAura and WhiteScreen, which hands on to the credits.
/// </summary>
public class FinalStageLayer : MonoBehaviour
{
	static float kCorkSpeed = 300f;

	FinalStageMenu menu;
	List<Transform> warlocks;
	CorkSpell corkSpell;

	public void Init()
	{
		gameObject.tag = InputManager.actualTag = "Layer";
		LoadingScreen.ShowBlackScreenInNode(true, null, null);
		menu = FinalStageMenu.InitOverride(gameObject, 6, 1);
		warlocks = new List<Transform>();
		for (Warlock.Type type = Warlock.Type.Elipha; type <= Warlock.Type.Ogmios; type++)
		{
			Transform warlock = Warlock.WarlockForType(type).transform;
			warlock.parent = transform;
			warlock.localPosition = new Vector3(-500f + 200f * warlocks.Count, -250f, -10f);
			menu.Add(warlock, warlocks.Count, 0);
			menu.AddTowerCircle(warlock, Vector3.zero);
			InputManager.GetThis().AddTouchListener(warlock.gameObject, (bool touch, Vector2 pos) => Touch(touch, warlock));
			warlocks.Add(warlock);
		}
	}

	public void Touch(bool touch, Transform element)
	{
		if (touch || !warlocks.Remove(element))
			return;
		menu.RemoveCircle(element);
		menu.DeactivateElement(element);
		element.GetComponent<Warlock>().ActivateForFinalStage();
		if (warlocks.Count > 0)
			return;
		corkSpell = CacheManager.GetThis().GetFromCache("cork_spell", "objects").GetComponent<CorkSpell>();
		corkSpell.Init(transform, Vector3.zero);
		StartCoroutine(corkSpell.ShotSpell(Vector2.right * kCorkSpeed, new Vector2(-600f, 0f)));
	}

	public IEnumerator ShakeScreen()
	{
		return GameLayer.ShakeScreen(transform);
	}

	public void FinalCorkAura()
	{
		Transform aura = CacheManager.GetThis().GetFromCache("aura_bomb", "objects").transform;
		aura.parent = transform;
		aura.position = corkSpell.transform.position + Vector3.back * 110f;
		StartCoroutine(ScaleTo.GetThis().Run(aura, 0.2f, 4f));
	}

	public IEnumerator WhiteScreen()
	{
		yield return StartCoroutine(LoadingScreen.ShowWhiteScreen());
		SceneManager.GetThis().ChangeLayer("RunCreditsScene", true);
	}
}
