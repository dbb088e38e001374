/*
 * Shows a waiting screen with a title and a cancel button that returns to the multiplayer menu,
 * and holds flags for starting a match and exchanging a random number. There are two entry points.
 * The next-horde path fetches its own cached instance without setting the shared field, sets
 * acceptingInvite around its init, and marks the random number as already sent. StartNextMatch
 * runs its body once per reset of matchStarted_, and calls the send methods only when the player
 * is the server.
 */
using UnityEngine;


public class MultiplayerWaitingForPlayerLayer : MonoBehaviour
{
	public enum TransitionType //due file naming conventions, is PascalCase
	{
		kTransitionTypeNextHerd,
		kTransitionTypeNextCategory,
		kTransitionTypeGameOver,
		kTransitionTypeLastHerd,
		kTransitionTypePVPComplete,
		kTransitionTypePVPGameOver
		
	}
	
	public enum CoopCategory
	{
		Bronze,
		Silver,
		Gold,
		LastHorde
	}
	
	private const int kMPWaitingLabelSize = 30;

	public MenuButton cancelButton_;

	public bool matchStarted_;
	public bool myRandomSent_;
	public int myRandom_;
	public int receivedRandom_;

	private static MultiplayerWaitingForPlayerLayer multiplayerWaitingForPlayerLayer;

	public static MultiplayerWaitingForPlayerLayer GetThis()
	{
		if (multiplayerWaitingForPlayerLayer == null) {
			multiplayerWaitingForPlayerLayer = CacheManager.GetThis().GetFromCache(
				"MultiplayerWaitingForPlayerLayer","multiplayer").GetComponent<MultiplayerWaitingForPlayerLayer>();
		}
		
		return multiplayerWaitingForPlayerLayer;
	}
	
	/// <summary>
	/// This method will be called as soon as the object is destroyed
	/// </summary>
	private void OnDestroy()
	{
		multiplayerWaitingForPlayerLayer = null;
	}
	
	/// <summary>
	/// The instance comes straight from the cache, so the static field that GetThis uses is not set
	/// by this path.
	/// </summary>
	public static MultiplayerWaitingForPlayerLayer multiplayerWaitingForPlayerForNextHorde()
	{
		PlayerData.GetThis().acceptingInvite = true;
		
		MultiplayerWaitingForPlayerLayer entity = CacheManager.GetThis().GetFromCache(
			"MultiplayerWaitingForPlayerLayer","multiplayer").GetComponent<MultiplayerWaitingForPlayerLayer>();
		entity.InitMultiplayerWaitingForPlayerForNextHorde();
		
		return entity;
	}
	
	public void InitMultiplayerWaitingForPlayerForNextHorde()
	{		
		TextUtilities.SetText(transform.Find("title"), "multiplayer_waiting", true);
				
		cancelButton_ = transform.Find("cancel").GetComponent<MenuButton>();
		cancelButton_.Init(gameObject,"Close", StringResources.GetThis().GetString("multiplayer_cancel",string.Empty));
		
		// This undoes the true set in multiplayerWaitingForPlayerForNextHorde just before the
		// init.
		PlayerData.GetThis().acceptingInvite = false;
		
		matchStarted_ = false;
		
		// With this set to true, SendRandomNumber leaves it unchanged.
		myRandomSent_ = true;
	}
	
	public static MultiplayerWaitingForPlayerLayer MultiplayerWaitingForPlayer()
	{
		Debug.Log("MultiplayerWaitingForPlayerLayer");
		MultiplayerWaitingForPlayerLayer entity = GetThis();
		entity.InitMultiplayerWaitingForPlayer();
		
		return entity;
	}
	
	public void InitMultiplayerWaitingForPlayer()
	{		
		TextUtilities.SetText(transform.Find("title"), "multiplayer_waiting", true);
				
		cancelButton_ = transform.Find("cancel").GetComponent<MenuButton>();
		// Like the next-horde init, this passes the looked-up "multiplayer_cancel" string as the label.
		cancelButton_.Init(gameObject,"Close", StringResources.GetThis().GetString("multiplayer_cancel",string.Empty));
				
		if(!PlayerData.GetThis().acceptingInvite) {
		}
	}

	public void Close() 
	{
		// Create aura and make it child
		TouchAura aura = TouchAura.AuraNOSFX(cancelButton_.transform.position);
		aura.transform.parent = cancelButton_.transform;
		aura.transform.localPosition = Vector3.zero;

		SceneManager.GetThis().ChangeLayer("RunMultiplayerMenuScene", false);
	}

	public void StartNextMatch()
	{
		// A latch: later calls do nothing until matchStarted_ is cleared again, which only
		// InitMultiplayerWaitingForPlayerForNextHorde does.
		if(!matchStarted_) {
			matchStarted_ = true;
			if(PlayerData.GetThis().mpServer) {
				SendStageName();
				SendPlayer();
			}
		}
	}

	private void StartMatch()
	{
		SendRandomNumber();
	}

	private void EndMatch()
	{
		Close();
	}

	private void SendRandomNumber()
	{
		// Changes the flag only once, from false to true.
		if(!myRandomSent_) {
			myRandomSent_ = true;
		}
	}
	
	private void SendStageName()
	{

	}
	
	private void SendPlayer()
	{
	}
}
