/*
 * Shows the waiting prefab with the in-app processing text under a given node and returns the
 * attached component, so the caller keeps a handle to it.
 */
using UnityEngine;

public class PopupWaitingInApp : PopupWaiting
{
	public static PopupWaitingInApp Init(Transform node)
	{
		GameObject popApp = Instantiate(Resources.Load("popups/popup_waiting")) as GameObject;
		popApp.transform.parent = node;
		popApp.name = "popup";
		popApp.AddComponent<PopupWaitingInApp>();

		popApp.GetComponent<PopupWaitingInApp>().Init(StringResources.GetThis().GetString("iap_processing", string.Empty));

		return popApp.GetComponent<PopupWaitingInApp>();
	}
}
