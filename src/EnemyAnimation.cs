/*
 * Forwards these two calls from this child object to the Enemy component on its parent transform.
 */
using UnityEngine;

public class EnemyAnimation : MonoBehaviour
{
    public void hitDidEnd()
    {
        transform.parent.GetComponent<Enemy>().hitDidEnd();
    }

    public void endElectrutecAnimation()
    {
        transform.parent.GetComponent<Enemy>().endElectrutecAnimation();
    }
}
