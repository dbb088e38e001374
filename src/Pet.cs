/*
 * Maps pet names to the Type enum and back, builds pet objects through each subclass's static Pet
 * factory, and gives every pet shared show/hide and idle-animation behaviour. Show stores the
 * visibility flag that DoIdleAnimation checks, so a pet only animates after Show(true). The two
 * virtual coroutines only wait zero seconds here; PetLoveHamster and PetUnisheep override them
 * with their attacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class Pet : UnityEngine.MonoBehaviour
{
	public enum Type {Turtle, Unisheep, Lovehamster, Pumpkin, None = 99};	
	public static int kPetAmount = 3;
	
	bool show;
	
	public UnityEngine.Vector3 iniPos_;
	public UnityEngine.Vector3 endPos_;
	
	public Type type;
	
	/// <summary>
	/// Lowercases first, so the names from NameForType round-trip: "PetTurtle" becomes "petturtle"
	/// and returns Turtle. Pumpkin and any unknown name give None, and a null name throws.
	/// </summary>
	public static Type TypeForName(string petName) {
		petName = petName.ToLower();
		
		if(petName == "turtle" || petName == "petturtle") {
			return Type.Turtle;
		} else if(petName == "unisheep" || petName == "petunisheep") {
			return Type.Unisheep;
		} else if(petName == "lovehamster" || petName == "petlovehamster") {
			return Type.Lovehamster;
		}
		return Type.None;
	}
	
	/// <summary>
	/// Pumpkin has no case of its own and falls to the error branch.
	/// </summary>
	public static Pet PetWithType(Type petType) {
		switch(petType) {
		case Type.Turtle:
			return PetTurtle.Pet();
		case Type.Unisheep:
			return PetUnisheep.Pet();
		case Type.Lovehamster:
			return PetLoveHamster.Pet();
		case Type.None:
			return null;
		default:
			UnityEngine.Debug.LogError("Fatal error in [Pet initWithType:" + petType + "]: Wrong pet type (you cannot initialice an invalid pet type).");
			return null;
		}
	}
	
	private void InitWithBasename(string name)
	{
	}
	
	public virtual void DoIdleAnimation()
	{
		if(!show) {
			return;	
		}
		
		// Re-enables the optional "turtle_pet_z" child, which Show(false) turned off.
		if(this.transform.Find("turtle_pet_z") != null) {	
			this.transform.Find("turtle_pet_z").gameObject.SetActive(true);
		}
		this.transform.Find("image").GetComponent<UnityEngine.Animator>().Play("idle");
	}
	
	public bool isLovehamsterAvailable	{	get;	set;	}

	public string Name()
	{
		return NameForType(type);
	}
	
	public static string NameForType(Type _type)
	{
		switch(_type) {
		case Type.Turtle:
			return "PetTurtle";
		case Type.Unisheep:
			return "PetUnisheep";
		case Type.Lovehamster:
			return "PetLovehamster";
		}
		return string.Empty;
	}
	
	public void Show(bool active)
	{
		show = active;
		
		if(this.transform.Find("turtle_pet_z") != null) {
			this.transform.Find("turtle_pet_z").gameObject.SetActive(show);
		}
		
		this.transform.Find("image").gameObject.SetActive(show);
		
		if(show) {
			DoIdleAnimation();
		}
	}

	public virtual IEnumerator LovehamsterLoveAnimation() 
	{
		yield return this.StartCoroutine(Utils.GetThis().WaitForSeconds(0));
	}
	
	public virtual IEnumerator DestroyEnemy(Enemy enemy)
	{
		yield return this.StartCoroutine(Utils.GetThis().WaitForSeconds(0));
	}
}
