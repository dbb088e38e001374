/*
 * Shows a paged set of multiplayer tips. Each page is a sprite from spriteFramesArray_ plus a
 * title and text looked up by page number, with arrows to move between pages and a close button
 * that saves and returns to the multiplayer menu. Init wires the buttons and starts UpdateTip,
 * which fades the page out and then runs ChangeTip to swap the content and fade it in.
 * inTransition_ is set by a tap and cleared by EndTransition, so arrow and close taps are ignored
 * while a page change runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiplayerTipsLayer : MonoBehaviour 
{
	/// <summary>
	/// Halved for each fade and quartered for the pause between them, which is 0.075 s.
	/// </summary>
	private float kTipFadeDuration = 0.3f;

	/// <summary>
	/// Zero-based index into spriteFramesArray_; the text keys use this index + 1.
	/// </summary>
	private int currentTipNumber_;
	private bool inTransition_;

	private SpriteRenderer tipImage_;
	private Transform lbTipTitle_;
	private Transform lbTipText_;
	private MenuButton closeButton_;
	private MenuButton leftArrow_;
	private MenuButton rightArrow_;

	public Sprite[] spriteFramesArray_;

	private static MultiplayerTipsLayer multiplayer_tips_layer;
	
	// SOUND ATTRIBUTES --------------------------------------------------------
	public AudioClip SFX_menu_click;
	public AudioClip SFX_menu_back;
	
	public static MultiplayerTipsLayer GetThis()
	{
		// The tag is set only on first fetch and matches the value InitMultiplayerTipsLayer writes
		// to InputManager.actualTag.
		if (multiplayer_tips_layer == null) {
			multiplayer_tips_layer = CacheManager.GetThis().GetFromCache(
				"MultiplayerTipsLayer","multiplayer").GetComponent<MultiplayerTipsLayer>();

			// Set the layer tag
			multiplayer_tips_layer.gameObject.tag = "Layer";
		}
		
		return multiplayer_tips_layer;
	}
	
	/// <summary>
	/// This method will be called as soon as the object is destroyed
	/// </summary>
	private void OnDestroy()
	{
		multiplayer_tips_layer = null;
	}

	public static MultiplayerTipsLayer multiplayerTipsLayer()
	{
		MultiplayerTipsLayer entity = GetThis();
		entity.InitMultiplayerTipsLayer();
		return entity;
	}
	
	public void InitMultiplayerTipsLayer()
	{
		InputManager.actualTag = "Layer";

		currentTipNumber_ = 0;
		inTransition_ = false;

		tipImage_ = transform.Find("tipImage").GetComponent<SpriteRenderer>();
		lbTipTitle_ = transform.Find("lbTipTitle");
		lbTipText_ = transform.Find("lbTipText");

		closeButton_ = transform.Find("closeButton").GetComponent<MenuButton>();
		closeButton_.Init(gameObject, "CloseButtonCallback", StringResources.GetThis().GetString("Shop_Manuel_Exit", string.Empty));
		closeButton_.ActivateAnimations();

		leftArrow_ = transform.Find("leftArrow").GetComponent<MenuButton>();
		leftArrow_.Init(gameObject, "LeftButtonCallback", string.Empty);
		leftArrow_.ActivateAnimations();

		rightArrow_ = transform.Find("rightArrow").GetComponent<MenuButton>();
		rightArrow_.Init(gameObject, "RightButtonCallback", string.Empty);
		rightArrow_.ActivateAnimations();

		StartCoroutine(UpdateTip());

		LoadingScreen.ShowBlackScreenInNode(true);
	}
	
	private void RightButtonCallback()
	{
		// Ignored while a page change is running or when already on the last page.
		if (inTransition_ || currentTipNumber_ == spriteFramesArray_.Length - 1) {
			return;
		}

		inTransition_ = true;
		
		AudioManager.PlaySound(SFX_menu_click);
		
		currentTipNumber_ ++;
		StartCoroutine(UpdateTip());
	}
	
	private void LeftButtonCallback()
	{
		if (inTransition_ || currentTipNumber_ <= 0) {
			return;
		}

		inTransition_ = true;
		
		AudioManager.PlaySound(SFX_menu_click);
		
		currentTipNumber_ --;
		StartCoroutine(UpdateTip());
	}
	
	private void CloseButtonCallback()
	{
		if (inTransition_) {
			return;
		}

		// Never cleared on this path, so repeated close taps do nothing.
		inTransition_ = true;

		AudioManager.PlaySound(SFX_menu_back);

		PlayerData.GetThis().SaveSharedPlayerData(true);

		SceneManager.GetThis().ChangeLayer("RunMultiplayerMenuScene", false);
	}

	private IEnumerator UpdateTip()
	{
		// Page 0 hides the left arrow and the last page hides the right one; with a single sprite,
		// both are hidden.
		leftArrow_.gameObject.SetActive(currentTipNumber_ > 0);
		rightArrow_.gameObject.SetActive(currentTipNumber_ < spriteFramesArray_.Length - 1);
		
		StartCoroutine(FadeTo.GetThis().Run(lbTipText_, kTipFadeDuration / 2, 0.0f));
		StartCoroutine(FadeTo.GetThis().Run(lbTipTitle_, kTipFadeDuration / 2, 0.0f));

		yield return StartCoroutine(FadeTo.GetThis().Run(tipImage_.transform, kTipFadeDuration / 2, 0.0f));

		yield return new WaitForSeconds(kTipFadeDuration / 4);
		
		StartCoroutine(ChangeTip());
	}

	private IEnumerator ChangeTip()
	{
		// Update the sprite
		StartCoroutine(FadeTo.GetThis().Run(tipImage_.transform, 0.0f, 0.0f));
		// The image alpha is set to 0 first, so the new sprite does not flash at full opacity
		// before its fade in.
		tipImage_.sprite = spriteFramesArray_[currentTipNumber_];
		
		// Get the localize string
		string localizedTitle = "multiplayer_tip_title_" + string.Format("{0:00}", currentTipNumber_ + 1);
		TextUtilities.SetText(lbTipTitle_, localizedTitle, true, 1468f);
		
		// Get the localize string
		string localizedText = "multiplayer_tip_text_" + string.Format("{0:00}", currentTipNumber_ + 1);
		TextUtilities.SetText(lbTipText_, localizedText, true, 1468f);
		
		// Fade antialias sprite
		StartCoroutine(FadeTo.GetThis().Run(lbTipText_, kTipFadeDuration / 2, 1.0f));
		StartCoroutine(FadeTo.GetThis().Run(lbTipTitle_, kTipFadeDuration / 2, 1.0f));

		yield return StartCoroutine(FadeTo.GetThis().Run(tipImage_.transform, kTipFadeDuration / 2, 1.0f));

		EndTransition();
	}

	private void EndTransition()
	{
		inTransition_ = false;
	}
}
