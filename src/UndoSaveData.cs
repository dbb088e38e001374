/*
 * Holds one undo snapshot of the game state: currency, colors, pet and barrier status, spell cycle
 * counters, grid layout values and the enemy grid. Each instance starts with zeroed values and is
 * filled in through UndoSaveDataArray's setters.
 */
using UnityEngine;
using System.Collections;

public class UndoSaveData
{
    public int gold { get; set; }
    public int manaBottles { get; set; }
    public int candyCount { get; private set; }
    public int gumCount { get; set; }
    public Config.SpriteColor currentColor { get; set; }
    public Config.SpriteColor nextColor { get; set; }
    public int petShootsToActivate { get; set; }
    public bool electricBarrier { get; set; }
    public int currentCicle { get; set; }
    public int spellsToNewCicle { get; set; }
    public int spellsShoot { get; set; }
    public int lastPlistCreatedColumn { get; set; }
    public bool firstGridColumnIsEven { get; set; }
    public int wallColumns { get; set; }

    public ArrayList enemyGridArray { get; set; }
    public int[] candyCount_;
    public int[] colorCount_;

    public UndoSaveData()
    {
        enemyGridArray = new ArrayList();
        gold = 0;
        manaBottles = 0;
        // Sized so it can be indexed by every color value up to kLastValidColor. colorCount_ below
        // runs up to kLastRealColor instead.
        candyCount_ = new int[(int)Config.GetThis().kLastValidColor + 1];
        gumCount = 0;
        currentColor = Config.SpriteColor.kRed;
        nextColor = Config.SpriteColor.kRed;
        petShootsToActivate = 0;
        electricBarrier = false;
        currentCicle = 0;
        spellsToNewCicle = 0;
        spellsShoot = 0;
        colorCount_ = new int[(int)Config.GetThis().kLastRealColor+1];
        lastPlistCreatedColumn = 0;
        firstGridColumnIsEven = false;
        wallColumns = 0;
    }

    public int[] CandyCount()
    {
        return candyCount_;
    }

    /// <summary>
    /// Keeps the passed array itself, not a copy, so later writes to the caller's array also change
    /// this snapshot. SetColorCount behaves the same way.
    /// </summary>
    public void SetCandyCount(int[] count)
    {
        candyCount_ = count;
    }

    public void SetColorCount(int[] count)
    {
        colorCount_ = count;
    }

    public void DumpData()
    {
    }
}
