/*
 * Runs the game-over sequence. Every non-null enemy in the grid jumps along a curve to one shared
 * point, with starts staggered 0.2 s apart, and starts its bomb animation 0.75 s after its own
 * jump begins. Each landing decrements a shared counter. When it reaches zero, one explosion phase
 * plays smoke, a screen shake and seven debris pieces, fades them out, notifies GameLayer and
 * starts its burnt animation. The status field keeps each phase from running more than once per
 * Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventGameOver : MonoBehaviour
{

	// References
	public AudioClip SFX_hit_bomb;
	public AudioClip SFX_enemy_tobomb;
	public AudioClip SFX_gameover_jump;
	public AnimationCurve motionCurve; 

	//Singleton
	private static EventGameOver eventGameOver;
	
	//shared var
	public enum GameOverEventStatus
	{
		gameOverEventStatusInactive = 0,
		gameOverEventStatusJumping,
		gameOverEventStatusExplosion
	}
	/// <summary>
	/// Phase of the sequence. EventStart runs only from Inactive and ExplosionStart only from
	/// Jumping, so each phase can begin at most once.
	/// </summary>
	private GameOverEventStatus status;
	/// <summary>
	/// Number of jump coroutines still running. EventStart increments it per live enemy and
	/// EventStartDidFinish decrements it on each landing.
	/// </summary>
	private int enemiesJumping;

	/// <summary>
	/// Lazily fetches the instance from the cache under "event_game_over". OnDestroy clears the
	/// field, so the next call fetches a fresh one.
	/// </summary>
	public static EventGameOver GetThis()
	{
		if(eventGameOver == null)
		{
			var obj = CacheManager.GetThis().GetFromCache("event_game_over", "objects");
			eventGameOver = obj.GetComponent<EventGameOver>();
		}
		return eventGameOver;
	}

	// called when an object is Destroyed
	void OnDestroy()
	{
		eventGameOver = null;
	}
	
	public void Init(List<Enemy> enemyGrid)
	{
		// Resetting to Inactive lets EventStart's guard pass even if a previous run left the
		// status at Explosion.
		status = GameOverEventStatus.gameOverEventStatusInactive;
		EventStart(enemyGrid);
	}
	
	private void EventStart(List<Enemy> enemyGrid)
	{
		if(status == GameOverEventStatus.gameOverEventStatusInactive)
		{
			status = GameOverEventStatus.gameOverEventStatusJumping;
			
			int enemyCount = 0;
			int i = 0;
			// Every enemy uses the same curve control point and end point, so they all converge on
			// one spot.
			Vector3 middlePoint = new Vector3(-300f, 350f, -21f);
			Vector3 finalPoint = new Vector3(-508f, 0f , -21f);
			foreach(Enemy enemy in enemyGrid)
			{
				if(enemy!=null)
				{
					enemiesJumping ++;
					StartCoroutine(DoJumpAnimation(enemyCount, enemy, middlePoint, finalPoint));
					StartCoroutine(DoBombAnimation(enemyCount, enemy));
					// enemyCount counts only non-null enemies, so the delays have no gaps. For
					// example, the third live enemy waits 0.4 s to jump and 1.15 s before its bomb
					// animation.
					enemyCount++;
				}

				i++;
			}
		}
	}

	IEnumerator DoBombAnimation(int enemyCount, Enemy enemy)
	{
		//Wait for the enemy to jump
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.2f * enemyCount + .75f));
		enemy.doBombAnimation();
		AudioManager.PlaySound(SFX_enemy_tobomb, false, "SFX");
	}

	IEnumerator DoJumpAnimation(int enemyCount, Enemy enemy, Vector3 middlePoint, Vector3 finalPoint)
	{
		//Wait for the enemy to jump
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.2f * enemyCount));
		AudioManager.PlaySound(SFX_gameover_jump, false, "SFX");
		// Yielding on RunCurve holds the rest of this coroutine until the 1.5 s curve ends, so the
		// landing sound and the explosion fire on arrival.
		yield return StartCoroutine(MoveTo.RunCurve(enemy.transform, 1.5f, middlePoint, finalPoint));

		// Runs before this enemy's own explosion. On the last landing it starts ExplosionStart.
		EventStartDidFinish();

		AudioManager.PlaySound(SFX_hit_bomb, false, "SFX");

		enemy.StopBombParticles();
		enemy.doBombExplosionGameOver();
	}
	
	private void EventStartDidFinish()
	{
		enemiesJumping --;
		if(enemiesJumping<=0)
		{
			StartCoroutine(ExplosionStart());		
		}
	}

	IEnumerator ExplosionStart()
	{
		// Only the first call finds status at Jumping, so a counter that reaches zero more than
		// once still yields a single explosion.
		if(status == GameOverEventStatus.gameOverEventStatusJumping)
		{
			status = GameOverEventStatus.gameOverEventStatusExplosion;
			
			GameObject gameOverSmoke = CacheManager.GetThis().GetFromCache("game_over_smoke", "particles");
			gameOverSmoke.transform.position = new Vector3(-508.51f, 0f, -100f);
			gameOverSmoke.GetComponent<ParticleSystem>().Play();

			Vector3[] middle_positions = new Vector3[]
			{
				new Vector3(-537f, 302f , 0f),
				new Vector3(-761f, -86f , 0f),
				new Vector3(40f,  -205f, 0f),
				new Vector3(102f,  132f, 0f),
				new Vector3(102f,  205f, 0f),
				new Vector3(18.0f, 319f, 0f),
				new Vector3(-361f, 414f, 0f),
			};

			Vector3[] finals_positions = new Vector3[]
			{
				new Vector3(-723f, 355f , 0f),
				new Vector3(-819f, -363f, 0f),
				new Vector3(572f,  -509f, 0f),
				new Vector3(717f,  -253f, 0f),
				new Vector3(713f,   32f , 0f),
				new Vector3(686.0f, 295f, 0f),
				new Vector3(505.0f, 457f, 0f),
			};

			StartCoroutine(GameLayer.GetThis().ShakeScreen()); 

			// Each debris piece is renamed bezier_i so the later loops can find it again with
			// transform.Find under this object. Index i also pairs it with the matching entries of
			// the two position arrays.
			for(int i = 0; i < 7; i++)
			{
				var debrii = CacheManager.GetThis().GetFromCache("game_over_debrii", "objects");
				debrii.transform.parent = transform;
				debrii.name = "bezier_" + i;
				StartCoroutine(MoveTo.RunCurve(debrii.transform, 0.5f, middle_positions[i], finals_positions[i]));
			}

			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.5f));

			for(int i=0; i<7; i++)
				StartCoroutine(FadeTo.GetThis().Run(transform.Find("bezier_" + i + "/debrii"), 0.2f, 0f));

			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.2f));

			// GameLayer is notified before cleanup. Each piece is then set to zero alpha and
			// destroyed 2 s later.
			GameLayer.GetThis().GameOverEventDidFinish();

			for(int i=0; i<7; i++)
			{
				StartCoroutine(FadeTo.GetThis().Run(transform.Find("bezier_" + i + "/debrii"), 0f, 0f));
				DelayDestroy.Run(transform.Find("bezier_" + i).gameObject, 2f);
			}
			GameLayer.GetThis().BurntAnimation();
		}
	}
}
