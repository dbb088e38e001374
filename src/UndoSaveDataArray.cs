/*
 * Keeps a bounded stack of undo snapshots in one shared instance, with steps ordered newest first.
 * PrepareNewStep pushes an empty snapshot at index 0, the Set...ForCurrentStep methods fill that
 * slot, and the previous saved state sits at index 1. PrepareNewStep must run before any setter,
 * since they all index steps[0].
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class UndoSaveDataArray
{
    /// <summary>
    /// ArrayList of UndoSaveData, newest at index 0.
    /// </summary>
    public ArrayList steps;
    public int maxSteps;

    private static UndoSaveDataArray sharedUndoSaveDataArray;

    public UndoSaveDataArray()
    {
    }

    //
    // Singleton
    public static UndoSaveDataArray GetThis()
    {
        if (sharedUndoSaveDataArray == null)
        {
            sharedUndoSaveDataArray = new UndoSaveDataArray();
            // Holds one slot beyond the configured chain length, because index 0 is the step being
            // recorded. With UndoMaxChain 3, up to 4 snapshots are kept.
            sharedUndoSaveDataArray.maxSteps = Config.GetThis().IntWithDictionary("Quantities", "UndoMaxChain");
            sharedUndoSaveDataArray.maxSteps++;
            sharedUndoSaveDataArray.steps=new ArrayList();
        }

        return sharedUndoSaveDataArray;
    }

    //
    // Discards the shared instance so it is rebuilt on next access
    public void ResetData()
    {
        sharedUndoSaveDataArray = null;
    }

    /// <summary>
    /// Index 1 is the latest completed snapshot, the one an undo returns to, because index 0 is the
    /// step in progress.
    /// </summary>
    public UndoSaveData LastSaveStep()
    {
        return SimpleJSON.MJsonTools.GetKey<UndoSaveData>(steps, 1);
    }

    public ArrayList EnemyGridFromLastSave()
    {
        return SimpleJSON.MJsonTools.GetKey<UndoSaveData>(steps, 1).enemyGridArray;
    }


    /// <summary>
    /// Drops the step in progress, so the previous snapshot moves to index 0.
    /// </summary>
    public void RemoveLastSaveStep()
    {
        steps.RemoveAt(0);
    }
        
    public void PrepareNewStep()
    {
        // At capacity the oldest snapshot, at the end of the list, is dropped before the new one
        // is pushed at the front. Since this is the only insert, the count never goes above
        // maxSteps.
        if (steps.Count == maxSteps)
        {
            steps.RemoveAt(maxSteps-1);
        }

        steps.Insert(0, new UndoSaveData());
    }
        
    public bool UndoAvailable()
    {
        // Undo needs a completed snapshot besides the one in progress, so at least two entries.
        return (steps.Count > 1);
    }

    //
    // used for debug when settings array
    public void DumpLastSavedStep()
    {
        if (steps.Count > 0)
        {
            (steps[0] as UndoSaveData).DumpData();
        }
    }

    /// <summary>
    /// Every setter writes to the newest entry, and the ArrayList indexer throws when the list is
    /// empty.
    /// </summary>
    public void SetGoldForCurrentStep(int gold)
    {
        (steps[0] as UndoSaveData).gold = gold;
    }

    public void SetManaBottlesForCurrentStep(int mana)
    {
        (steps[0] as UndoSaveData).manaBottles = mana;
    }

    public void SetCandyCountForCurrentStep(int[] count)
    {
        (steps[0] as UndoSaveData).SetCandyCount(count);
    }

    public void SetGumsForCurrentStep(int gums)
    {
        (steps[0] as UndoSaveData).gumCount = gums;
    }

    public void SetCurrentColorForCurrentStep(Config.SpriteColor color)
    {
        (steps[0] as UndoSaveData).currentColor = color;
    }

    public void SetNextColorForCurrentStep(Config.SpriteColor color)
    {
        (steps[0] as UndoSaveData).nextColor = color;
    }

    public void SetPetShootsToActivateForCurrentStep(int petShoots)
    {
        (steps[0] as UndoSaveData).petShootsToActivate = petShoots;
    }

    public void SetElectricBarrierForCurrentStep(bool electricBarrier)
    {
        (steps[0] as UndoSaveData).electricBarrier = electricBarrier;
    }

    public void SetCurrentCicleForCurrentStep(int currentCicle)
    {
        (steps[0] as UndoSaveData).currentCicle = currentCicle;
    }

    public void SetSpellsForNewCicleForCurrentStep(int spellsToNewCicle)
    {
        (steps[0] as UndoSaveData).spellsToNewCicle = spellsToNewCicle;
    }

    public void SetSpellsShootForCurrentStep(int spellsShoot)
    {
        (steps[0] as UndoSaveData).spellsShoot = spellsShoot;
    }

    public void SetColorCountForCurrentStep(int[] count)
    {
        (steps[0] as UndoSaveData).SetColorCount(count);
    }

    public void SetLastPlistCreatedColumnForCurrentStep(int lastPlistCreatedColumn)
    {
        (steps[0] as UndoSaveData).lastPlistCreatedColumn = lastPlistCreatedColumn;
    }

    public void SetFirstGridColumnIsEvenForCurrentStep(bool firstGridColumnIsEven)
    {
        (steps[0] as UndoSaveData).firstGridColumnIsEven = firstGridColumnIsEven;
    }

    public void SetWallColumnsForCurrentStep(int wallColumns)
    {
        (steps[0] as UndoSaveData).wallColumns = wallColumns;
    }

    /// <summary>
    /// Stores the list reference, so the snapshot and the caller share the same list.
    /// </summary>
    public void SetEnemyGridForCurrentStep(ArrayList enemyGridArray)
    {
        (steps[0] as UndoSaveData).enemyGridArray = enemyGridArray;
    }
}
