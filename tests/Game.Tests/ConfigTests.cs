/*
 * Checks values the game reads from its configuration: the undo chain length, Giordano's
 * immunities by level, the colour name table and the colour bounds NextColorHandler works within.
 */
using UnityEngine;
using Xunit;

public class ConfigTests : EngineTest
{
	[Fact]
	public void TheUndoChainIsReadFromTheConfiguration()
	{
		// UndoMaxChain 3, plus the step being recorded.
		Assert.Equal(4, UndoSaveDataArray.GetThis().maxSteps);
	}

	[Fact]
	public void GiordanoLosesItsGreyImmunityAfterLevelOne()
	{
		// At first Giordano is immune to grey but not to colours; unlocking it and raising its
		// level once removes the grey immunity.
		Assert.True(Warlock.GreyImmunityForWarlock(Warlock.Type.Giordano));
		Assert.False(Warlock.ColorImmunityForWarlock(Warlock.Type.Giordano));
		PlayerData.GetThis().UnlockWarlock(Warlock.Type.Giordano, false);
		PlayerData.GetThis().LevelUpWarlock(Warlock.Type.Giordano);
		Assert.False(Warlock.GreyImmunityForWarlock(Warlock.Type.Giordano));
	}

	[Fact]
	public void ColourNamesGoBothWaysUpToTheLastRealColour()
	{
		Config config = Config.GetThis();
		// Every colour from 0 up to kLastRealColor inclusive must turn into its name and back into
		// the same colour; kColorNone and a name outside the table are checked separately below.
		for (int i = 0; i <= (int)config.kLastRealColor; i++)
			Assert.Equal((Config.SpriteColor)i, config.SpriteColorForString(config.StringForColor((Config.SpriteColor)i)));
		Assert.Equal("red", config.StringForColor(Config.SpriteColor.kRed));
		Assert.Equal("", config.StringForColor(Config.SpriteColor.kColorNone));
		Assert.Equal(Config.SpriteColor.kColorNone, config.SpriteColorForString("black"));
	}

	[Fact]
	public void TheLastValidColourIsPinkAndBoundsTheCandyColours()
	{
		// The array is sized kLastValidColor + 1, so indexing it with kPink holds only while pink
		// is at most the last valid colour.
		int[] count = new int[(int)Config.GetThis().kLastValidColor + 1];
		count[(int)Config.SpriteColor.kPink] = 2;
		// With pink alone at a count of 2, pink is both the unique last colour and the next colour
		// for a count of 2.
		Assert.Equal(Config.SpriteColor.kPink, NextColorHandler.GetThis().UniqueLastColorWithCount(count));
		Assert.Equal(Config.SpriteColor.kPink, NextColorHandler.GetThis().NextColorWithCount(count, 2));
		// One red next to the two pinks puts two colours in play, so no colour is unique and
		// kColorMultiple comes back.
		count[(int)Config.SpriteColor.kRed] = 1;
		Assert.Equal(Config.SpriteColor.kColorMultiple, NextColorHandler.GetThis().UniqueLastColorWithCount(count));
	}
}
