/*
 * Turtle pet taken from the object cache; its Init does nothing.
 */
using UnityEngine;
 
public class PetTurtle : Pet
{
	public UnityEngine.ParticleSystem particles;

	public static PetTurtle Pet()
	{
		UnityEngine.GameObject g = CacheManager.GetThis().GetFromCache("pet_turtle", "pets");
		PetTurtle p = g.GetComponent<PetTurtle>();
		p.Init();
		return p;
	}
	
	public void Init()
	{
	}
	
	void Start()
	{
		// Adds a cached "turtle_pet_z" particle child one unit forward only when no particle
		// system is assigned yet.
		if(!this.particles)
		{
			UnityEngine.GameObject p = CacheManager.GetThis().GetFromCache("turtle_pet_z", "particles");
			p.transform.parent = this.transform;
			p.transform.localPosition = UnityEngine.Vector3.forward;
			particles = p.GetComponent<UnityEngine.ParticleSystem>();
		}
	}
}
