/*
 * Plays a looping water dragon appearance. Each cycle picks a side at random and places the dragon
 * at that side's start. It plays enter, drifts 100 units across in three steps, plays exit and
 * then hides. Animate restarts itself after each cycle, so Init stops all coroutines first to keep
 * a single loop running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterDragon : MonoBehaviour
{
    float dragonAnimationInterval = .1f;
    float dragonEnterStartFrame = 1;
    float dragonEnterEndFrame = 7;
    float dragonIdleStartFrame = 8;
    float dragonIdleEndFrame = 13;
    float dragonExitStartFrame = 14;
    float dragonExitEndFrame = 37;
    float dragonTimeBeetweenAnimations = 14;
    float dragonMovementDistance = 100;

    Vector3 dragonInitialPositionRight = new Vector3(1800, 1852, 0);
    Vector3 dragonInitialPositionLeft = new Vector3(1674, 1852, 0);

    public void Init() 
    {
        StopAllCoroutines();
        StartCoroutine(Animate());
    }

    IEnumerator Animate()
    {
        // Random.Range(0, 2) with ints returns 0 or 1, so each side has an even chance. Only x and
        // y of the start point change; z keeps the current depth.
        if (Random.Range(0,2) > 0) 
        {
            transform.localScale = new Vector3(1, 1, 1);
            dragonInitialPositionRight.z = transform.localPosition.z;
            transform.localPosition = dragonInitialPositionRight;
            yield return StartCoroutine(DragonActionRight());
            StartCoroutine(Animate());
        }
        else 
        {
            // Mirrored for the left start, which then moves toward positive x.
            transform.localScale = new Vector3(-1, 1, 1);
            dragonInitialPositionLeft.z = transform.localPosition.z;
            transform.localPosition = dragonInitialPositionLeft;
            yield return StartCoroutine(DragonActionLeft());
            StartCoroutine(Animate());
        }
    }

    IEnumerator DragonActionLeft()
    {
        GetComponent<SpriteRenderer>().enabled = true;

        GetComponent<Animator>().Play("enter");
        // Each cycle runs: enter 0.683 s, three 0.6 s steps of 33.3 units, exit 2.4 s, then hidden
        // for 14 - 2.4 = 11.6 s. That is about 16.5 s in all.
        yield return new WaitForSeconds(0.68333334f);
        GetComponent<Animator>().Play("idle");

        yield return StartCoroutine(MoveBy.Run(this.transform, .59999996f, new Vector3(dragonMovementDistance/3, 0, 0)));
        yield return StartCoroutine(MoveBy.Run(this.transform, .59999996f, new Vector3(dragonMovementDistance/3, 0, 0)));
        yield return StartCoroutine(MoveBy.Run(this.transform, .59999996f, new Vector3(dragonMovementDistance/3, 0, 0)));
        
        GetComponent<Animator>().Play("exit");
        yield return new WaitForSeconds(2.4f);

        GetComponent<SpriteRenderer>().enabled = false;
        yield return new WaitForSeconds(dragonTimeBeetweenAnimations - 2.4f);
    }

    IEnumerator DragonActionRight()
    {
        GetComponent<SpriteRenderer>().enabled = true;

        GetComponent<Animator>().Play("enter");
        yield return new WaitForSeconds(0.68333334f);
        GetComponent<Animator>().Play("idle");

        // Negative x steps carry the right-side dragon 100 units to the left.
        yield return StartCoroutine(MoveBy.Run(this.transform, .59999996f, new Vector3(-dragonMovementDistance/3, 0, 0)));
        yield return StartCoroutine(MoveBy.Run(this.transform, .59999996f, new Vector3(-dragonMovementDistance/3, 0, 0)));
        yield return StartCoroutine(MoveBy.Run(this.transform, .59999996f, new Vector3(-dragonMovementDistance/3, 0, 0)));

        GetComponent<Animator>().Play("exit");
        yield return new WaitForSeconds(2.4f);

        GetComponent<SpriteRenderer>().enabled = false;
        yield return new WaitForSeconds(dragonTimeBeetweenAnimations - 2.4f);
    }
}
