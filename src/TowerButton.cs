/*
 * Keeps a floating tower button near the witch on the map. Init adds the under-tower particle,
 * sets the idle offset (152, 72) and starts the button's float. SetWitch then registers the button
 * on the witch and snaps it to that offset, so Init must run first or the offset is zero.
 * FollowWitch and Run chase the witch, and EndFollowingWitch restarts the float and glides back to
 * the idle offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerButton : MonoBehaviour
{
    float towerButtonRotationAngle;
    float towerButtonRotationDuration;
    bool moveing;
    float followDistance;
    float extraDistance;
    float distanceX;
    float distanceY;
    WitchMap witch;
    Vector3 moveDistance;
    float time, accum_time;

    float towerPulseAuraInitialOpacity = 255;
    float towerPulseAuraInitialScale = 0.5f;
    float towerPulseAuraFinalScale = 2;
    float towerPulseAuraDuration = 1.1f;
    float towerPulseAuraDelayBetweenPulses = 1;
    float towerLightFadeDuration = 2;
    float towerLightFadeOut = 128;
    float towerButtonBoundingBoxExtraSize = 30;
    float towerFramInterval = .2f;
    float towerButtonWitchXDistance = 152;
    float towerButtonWitchYDistance = 72;
    float towerButtonMovementX = -4;
    float towerButtonMovementXDuration = 4.5f;
    float towerButtonMovementY = 8;
    float towerButtonMovementYDuration = 4;
    float towerFinalMovementSpeed = 1.2f;
    float tagTowerFinalMovementAciton = 13;
    Vector3 originalTowerDistance = new Vector3(100, 100, 0);
    Vector3 towerDistance = new Vector3(100, 50, 0);
    float percentageDistance = 0.6f;

    public void Init()
    {
        Transform towerUnderParticle = transform.Find("button/tower_under");

        // The particle is created and positioned only once; a reused object that already has it
        // keeps its earlier placement.
        if (towerUnderParticle == null) {
            towerUnderParticle = CacheManager.GetThis().GetFromCache("tower_under", "particles").transform;
            towerUnderParticle.transform.parent = transform.Find("button");

            towerUnderParticle.transform.localPosition = new Vector3(0, 15, 1);
        }

        distanceX = towerButtonWitchXDistance;
        distanceY = towerButtonWitchYDistance;

        UpdateFollowDistance(0);

        FloatingTower();
        GetComponent<Animator>().Play("idle");
	}

    public void SetWitch(WitchMap witchIn) {
        witch = witchIn;
        witch.towerButton = this;
        // This first placement is replaced by UpdatePosition's idle offset once the follow
        // distance is set.
        transform.position = witch.transform.position + new Vector3 (100, 100, 0);

        UpdateFollowDistance(witch.ExtraTowerDistance());
        UpdatePosition();
    }

    void UpdateFollowDistance(int extraDistanceIn) {
        // The base distance is 200 plus the witch's extra; extra 12 gives followDistance 212 and a
        // per-axis offset of 20.
        followDistance = 200 + extraDistanceIn;
        extraDistance = extraDistanceIn / percentageDistance;
    }

    Vector3 ExtraDistance() {
        Vector3 distance = new Vector3(extraDistance, extraDistance, 0);

        if (witch.transform.position.x > transform.position.x) {
          distance.x *= -1;
        }

        if (witch.transform.position.y > transform.position.y) {
          distance.y *= -1;
        }
        
        return distance;
    }

    public void FollowWitch() {
        accum_time = 0;
        // Beyond followDistance, the target is 60% of the way from the witch to the button's
        // position pushed extraDistance away from her. Resetting accum_time lets one running
        // coroutine absorb repeated calls.
        if (Vector2.Distance((Vector2)transform.position, (Vector2)witch.transform.position) > followDistance) {

            Vector3 end = transform.position + ExtraDistance();
            moveDistance = Vector3.Lerp(witch.transform.position, end, percentageDistance);
            moveDistance.z = transform.position.z;

            time = .2f;
            accum_time = 0;

            if (!moveing) 
            {
                StartCoroutine(Run(transform));
                moveing = true;
            }
        }
    }

    public IEnumerator Run (Transform obj) 
    {
        // Each frame lerps from the current position by accum_time/time, ending with a snap onto
        // the target after 0.2 s.
        while (accum_time < this.time) {
            Vector3 init_pos = obj.localPosition;
            float percent = 0; 

            percent = accum_time / time;
            obj.localPosition = Vector3.Lerp (init_pos, moveDistance, percent);

            yield return null;
            accum_time += Time.deltaTime;
        }

        moveing = false;
        if (obj != null) 
        {
            obj.localPosition = moveDistance;
        }
    }

    void FloatingTower() {
        // Recentres the button child, then stops every coroutine on this component, including any
        // follow run or move, before starting the float.
        transform.Find("button").localPosition = Vector3.zero;
        StopAllCoroutines();
        StartCoroutine(Floating.GetThis().Run(transform.Find("button"), .1f, 20, 10));
    }

    public void EndFollowingWitch() 
    {
        moveing = false;
        Vector3 endPoint = IdlePosition();
        float time = Vector2.Distance(this.transform.position, endPoint)/400;        

        // FloatingTower must run before MoveTo, because its StopAllCoroutines would otherwise
        // cancel the move. Travel time is distance over 400; for example, 100 units takes 0.25 s.
        FloatingTower();
        StartCoroutine(MoveTo.Run(this.transform, time, endPoint, MoveTo.Movement.Lineal));
    }

    Vector3 IdlePosition() {
        Vector3 end = (witch.transform.position + new Vector3(distanceX, distanceY, 0));
        end.z = transform.position.z;

        return end;
    }

    void UpdatePosition() {
        transform.position = IdlePosition();
    }
}
