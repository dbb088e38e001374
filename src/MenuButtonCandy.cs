/*
 * Candy menu button whose focus shows a blinking white overlay, which is hidden again when focus
 * is lost.
 */
using UnityEngine;

public class MenuButtonCandy : MenuButton {
	
	Transform blink;
	
	public override void Focus()
	{
		// While the candy menu is closed, focus is refused and the focus flag stays unchanged.
		if(GameLayer.GetThis().gameUIA.CandyMenu().status == CandyLayer.CandyMenuStatus.Closed)
		{
			return;
		}
		
		// Looked up lazily in both methods, since either may run first.
		if (blink == null) {
			blink = transform.Find("button/candy_white");
		}
		focus = true;
		blink.gameObject.SetActive (true);
		blink.GetComponent<Animator> ().Play ("idle");
	}
	
	public override void NoFocus()
	{
		if (blink == null) {
			blink = transform.Find("button/candy_white");
		}
		focus = false;
		blink.GetComponent<Animator> ().Play ("none");
		blink.gameObject.SetActive (false);
	}
}
