/*
 * Sets this object's text to the localized "TouchSentence" string when it starts.
 */
using UnityEngine;

public class LabelTouch : MonoBehaviour {	
	void Start(){
		this.transform.SetText(StringResources.GetThis().GetString("TouchSentence"));
	}
}
