/*
 * Places a cached hit marker up and to the left of a point, slides it diagonally and then hands it
 * to DelayDestroy. Init does the setup and starts DoAnimation on the marker itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyHit : MonoBehaviour
{
	private float enemyHitAngle = 45;
	private float enemyHitDistance = 20;
	private float enemyHitDuration = 0.6f;

	public static GameObject Init(Vector3 position)
	{
		EnemyHit enemyHit = CacheManager.GetThis().GetFromCache("enemy_hit", "objects").GetComponent<EnemyHit>();

		enemyHit.transform.position = new Vector3(position.x - 60, position.y + 60, position.z);
		
		enemyHit.StartCoroutine(enemyHit.DoAnimation());
		
		return enemyHit.gameObject;
	}

	public IEnumerator DoAnimation()
	{
		// With angle 45 and distance 20 the offset is (-20*45/90, 20*45/90, 0) = (-10, 10, 0), so
		// the marker drifts further up and left.
		yield return StartCoroutine(MoveBy.Run(gameObject.transform, enemyHitDuration, new Vector3(-enemyHitDistance * enemyHitAngle / 90, enemyHitDistance * (90 - enemyHitAngle) / 90, 0)));
		
		DelayDestroy.Run(gameObject, 0);
	}
}
