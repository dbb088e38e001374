/*
 * Starts the logo scene on the SceneManager when the game begins.
 */
using UnityEngine;

public class StartGame : MonoBehaviour
{
	void Start()
	{
		SceneManager.GetThis().StartCoroutine(SceneManager.GetThis().RunLogoScene());
	}
}
