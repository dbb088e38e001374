/*
 * Relays idle calls from the witch skin object to the WitchGame component on its parent.
 */
using SimpleJSON;
using UnityEngine;

public class WitchGameSkin : MonoBehaviour
{

    public void DecrementIdleCounter()
    {
        transform.parent.GetComponent<WitchGame>().DecrementIdleCounter();
    }

    public void DoIdleAnimation()
    {
        transform.parent.GetComponent<WitchGame>().DoIdleAnimation();
    }
}
