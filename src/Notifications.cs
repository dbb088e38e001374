/*
 * MonoBehaviour whose enable, disable and PS3 notification handlers are all empty.
 */
using UnityEngine;

public class Notifications : MonoBehaviour {
	void OnEnable () {
	
	}
	
	void OnDisable () {

	}
	
	private void HandlePS3Notification(uint subsystem, uint index, uint notification, uint status){
	}
}
