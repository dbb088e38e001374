/*
 * Plays a video on the main camera's near plane, with its sound through an AudioSource, and tracks
 * whether it is still playing.
 */
using UnityEngine;

public class FullScreenPlayback : MonoBehaviour
{
    public bool isPlaying;
    UnityEngine.Video.VideoPlayer videoPlayer;
    AudioSource audioSource;

    public void Play(string videoName) {
        isPlaying = true;

        GameObject mainCameraGameObject = GameObject.Find("Main Camera");

        // Components destroyed in EndReached test false here, so a Play after the end adds fresh
        // ones.
        if (!audioSource) {
            audioSource = mainCameraGameObject.AddComponent<AudioSource>();
        }

        if (!videoPlayer) {
            videoPlayer = mainCameraGameObject.AddComponent<UnityEngine.Video.VideoPlayer>();
        }

        videoPlayer.renderMode = UnityEngine.Video.VideoRenderMode.CameraNearPlane;
        // videoName has no extension: "intro" becomes StreamingAssets/Videos/intro.mp4.
        videoPlayer.url = Application.streamingAssetsPath + "/Videos/" + videoName + ".mp4";
        videoPlayer.loopPointReached += EndReached;
        videoPlayer.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.AudioSource;
        videoPlayer.SetTargetAudioSource(0, audioSource);
        videoPlayer.Play();
    }

    void EndReached(UnityEngine.Video.VideoPlayer vp)
    {
        isPlaying = false;
        Destroy(audioSource);
        Destroy(videoPlayer);
    }
}
