/*
 * Drives one speech-balloon menu button pulled from the object cache. CreateBalloon configures it
 * by slot type (up, middle or down), and that type fixes both its screen position and which
 * background sprites it uses. Show and Hide play animator states guarded by the shown flag, and
 * every Hide schedules a reset of the background and the answer marks. The answer marks pop in
 * with fade and scale tweens. While either mark is visible, SetBackground keeps the selected
 * artwork whatever focus says.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Balloon : MenuButton{
	public enum Type{
		Up = 0,
		Middle = 1,
		Down = 2,
	}

	public Balloon.Type type;
	public static float maxTextWidth = 660;
	
	Animator animator;
	bool selected;

	public Sprite balloon_down;
	public Sprite balloon_down_selected;
	
	public Sprite balloon_middle;
	public Sprite balloon_middle_selected;
	
	public Sprite balloon_up;
	public Sprite balloon_up_selected;

	Transform answerBad;
	Transform answerGood;

	public TextMesh textMesh;
	public SpriteRenderer background;

	bool shown;
	bool destroyed;
	
	/// <summary>
	/// Order matters here. Init must run before SetColor and SetBackground, because Init caches the
	/// text mesh and the answer-mark children those methods use.
	/// </summary>
	public static Balloon CreateBalloon(Balloon.Type typeInit, bool selected = false, string text = ""){
		Balloon balloonText = CacheManager.GetThis().GetFromCache("balloon", "objects").GetComponent<Balloon>();
		
		balloonText.type = typeInit;
		balloonText.Init();
		
		balloonText.animator = balloonText.GetComponent<Animator>();
		
		balloonText.SetBackground(selected);
		balloonText.SetColor(Color.black);
		balloonText.SetText(text);
		balloonText.SetPosition(typeInit);
		
		return balloonText;
	}
	
	public void SetText(string text){
		base.SetText(text, false, 0.0f);
	}
	
	/// <summary>
	/// Each slot maps to fixed world coordinates; only z is kept from the current transform.
	/// </summary>
	public void SetPosition(Balloon.Type balloonType){
		switch(balloonType){
			case Balloon.Type.Up:
			    transform.position = new Vector3(43, 345, transform.position.z);
				break;
			case Balloon.Type.Middle:
				transform.position = new Vector3(40, 0, transform.position.z);
				break;
			case Balloon.Type.Down:
				transform.position = new Vector3(38, -340, transform.position.z);
				break;
		}
	}
	
	public void Init(){
		transform.localScale = Vector3.one;
		transform.Find("button/text").localScale = new Vector3(8, 8, 8);
		
		textMesh = transform.Find("button/text").GetComponent<TextMesh>();
		
		answerGood = transform.Find("button/answer_good");
		answerBad = transform.Find("button/answer_bad");
	}
	
	/// <summary>
	/// Does nothing if the balloon is already shown. When both flags are true, instant wins over
	/// negativesScale.
	/// </summary>
	public void Show(bool negativesScale = false, bool instant = false){
		if(shown){ return; }
		shown = true;
		
		if(instant){
			animator.Play ("show_instant");
		}else if(negativesScale){
			animator.Play ("show_negative");
		}else{
			animator.Play ("show");
		}
	}
	
	/// <summary>
	/// The hide animation plays only if the balloon is currently shown. Either way, shown is
	/// cleared and the reset is scheduled.
	/// </summary>
	public void Hide(bool instant){
		if(instant && shown){
			animator.Play ("hide_instant");
		}else if(shown){
			Hide();
		}
		
		shown = false;
		
		CacheManager.GetThis().StartCoroutine(HideIE(instant));
	}

	public override void Hide(){
		if(shown){
			animator.Play ("hide");
		}
		
		shown = false;
		
		CacheManager.GetThis().StartCoroutine(HideIE(false));
	}
	
	/// <summary>
	/// Runs on CacheManager rather than on this balloon, so it still finishes if this object is
	/// deactivated during the 0.2 s wait. The destroyed flag set in OnDestroy keeps it from
	/// touching a destroyed balloon.
	/// </summary>
	IEnumerator HideIE(bool instant = false){
		if(!instant){
			yield return new WaitForSeconds(0.2f);
		}
		
		if(!destroyed){
			SetBackground(false);
			answerGood.gameObject.SetActive(false);
			answerBad.gameObject.SetActive(false);
		}
	}
	
	public void OnDestroy(){
		destroyed = true;
	}
	
	/// <summary>
	/// Starts the mark invisible at zero scale, then fades and grows it to full size over 0.2 s on
	/// this balloon's own coroutines.
	/// </summary>
	public void ShowAnswerGood(){
		answerGood.gameObject.SetActive(true);
		
		StartCoroutine(FadeTo.GetThis().Run(answerGood, 0, 0));
		
		answerGood.transform.localScale = new Vector3(0, 0, 1);
		
		StartCoroutine(FadeTo.GetThis().Run(answerGood, 0.2f, 1));
		StartCoroutine(ScaleTo.GetThis().Run(answerGood, 0.2f, 1));
	}
	
	public void ShowAnswerBad(){
		answerBad.gameObject.SetActive(true);
		
		StartCoroutine(FadeTo.GetThis().Run(answerBad, 0, 0));
		answerBad.transform.localScale = new Vector3(0, 0, 1);
		
		StartCoroutine(FadeTo.GetThis().Run(answerBad, 0.2f, 1));
		StartCoroutine(ScaleTo.GetThis().Run(answerBad, 0.2f, 1));
	}
	
	public override void Focus(){
		focus = true;
		SetBackground(true);
	}
	
	public override void NoFocus(){
		focus = false;
		SetBackground(false);
	}
	
	public void DeactivateCollider(){
		Destroy(GetComponent<BoxCollider2D>());
	}
	
	public void SetColor(Color color){
		textMesh.color = color;
	}
	
	/// <summary>
	/// An active answer mark forces the selected look. For example, a Middle balloon showing
	/// answer_good gets balloon_middle_selected at (-37,-8) even when called with false.
	/// </summary>
	public void SetBackground(bool selected){
		if(
			answerGood != null && answerGood.gameObject.activeSelf
			|| answerBad != null && answerBad.gameObject.activeSelf
		){
			selected = true;
		}
		
		switch(type){
			case Type.Up:
				SetImage(balloon_up);
				// image is checked because it comes from the base button. The unselected sprite
				// and offset are applied first, then replaced when selected is true.
				if(image){
					image.transform.localPosition = new Vector3(-25, -29, 0);
					if(selected){ 
						image.transform.localPosition = new Vector3(-35, -31, 0);
						SetImage(balloon_up_selected);
					}
				}
			break;
			case Type.Middle:
				SetImage(balloon_middle);
				if(image){
					image.transform.localPosition = new Vector3(-41, 0, 0);
					if(selected){ 
						image.transform.localPosition = new Vector3(-37, -8, 0);
						SetImage(balloon_middle_selected);
					}
				}
			break;
			case Type.Down:
				SetImage(balloon_down);
				if(image){
					image.transform.localPosition = new Vector3(0, 24, 0);
					if(selected){ 
						image.transform.localPosition = new Vector3(-37, 21, 0);
						SetImage(balloon_down_selected);
					}
				}
			break;
		}
	}

}
