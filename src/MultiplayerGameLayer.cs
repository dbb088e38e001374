/// <summary>
/// The battle against another player. SceneManager's multiplayer game entries start nothing, so
/// no such battle runs; the complete message, the shop and the treasures ask whether the battle
/// is this kind, and the shop hands it what was bought.
/// </summary>
public class MultiplayerGameLayer : GameLayer
{
	/// <summary>
	/// Tells the other player of an item bought in the shop. No link to another player is made
	/// in this game, so there is no one to tell.
	/// </summary>
	public void SendBoughtItem(Config.SpriteColor item)
	{
	}
}
