/*
 * Drives the on-grid selection cursor a warlock aims with. The sprite is chosen by the warlock's
 * range, and the cursor may only rest on cells where Check finds an enemy within that range. Moves
 * go through ForceMoveTo, which places the cursor, re-selects enemies through EnemyGrid and sets
 * full or half alpha depending on whether anything was selected. Every move first stops running
 * coroutines, so only the latest one finishes. Arrow input uses Move, which steps one cell and
 * falls back to Search when that cell is empty, while Enable, Disable and Remove handle fading and
 * the return to the cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WarlockSelector : MonoBehaviour
{
    public static float kSelectorFadeDuration = 0.2f;
    public static float kSelectorScaleDuration = 0.7f;
    public static float kSelectorFinalScale = 1.1f;

    public bool isEnabled;

    public int column;
    public int row;

    public int start_column = new int();
    public int start_row = new int();

    public Sprite[] sprites;

    /// <summary>
    /// Alpha on a 0 to 255 scale: 255 when the last move selected enemies, 128 when it selected
    /// none.
    /// </summary>
    private int enabledOpacity;

    private Warlock warlock;

    public AudioClip SFX_enemy_selection;  
    
    /// <summary>
    /// Fixed bounds for Move and Search, which keep rows and columns within 0 to 49.
    /// </summary>
    private int rowLength = 50;
   	private int colLength = 50;

    public static WarlockSelector SelectorWithWarlock(Warlock _warlock)
    {
        GameObject selectorGO = CacheManager.GetThis().GetFromCache("WarlockSelector", "warlocks");
        selectorGO.transform.parent = GameLayer.GetThis().transform;
        WarlockSelector selector = selectorGO.GetComponent<WarlockSelector>();
        selector.InitSelectorWithWarlock(_warlock);
        return selector;
    }

    public void InitSelectorWithWarlock(Warlock _warlock)
    {
        // sprites is indexed by range, so it needs one entry for each range value in use.
        GetComponent<SpriteRenderer>().sprite = sprites[_warlock.range];

        warlock = _warlock;

        // -1 makes the first MoveTo always differ from the current cell.
        column = -1;
        row = -1;
        isEnabled = false;
        enabledOpacity = 255;

        // Starts transparent until Enable fades it in.
        GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// Jumps to the most central enemy the warlock can affect, whether or not the selector is
    /// enabled. If there is none, the cursor stays where it is.
    /// </summary>
    public void MoveToCenter()
    {
         Enemy centerMostEnemyNotImmuneToWarlock = EnemyGrid.GetThis().centerMostEnemyNotImmuneToWarlock(warlock);

        if (centerMostEnemyNotImmuneToWarlock != null)
        {
            StopAllCoroutines();
            StartCoroutine(ForceMoveTo(centerMostEnemyNotImmuneToWarlock.column, centerMostEnemyNotImmuneToWarlock.row));
        }

    }

    /// <summary>
    /// Ignored while disabled or when the cell is already current, so repeated requests do not
    /// re-select.
    /// </summary>
    public void MoveTo(int _column, int _row)
    {
        if (isEnabled)
        {
            if (column != _column || row != _row)
            {
                StopAllCoroutines();
                StartCoroutine(ForceMoveTo(_column, _row));
            }
        }
    }

    private IEnumerator ForceMoveTo(int _column, int _row)
    {
        // A cell without enemies in range leaves position, row and column untouched.
        if (Check(_column, _row))
        {

            Vector2 newSelectorPosition = EnemyGrid.GetThis().PositionForColumn(_column, _row);

            // Row and column are updated before the selection wait, so a move made in the meantime
            // starts from this cell.
            column = _column;
            row = _row;

            transform.position = newSelectorPosition;
            PositionUtilities.SetZ(transform, EnemyGrid.GetThis().zMaxEnemyZOrder - GameLayer.kZGameWarlockSelector, true);

            PlaySelectorSound();

            yield return StartCoroutine(EnemyGrid.GetThis().selectEnemiesForColumn(column, row, warlock.range, warlock.type));

            if (EnemyGrid.GetThis().selectedEnemies.Count > 0)
            {
                enabledOpacity = 255;
            }
            else
            {
                enabledOpacity = 128;
            }

            // While disabled, only enabledOpacity is updated; Enable later uses it for its fade.
            if (isEnabled)
            {
                gameObject.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, enabledOpacity / 255f);
            }
        }
    }

    /// <summary>
    /// Steps one cell in the arrow's direction and returns without moving at the 0 or 49 edge.
    /// Every successful step sets max, so Search never rolls the step back when called from here.
    /// </summary>
    public void Move(Menu.Arrow arrow)
    {
        // Save previous
        int prev_col = column;
        int prev_row = row;

        bool max = false;
        switch (arrow)
        {
            case Menu.Arrow.Down:
                if (row - 1 >= 0)
                {
                    row--;
                    max = true;
                }
                else
                {
                    return;
                }
                break;

            case Menu.Arrow.Up:
                if (row + 1 < rowLength)
                {
                    row++;
                    max = true;
                }
                else
                {
                    return;
                }
                break;

            case Menu.Arrow.Left:
                if (column - 1 >= 0)
                {
                    column--;
                    max = true;
                }
                else
                {
                    return;
                }
                break;

            case Menu.Arrow.Right:
                if (column + 1 < colLength)
                {
                    column++;
                    max = true;
                }
                else
                {
                    return;
                }
                break;
        }

        if (!Check(column, row))
        {
            Search(arrow, max);
        }

        StopAllCoroutines();

        // If Search found nothing, the previous cell is restored and ForceMoveTo runs for it
        // again.
        if (Check(column, row))
        {
            StartCoroutine(ForceMoveTo(column, row));
        }
        else // Search failed then return to the original position
        {
            column = prev_col;
            row = prev_row;
            StartCoroutine(ForceMoveTo(column, row));

        }
    }

    /// <summary>
    /// A cell is valid when enemiesAtColumn for that cell and the warlock's range returns at least
    /// one enemy.
    /// </summary>
    private bool Check(int columnIn, int rowIn)
    {
        return EnemyGrid.GetThis().enemiesAtColumn(columnIn, rowIn, warlock.range).Count > 0;
    }

    /// <summary>
    /// Starts from the current cell, which Move has already stepped, and first scans straight on in
    /// the arrow's direction. Failing that, it walks lines in that direction and scans each one
    /// both ways from the starting column or row. For Up from column 3, row 2 the order is (3,2),
    /// (3,3) up to (3,49), then row 2 columns 3 to 49 and 3 to 0, then row 3, and so on. If nothing
    /// is found and max is false, the step is undone.
    /// </summary>
    public void Search(Menu.Arrow arrow, bool max = false)
    {
        int prev_row = row;
        int prev_col = column;

        if (arrow == Menu.Arrow.Up)
        {
            for (int r = prev_row; r < rowLength; r++)
            {
                if (Check(column, r))
                {
                    row = r;
                    return;
                }
            }
            for (int r = prev_row; r < rowLength; r++)
            {
                for (int c = prev_col; c < colLength; c++)
                {
                    if (Check(c, r))
                    {
                        column = c;
                        row = r;
                        return;
                    }
                }
                for (int c = prev_col; c >= 0; c--)
                {
                    if (Check(c, r))
                    {
                        column = c;
                        row = r;
                        return;
                    }
                }
            }

            if (!max)
            {
                row--;
            }
        }
        else if (arrow == Menu.Arrow.Down)
        {
            for (int r = prev_row; r >= 0; r--)
            {
                if (Check(column, r))
                {
                    row = r;
                    return;
                }
            }
            for (int r = prev_row; r >= 0; r--)
            {
                for (int c = prev_col; c < colLength; c++)
                {
                    if (Check(c, r))
                    {
                        column = c;
                        row = r;
                        return;
                    }
                }
                for (int c = prev_col; c >= 0; c--)
                {
                    if (Check(c, r))
                    {
                        column = c;
                        row = r;
                        return;
                    }
                }
            }

            if (!max)
            {
                row++;
            }
        }
        else if (arrow == Menu.Arrow.Left)
        {
            for (int c = prev_col; c >= 0; c--)
            {
                if (Check(c, row))
                {
                    column = c;
                    return;
                }
            }
            for (int c = prev_col; c >= 0; c--)
            {
                for (int r = prev_row; r < rowLength; r++)
                {
                    if (Check(c, r))
                    {
                        column = c;
                        row = r;
                        return;
                    }
                }
                for (int r = prev_row; r >= 0; r--)
                {
                    if (Check(c, r))
                    {
                        column = c;
                        row = r;
                        return;
                    }
                }
            }

            if (!max)
            {
                column++;
            }
        }
        else if (arrow == Menu.Arrow.Right)
        {
            for (int c = prev_col; c < colLength; c++)
            {
                if (Check(c, row))
                {
                    column = c;
                    return;
                }
            }
            for (int c = prev_col; c < colLength; c++)
            {
                for (int r = prev_row; r < rowLength; r++)
                {
                    if (Check(c, r))
                    {
                        column = c;
                        row = r;
                        return;
                    }
                }
                for (int r = prev_row; r >= 0; r--)
                {
                    if (Check(c, r))
                    {
                        column = c;
                        row = r;
                        return;
                    }
                }
            }

            if (!max)
            {
                column--;
            }
        }
    }

    /// <summary>
    /// MoveToCenter runs first so that its StopAllCoroutines does not cancel this fade. The fade
    /// uses enabledOpacity as the last move left it.
    /// </summary>
    public void Enable()
    {
        MoveToCenter();

        isEnabled = true;

        StartCoroutine(FadeTo.GetThis().Run(transform, kSelectorFadeDuration, enabledOpacity / 255f));

    }

    public void Disable()
    {
        isEnabled = false;

        StartCoroutine(FadeTo.GetThis().Run(transform, kSelectorFadeDuration, 0f));
    }

    /// <summary>
    /// Enemies are unselected both before and after the fade, and the fade is skipped when the
    /// object is inactive. The object then goes back to the cache.
    /// </summary>
    public IEnumerator Remove()
    {
        EnemyGrid.GetThis().UnselectAllEnemies();
        if (gameObject.activeSelf)
        {
            yield return StartCoroutine(FadeTo.GetThis().Run(transform, kSelectorFadeDuration, 0f));
        }
        EnemyGrid.GetThis().UnselectAllEnemies();
        CacheManager.GetThis().ReturnToCache(gameObject);
    }

    public void PlaySelectorSound()
    {
        AudioManager.PlaySound(SFX_enemy_selection, false, "SFX");
    }
}
