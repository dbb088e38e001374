/*
 * Lazily instantiates the layers/game_manager prefab, names it GameManager and keeps it across
 * scene loads; CacheManager and InputManager find their components on this object.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
	
	static private GameManager manager;
	static private GameObject game_g;
	
	static public GameManager GetThis()
	{
		if(manager==null)
		{
			game_g = (GameObject)Instantiate(Resources.Load("layers/game_manager"));
			
			game_g.name = "GameManager";
			
			DontDestroyOnLoad(game_g);
			
			manager = game_g.GetComponent<GameManager>();
		}

		return manager;
	}
	
	void OnDestroy()
	{
		manager = null;
	}

	/// <summary>
	/// Builds the same object when game_g is unset, and both accessors set both statics, so
	/// whichever runs first creates it and the other reuses it.
	/// </summary>
	static public GameObject GetManagerObject()
	{
		if(game_g==null)
		{
			game_g = (GameObject)Instantiate(Resources.Load("layers/game_manager"));
			
			game_g.name = "GameManager";
			
			DontDestroyOnLoad(game_g);
			
			manager = game_g.GetComponent<GameManager>();
		}
		return game_g;
	}
}
