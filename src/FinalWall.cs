/*
 * Moves the wall sideways one grid column per step, with a sound at each step and a walk or
 * reverse animation, then returns it to idle. moveWallToColumn places it directly at a column.
 */
using UnityEngine;
using System.Collections;
	
public class FinalWall : MonoBehaviour
{

    public AudioClip SFX_wall_jump;

    public void Init()
    {

    }

    public IEnumerator moveWithJumps(int jumps, int hiddenEnemyColumns)
    {
        float moveColumnDuration = Enemy.kEnemyWalkFrameInterval * 12f;
        if (jumps == 0)
            yield break;
        // The sign of jumps picks the direction: positive moves left and negative moves right, one
        // grid width per step. A jumps of 0 has already returned, which avoids dividing by zero.
        Vector3 moveDelta = Vector3.left * Config.kGridWidth * (jumps / Mathf.Abs(jumps));
        for (int i = hiddenEnemyColumns; i < Mathf.Abs(jumps) + hiddenEnemyColumns; i++)
        {
            // Step i starts after i column durations, so the steps run back to back after
            // hiddenEnemyColumns durations of delay. With hidden 1 and jumps 2, the steps start at
            // 1 and 2 durations.
            StartCoroutine(Move(moveColumnDuration, i, moveDelta));
            if (jumps > 0){
                GetComponent<Animator>().Play("walk");
            }
            else{
                GetComponent<Animator>().Play("reverse");
            }
        }
        // The two waits add up to hidden + |jumps| durations (3 in that example), so the idle
        // animation plays after the last step ends.
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(hiddenEnemyColumns * moveColumnDuration));
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(moveColumnDuration * Mathf.Abs(jumps)));
        DoIdleAnimation();
    }

    private IEnumerator Move(float moveColumnDuration, int hidden_column, Vector3 moveDelta)
    {
        yield return StartCoroutine(Utils.GetThis().WaitForSeconds(moveColumnDuration * hidden_column));
        AudioManager.PlaySound(SFX_wall_jump, false, "SFX");
        yield return StartCoroutine(MoveBy.Run(transform, moveColumnDuration, moveDelta));
    }

    public void DoIdleAnimation()
    {
        GetComponent<Animator>().Play("none");
    }

    public void moveWallToColumn(int column)
    {
        // Column 0 is at kMaxXPos, and each higher column is one grid width further left.
        transform.position = new Vector3()
        {
            x = Config.kMaxXPos - Config.kGridWidth * column,
            y = transform.position.y,
            z = transform.position.z
        };
    }
}
