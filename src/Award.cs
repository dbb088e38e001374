/// <summary>
/// Award numbers as PlayerData.UnlockAward takes them. The plain numbers passed elsewhere share
/// this range: 1 starts the story (MainMenu), 4 to 10 the sisters (BossLayer), and CreditsLayer
/// gives 5 for map03 cleared and 6 for its stars.
/// </summary>
public class Award
{
	public enum Type
	{
		Map01 = 2,
		Map02 = 3,
		Map03 = 5,
		MasterOfMagic = 6,
		WarlocksLeveledUp = 11,
		AllPetsAndHats = 12
	}
}
