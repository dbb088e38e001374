/*
 * Stops looped sound and plays the "ending" video on the main camera's FullScreenPlayback. Once
 * the video has finished, it changes to the RunFinalStage layer.
 */
using UnityEngine;
using System.Collections;

public class PortalLayer : MonoBehaviour {
	FullScreenPlayback fullScreenPlayback;

	public void Init(){
		this.LoadVideo();
	}
	private void LoadVideo(){
        AudioManager.StopAllLoopedSound();
		this.fullScreenPlayback = Camera.main.GetComponent<FullScreenPlayback>();
		StartCoroutine(this.PlayVideo());
	}
	private IEnumerator PlayVideo() {
			this.fullScreenPlayback.Play("ending");

			// Stays true until playback starts, so the wait cannot end before the video begins.
			bool loading_video = true;
			while(loading_video || this.fullScreenPlayback.isPlaying){
				if(this.fullScreenPlayback.isPlaying){
					loading_video = false;
				}
				yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0));
			}

			this.VideoDidEnd();
	}
	private void VideoDidEnd(){
		SceneManager.GetThis().ChangeLayer("RunFinalStage");
	}
}
