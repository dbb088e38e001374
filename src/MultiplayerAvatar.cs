/*
 * Builds and configures avatar objects for the multiplayer screens. A pooled object is taken from
 * the cache, linked to its shop item, and set up from a per-avatar JSON entry whose flags turn
 * floating and a horizontal flip on or off. Because objects are reused, each setup also clears the
 * effects a previous avatar may have left.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class MultiplayerAvatar : MonoBehaviour
{
    public static int kNumberOfAvatars = 17;

    public MultiplayerItem itemInfo;
    public int itemID;
    
    public static MultiplayerAvatar AvatarWithType(int avatar)
    {
		// Reuses a pooled instance rather than instantiating a new one, so InitAvatarWithType has
		// to set every visual property again.
		MultiplayerAvatar element = CacheManager.GetThis().GetFromCache("MultiplayerAvatar", "multiplayer").GetComponent<MultiplayerAvatar>();
        element.InitAvatarWithType(avatar);  
        return element;
    }

    /// <summary>
    /// avatar is zero-based: 4 gives the JSON key avatar05 and the item Avatar_05. The animation
    /// file is loaded and parsed again on every call.
    /// </summary>
    public void InitAvatarWithType(int avatar)
    {
        // avatar01 would be 0, avatar02 would be 1
        string avatarName = string.Format("avatar{0:00}", avatar + 1);
        Hashtable avatarAnimationsContent= MJsonTools.hashtableFromJson((Resources.Load("data/Multiplayer/multiplayer_avatar_animation", typeof(TextAsset)) as TextAsset).text);
		
        Hashtable avatarAnimation = MJsonTools.GetKey<Hashtable>(avatarAnimationsContent, avatarName);

        itemID = avatar;
		itemInfo = MultiplayerItem.ItemForName("Avatar_" + string.Format ("{0:00}", avatar + 1));

		// Floating
		if (avatarAnimation != null && MJsonTools.GetBool(avatarAnimation, "float", false))
        {
            StartCoroutine(Floating.GetThis().Run(transform, 0.2f, 10.0f, 5.0f));
        }
        else
        {
            Floating.GetThis().StopEffect(transform);
        }

        // Orientation
        if (avatarAnimation != null && MJsonTools.GetBool(avatarAnimation, "flip", false))
        {
            transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
        }
        else
        {
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        // Shadow
        if (avatarAnimation != null && MJsonTools.GetBool(avatarAnimation, "shadow", false))
        {
        }
    }
}
