/*
 * Makes a pet sprite trail the witch on the map. Init takes a pooled pet object, and InitComponent
 * swaps in the sprite for the pet type. When the witch rides the dragon it adds a floating motion
 * and a shield, then snaps the pet to its idle spot beside her. While the witch moves, FollowWitch
 * retargets a single per-frame Run coroutine. EndFollowingWitch glides the pet back to the idle
 * offset at 400 units per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PetMap : MonoBehaviour
{
    public Pet.Type type;

    WitchMap witch;

    float extraDistance;
    float followDistance;
    float petFloatMovementX = -14;
    float petFloatMovementXDuration = 4.5f;
    float petFloatMovementY = 14;
    float petFloatMovementYDuration = 4;
    float petFloatRotationAngle = 64; // 0.16 * 400
    float petFloatRotationDuration = (4.2f);
    float petIdleFrameInterval = .3f;
    float petWalkFrameInterval = .2f;
    float petWitchBaseFollowDistance = 42f;
    float towerFinalMovementSpeed = 1.2f;
    float tagTowerFinalMovementAciton = 13;
    float percentageDistance = 0.6f;

    WitchMap.Orientation orientation;
    bool moveing;
    Transform petSprite;
    Vector3 moveDistance;
    float time, accum_time;

    public static PetMap Init(Pet.Type typeIn, WitchMap witchIn) 
    {
        GameObject pet = CacheManager.GetThis().GetFromCache("map_pet", "Map");
        pet.GetComponent<PetMap>().InitComponent(typeIn, witchIn);
        
        return pet.GetComponent<PetMap>();
    }

    public void InitComponent(Pet.Type typeIn, WitchMap witchIn)
    {
        type = typeIn;
        witch = witchIn;

        // The pooled object may still hold the sprite of a previous pet, so any child whose name
        // contains "map_pet_" is destroyed before the new one is attached.
        foreach (Transform child in transform) {
            if(child.name.Contains ("map_pet_"))
                DelayDestroy.Run (child.gameObject, 0);
        }
        switch (type) 
        {
        	case Pet.Type.Turtle:
                petSprite = CacheManager.GetThis().GetFromCache("map_pet_turtle", "Map").transform;
                break;
        	case Pet.Type.Unisheep:
                petSprite = CacheManager.GetThis().GetFromCache("map_pet_unisheep", "Map").transform;
                break;
        	case Pet.Type.Lovehamster:
                petSprite = CacheManager.GetThis().GetFromCache("map_pet_lovehamster", "Map").transform;
                break;
    		// Other pet types return here with no sprite attached and skip the shield and
    		// positioning below.
    		default:
    			return;
        }

        petSprite.parent = this.transform;
        this.Idle();

        if (witch.mount == WitchMap.Mount.Dragon) {
            StartCoroutine(Floating.GetThis().Run(petSprite.transform, .2f, 10, 5));
            petSprite.transform.Find("shield").gameObject.SetActive(true);
        } else {
            StopAllCoroutines();
            petSprite.transform.Find("shield").gameObject.SetActive(false);
        }

        UpdateFollowDistance(witch.ExtraPetDistance());
        UpdateOrientation(witch.orientation);
        UpdatePosition();
    }

    void UpdateFollowDistance(int extraDistanceIn) {
        // Example: extra 6 gives followDistance 48 and extraDistance 10, the per-axis offset that
        // ExtraDistance uses.
        followDistance = petWitchBaseFollowDistance + extraDistanceIn;
        extraDistance = extraDistanceIn / percentageDistance;
    }

    Vector3 ExtraDistance() {
        Vector3 distance = new Vector3(extraDistance, extraDistance, 0);

        // Each axis points away from the witch. The sign flips when the witch lies further right,
        // or higher, than the pet.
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
        // The pet only moves once it is farther than followDistance. The target is 60% of the way
        // from the witch toward the pet's position pushed extraDistance further away from her.
        if (Vector2.Distance((Vector2)transform.position, (Vector2)witch.transform.position) > followDistance) {

            Vector3 end = transform.position + ExtraDistance();
            moveDistance = Vector3.Lerp(witch.transform.position, end, percentageDistance);
            moveDistance.z = transform.position.z;

            time = .2f;
            accum_time = 0;

            // Resetting accum_time above restarts the 0.2 s window of the running coroutine.
            // Repeated calls therefore retarget it instead of starting a second one.
            if (!moveing) 
            {
                StartCoroutine(Run(transform));
                moveing = true;
            }
        }
    }

    public IEnumerator Run (Transform obj) 
    {
        // Each frame lerps from the current position by accum_time/time, so the pet eases toward
        // the target and is snapped onto it when the 0.2 s run ends.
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


    public IEnumerator EndFollowingWitch() 
    {
        moveing = false;
        Vector3 endPoint = IdlePosition();
        // Duration is distance over 400; for example, 200 units away takes 0.5 s.
        float time = Vector2.Distance(this.transform.position, endPoint)/400;        

        StopAllCoroutines();
        yield return StartCoroutine(MoveTo.Run(this.transform, time, endPoint, MoveTo.Movement.Lineal));
        if (witch.mount == WitchMap.Mount.Dragon) {
            Idle();
        }
    }

    public void Idle() 
    {
        if (witch.mount == WitchMap.Mount.Dragon) {
            StartCoroutine(Floating.GetThis().Run(petSprite.transform, .2f, 10, 5));
        } else {
            StopAllCoroutines();
        }
        petSprite.GetComponent<Animator>().Play("idle");

    }

    public void Walk() 
    {
        StopAllCoroutines();
        petSprite.GetComponent<Animator>().Play("walk");
    }

    /// <summary>
    /// The offset from the witch depends on the mount: (20, -32) by default, (20, 52) on the tiger
    /// and (150, 8) on the dragon. z stays the pet's own, so its depth does not change.
    /// </summary>
    Vector3 IdlePosition() {
        float x = 20;
        float y = -32;
        switch ( witch.mount )
        {
            case WitchMap.Mount.Tiger:
                x = 20;
                y = 52;
                break;
            case WitchMap.Mount.Dragon:
                x = 150;
                y = 8;
                break;
        }

        Vector3 end = (witch.transform.position + new Vector3(x, y, 0));
        end.z = transform.position.z;

        return end;
    }

    void UpdatePosition() {
        transform.position = IdlePosition();
    }

    public void UpdateOrientation(WitchMap.Orientation orientationIn) 
    {
        orientation = orientationIn;
        // Left keeps the normal scale; any other orientation mirrors the pet horizontally.
        if (orientationIn == WitchMap.Orientation.Left) {
            transform.localScale = new Vector3(1, 1, 1);
        } else {
            transform.localScale = new Vector3(-1, 1, 1);
        }
    }

}
