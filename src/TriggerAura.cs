/*
 * Eases the aura_scale float on the parent's Animator each frame, toward 1 while bActive is set
 * and toward 0 otherwise, with a 0.12 second damp time. Start needs a parent with an Animator.
 * TintGreen and UnTint run TintTo on this object.
 */
using UnityEngine;


public class TriggerAura : MonoBehaviour
{
    public bool bActive;
    
    protected Animator animator;
    private float kTriggerAuraFadeDuration = 0.12f;
    
    public void activateAura()
    {
        bActive = true;
    }
    
    public void deactivateAura()
    {
        bActive = false;
    }

	// Use this for initialization
	void Start () 
    {
        animator = transform.parent.GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if(bActive && animator.GetFloat("aura_scale") < 1.0f)
        {
            animator.SetFloat("aura_scale", 1.0f, kTriggerAuraFadeDuration, Time.deltaTime);
        }

        else if (!bActive && animator.GetFloat("aura_scale") > 0.0f)
        {
            animator.SetFloat("aura_scale", 0.0f, kTriggerAuraFadeDuration, Time.deltaTime);
        }
	}
	
	public void TintGreen()
	{
		StartCoroutine(TintTo.GetThis ().Run (transform, 0, new Color(0.47f, 1.0f, 0.47f)));
	}
	
	public void UnTint()
	{
		StartCoroutine(TintTo.GetThis().Run(transform, 0, Color.white));
    }
}
