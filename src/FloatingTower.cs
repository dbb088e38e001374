using UnityEngine;

/// <summary>
/// Bobs continuously, using the same settings as MagicStone.
/// </summary>
public class FloatingTower : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		StartCoroutine(Floating.GetThis().Run(transform, 0.2f, 10, 5));
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
