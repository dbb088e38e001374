/*
 * Sets up a cached pet object from its zero-based ID. The item name and the animation entry both
 * use ID+1, so ID 0 reads "Pet_01" and "pet01".
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class MultiplayerPet : MonoBehaviour
{
    public static int kNumberOfPets = 11;
	public MultiplayerItem itemInfo;
	
	public int itemID;

	public static MultiplayerPet MultiplayerPetWithType(int petID){
		MultiplayerPet p = CacheManager.GetThis().GetFromCache("MultiplayerPet","multiplayer").GetComponent<MultiplayerPet>();
		p.InitWithType(petID);
		return p;
	}

    public void InitWithType(int petID)
    {
		string animationDictionaryKey = string.Format ("pet{0:00}", petID+1);
		// The animation JSON is parsed again on every call, and a null pet entry counts as neither
		// float nor flip.
		Hashtable animationDictionary = MJsonTools.hashtableFromJson((Resources.Load("data/Multiplayer/multiplayer_avatar_animation", typeof(TextAsset)) as TextAsset).text);
		
		Hashtable petDictionary = MJsonTools.GetKey<Hashtable>(animationDictionary,animationDictionaryKey);
		
		itemID = petID;
		itemInfo = MultiplayerItem.ItemForName ( string.Format ("Pet_{0:00}",petID + 1) );
		
		if(petDictionary!=null && MJsonTools.GetBool(petDictionary,"float",false)){
			StartCoroutine(Floating.GetThis().Run(transform,0.2f,10.0f,5.0f));
		}else{
			// Both branches set state explicitly, so an earlier float or flip on this object
			// doesn't carry over to the new pet.
			Floating.GetThis().StopEffect(transform);
		}
		
		if(petDictionary!=null && MJsonTools.GetBool(petDictionary,"flip",false)){
			transform.localScale = new Vector3(-1.0f,1.0f,1.0f);
		}else{
			transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		}
    }
}
