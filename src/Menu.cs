/*
 * Keeps a grid of menu items indexed by column and row, and moves a single selection across it in
 * response to accept, cancel and pointing input. Init finds or creates a child object that holds
 * the component, InitComponent hooks up the input listeners and allocates the grid, and Add fills
 * cells after that. Move steps the selection one cell; when that cell is missing, inactive or
 * disabled, Search scans outward for a usable one, and focus then passes from the old cell to the
 * new. Accept first selects or focuses an item, then sends begin and end touches to its
 * MenuButton, and movement is blocked in between.
 */
using System;
using UnityEngine;

public class Menu : MonoBehaviour
{
    public enum Arrow
    {
        Down,
        Up,
        Right,
        Left
    }

    /// <summary>
    /// The selected column and row. When both are -1 nothing is selected yet, and the next Move or
    /// Accept picks the first usable cell.
    /// </summary>
    protected int col = -1;
    protected int row = -1;

    protected float cooldown = 0.3f;
    /// <summary>
    /// Inside this class this field hides the inherited Behaviour.enabled, so setting it only gates
    /// menu input and does not switch the component off.
    /// </summary>
    protected bool enabled = true;

    /// <summary>
    /// Indexed [column, row], with colLength and rowLength as its sizes. Cells may be null.
    /// </summary>
    protected Transform[,] menu;
    protected int rowLength;
    protected int colLength;
    protected float timeX;
    protected float timeY;
    protected float digitalTimeY;
    protected float analogicTimeY;
    protected float digitalTimeX;
    protected float analogicTimeX;

    /// <summary>
    /// True between a touch-started Accept and its matching release. Move does nothing while it is
    /// set.
    /// </summary>
    protected bool beginPressed;
    protected GameObject parent;

    /// <summary>
    /// Reuses the child named menu_menubutton if the parent already has one. Calling Init again
    /// therefore re-runs InitComponent on the same component, which calls the listener registration
    /// methods again and replaces the grid with an empty one.
    /// </summary>
    public static Menu Init(GameObject parent, int columns, int rows, string tag = null)
    {
        if (!string.IsNullOrEmpty(tag))
        {
            parent.tag = tag;
        }

        Transform trans = parent.transform.Find("menu_menubutton");

        if (trans == null)
        {
            trans = new GameObject().transform;
            trans.name = "menu_menubutton";
            trans.parent = parent.transform;
            trans.gameObject.AddComponent<Menu>();
        }

        trans.GetComponent<Menu>().InitComponent(parent, columns, rows);

        return trans.GetComponent<Menu>();
    }

    public void InitComponent(GameObject parentIn, int columns, int rows)
    {
        beginPressed = false;
        parent = parentIn;

        // Listeners are keyed by the parent object, while the Menu itself lives on a child of it.
        InputManager.GetThis().AddButtonListener(parent, touch => Accept(touch), InputButtonListener.ButtonType.MenuAccept);
        InputManager.GetThis().AddButtonListener(parent, touch => Cancel(touch), InputButtonListener.ButtonType.Cancel);

        // Each InputCooldown gets one analog axis, one digital axis and two move callbacks. Both
        // axis listeners below feed the same instance and pass along which axis the value came
        // from.
        InputCooldown inputCooldownY = InputCooldown.Init(transform, InputButtonListener.ButtonType.AnalogPointY, InputButtonListener.ButtonType.DigitalPointY, () => Move(Arrow.Up), () => Move(Arrow.Down), 0.2f);
        InputManager.GetThis().AddAxisListener(parent, axis => inputCooldownY.Move(InputButtonListener.ButtonType.AnalogPointY, axis), InputButtonListener.ButtonType.AnalogPointY);
        InputManager.GetThis().AddAxisListener(parent, axis => inputCooldownY.Move(InputButtonListener.ButtonType.DigitalPointY, axis), InputButtonListener.ButtonType.DigitalPointY);

        InputCooldown inputCooldownX = InputCooldown.Init(transform, InputButtonListener.ButtonType.AnalogPointX, InputButtonListener.ButtonType.DigitalPointX, () => Move(Arrow.Left), () => Move(Arrow.Right), 0.2f);
        InputManager.GetThis().AddAxisListener(parent, axis => inputCooldownX.Move(InputButtonListener.ButtonType.AnalogPointX, axis), InputButtonListener.ButtonType.AnalogPointX);
        InputManager.GetThis().AddAxisListener(parent, axis => inputCooldownX.Move(InputButtonListener.ButtonType.DigitalPointX, axis), InputButtonListener.ButtonType.DigitalPointX);

        rowLength = rows;
        colLength = columns;
        // Items must be added after this allocation, and any earlier grid contents are lost here.
        menu = new Transform[columns, rows];
    }

    public void ResetIndex()
    {
        this.col = -1;
        this.row = -1;
    }

    /// <summary>
    /// c is the column and r the row. Indices outside the sizes given to InitComponent throw.
    /// </summary>
    public virtual void Add(Transform item, int c, int r)
    {
        menu[c, r] = item;
    }

    public void Add(MenuButton item, int c, int r)
    {
        menu[c, r] = item.transform;
    }

    /// <summary>
    /// Removes focus from every active cell but keeps col and row, so the next Move continues from
    /// the same position.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < colLength; ++i)
        {
            for (int j = 0; j < rowLength; ++j)
            {
                if (Check(menu[i, j]))
                {
                    NoFocus(menu[i, j]);
                }
            }
        }
    }

    /// <summary>
    /// Cells that are inactive in the hierarchy are skipped and keep whatever enabled state they
    /// had.
    /// </summary>
    public void SetEnabled(bool enabledIn)
    {
        enabled = enabledIn;
        for (int i = 0; i < colLength; ++i)
        {
            for (int j = 0; j < rowLength; ++j)
            {
                if (Check(menu[i, j]))
                {
                    if (enabled && menu[i, j].GetComponent<MenuButton>() != null)
                    {
                        menu[i, j].GetComponent<MenuButton>().Enable();
                    }
                    else if (!enabled && menu[i, j].GetComponent<MenuButton>() != null)
                    {
                        menu[i, j].GetComponent<MenuButton>().Disable(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A cell counts when it exists and is active in the hierarchy. With checkEnabled, a MenuButton
    /// on the cell must also report enabled, while cells without one pass.
    /// </summary>
    public virtual bool Check(Transform element, bool checkEnabled = false)
    {
        if (element != null && element.gameObject.activeInHierarchy)
        {
            if (element.GetComponent<MenuButton>() != null && checkEnabled && !element.GetComponent<MenuButton>().IsEnabled())
            {
                return false;
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    private void Move(Arrow arrow)
    {
        // Disabling the menu also drops the selection, so the first move after re-enabling starts
        // again from the first usable cell.
        if (!enabled)
        {
            ResetIndex();
            return;
        }

        if (beginPressed)
        {
            return;
        }

        int saveRow = row;
        int saveCol = col;

        bool max = false;

        // With nothing selected, the pressed direction is ignored: cells are scanned column by
        // column, rows within each, and the first usable one is focused. If none is usable, col
        // and row stay at 0, so the selection counts as made from then on.
        if (row == -1 && col == -1)
        {
            col = 0;
            row = 0;

            for (int i = 0; i < colLength; ++i)
            {
                for (int j = 0; j < rowLength; ++j)
                {
                    if (Check(menu[i, j], true))
                    {
                        col = i;
                        row = j;
                        Focus(menu[col, row]);
                        return;
                    }
                }
            }
            return;
        }

        // Down lowers the row index and Up raises it. Stepping past an edge clamps to it and sets
        // max, which tells Search not to undo the step.
        switch (arrow)
        {
            case Arrow.Down:
                if (row - 1 >= 0)
                {
                    row--;
                }
                else
                {
                    row = 0;
                    max = true;
                }
                break;
            case Arrow.Up:
                if (row + 1 < rowLength)
                {
                    row++;
                }
                else
                {
                    row = rowLength - 1;
                    max = true;
                }
                break;
            case Arrow.Left:
                if (col - 1 >= 0)
                {
                    col--;
                }
                else
                {
                    col = 0;
                    max = true;
                }
                break;
            case Arrow.Right:
                if (col + 1 < colLength)
                {
                    col++;
                }
                else
                {
                    col = colLength - 1;
                    max = true;
                }
                break;
            default:
                break;
        }

        // Example: one column of three rows, with row 1 inactive and row 0 selected. Up moves to
        // row 1, which fails Check, and Search then moves on to row 2.
        if (!Check(menu[col, row], true))
        {
            Search(arrow, max);
        }

        // Stop when the selection is unchanged on a MenuButton cell, or when no usable cell was
        // found.
        if ((col == saveCol && row == saveRow && menu[col, row].GetComponent<MenuButton>() != null) || !Check(menu[col, row], true))
        {
            return;
        }

        if (Check(menu[saveCol, saveRow]))
        {
            NoFocus(menu[saveCol, saveRow]);
        }

        // Cells without a MenuButton still go through Focus, which ignores them.
        if ((Check(menu[col, row], true) && menu[col, row].GetComponent<MenuButton>() != null && !menu[col, row].GetComponent<MenuButton>().focus) ||
            menu[col, row].GetComponent<MenuButton>() == null)
        {
            Focus(menu[col, row]);
        }
    }

    public virtual void Focus(Transform element)
    {
        if (element != null && element.GetComponent<MenuButton>() != null && Check(element, true))
        {
            element.GetComponent<MenuButton>().Focus();
        }
    }

    public virtual void NoFocus(Transform element)
    {
        if (element != null && element.GetComponent<MenuButton>() != null)
        {
            element.GetComponent<MenuButton>().NoFocus();
        }
    }

    /// <summary>
    /// timeX and timeY count down by frame time until they fall below zero.
    /// </summary>
    private void Update()
    {
        if (timeX >= 0)
        {
            timeX -= Time.deltaTime;
        }

        if (timeY >= 0)
        {
            timeY -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Scans from the cell Move stepped onto. It first looks along the same line in the pressed
    /// direction, then goes line by line further that way, checking each crossing line from the
    /// saved index out to its far end and then back toward its start. If nothing usable turns up,
    /// the step is undone unless max shows it was already clamped. Example: rows 1 and 2 inactive,
    /// row 0 selected, Up pressed: row becomes 1, nothing is found, and row goes back to 0, so Move
    /// returns without a change.
    /// </summary>
    private void Search(Arrow arrow, bool max)
    {
        int saveRow = row;
        int saveCol = col;

        if (arrow == Arrow.Up) // Down -> Up
        {
            for (int i = saveRow; i < rowLength; ++i)
            {
                if (Check(menu[col, i], true))
                {
                    row = i;
                    return;
                }
            }
            for (int i = saveRow; i < rowLength; ++i)
            {
                for (int j = saveCol; j < colLength; ++j)
                {
                    if (Check(menu[j, i], true))
                    {
                        col = j;
                        row = i;
                        return;
                    }
                }
                for (int k = saveCol; k >= 0; --k)
                {
                    if (Check(menu[k, i], true))
                    {
                        col = k;
                        row = i;
                        return;
                    }
                }
            }
            if (!max)
            {
                row--;
            }
        }
        else if (arrow == Arrow.Down) // Up -> Down
        {
            for (int i = saveRow; i >= 0; --i)
            {
                if (Check(menu[col, i], true))
                {
                    row = i;
                    return;
                }
            }
            for (int i = saveRow; i >= 0; --i)
            {
                for (int j = saveCol; j < colLength; ++j)
                {
                    if (Check(menu[j, i], true))
                    {
                        col = j;
                        row = i;
                        return;
                    }
                }
                for (int k = saveCol; k >= 0; --k)
                {
                    if (Check(menu[k, i], true))
                    {
                        col = k;
                        row = i;
                        return;
                    }
                }
            }
            if (!max)
            {
                row++;
            }
        }
        else if (arrow == Arrow.Left) // Right -> Left
        {
            // Left and Right mirror Up and Down, with columns in place of rows.
            for (int i = saveCol; i >= 0; --i)
            {
                if (Check(menu[i, row], true))
                {
                    col = i;
                    return;
                }
            }
            for (int i = saveCol; i >= 0; --i)
            {
                for (int j = saveRow; j < rowLength; ++j)
                {
                    if (Check(menu[i, j], true))
                    {
                        col = i;
                        row = j;
                        return;
                    }
                }
                for (int k = saveRow; k >= 0; --k)
                {
                    if (Check(menu[i, k], true))
                    {
                        col = i;
                        row = k;
                        return;
                    }
                }
            }
            if (!max)
            {
                col++;
            }
        }
        else if (arrow == Arrow.Right) // Left - > Right
        {
            for (int i = saveCol; i < colLength; ++i)
            {
                if (Check(menu[i, row], true))
                {
                    col = i;
                    return;
                }
            }
            for (int i = saveCol; i < colLength; ++i)
            {
                for (int j = saveRow; j < rowLength; ++j)
                {
                    if (Check(menu[i, j], true))
                    {
                        col = i;
                        row = j;
                        return;
                    }
                }
                for (int k = saveRow; k >= 0; --k)
                {
                    if (Check(menu[i, k], true))
                    {
                        col = i;
                        row = k;
                        return;
                    }
                }
            }
            if (!max)
            {
                col--;
            }
        }

    }

    /// <summary>
    /// touch is true when the accept input begins and false when it ends. The first accept with
    /// nothing selected, or on an unfocused cell, only selects or focuses it.
    /// </summary>
    protected virtual void Accept(bool touch)
    {
        if (!enabled || parent == null || !parent.activeInHierarchy)
        {
            return;
        }

        if (row == -1 && col == -1)
        {
            col = 0;
            row = 0;
            for (int i = 0; i < colLength; ++i)
            {
                for (int j = 0; j < rowLength; ++j)
                {
                    if (Check(menu[i, j], true))
                    {
                        col = i;
                        row = j;
                        Focus(menu[col, row]);
                        return;
                    }
                }
            }
            return;
        }

        // Assumes the selected cell holds a MenuButton.
        if (!menu[col, row].GetComponent<MenuButton>().focus)
        {
            Focus(menu[col, row]);
            return;
        }

        if (touch)
        {
            // Set before the touch is sent, so Move stays blocked until the release.
            beginPressed = true;
            if (Check(menu[col, row], true))
            {
                menu[col, row].GetComponent<MenuButton>().Touch(InputManager.Type.Began, false);
            }
        }
        else
        {
            // A release only acts when it follows a press seen here. Focus is removed before the
            // Ended touch is sent.
            if (beginPressed)
            {
                beginPressed = false;
                if (Check(menu[col, row], true))
                {
                    NoFocus(menu[col, row]);
                    menu[col, row].GetComponent<MenuButton>().Touch(InputManager.Type.Ended, false);
                }
            }
        }
    }

    /// <summary>
    /// The base version only checks that a selection exists and the parent is active, then does
    /// nothing.
    /// </summary>
    public virtual void Cancel(bool touch)
    {
        if (row == -1 || col == -1 || !parent.activeInHierarchy)
        {
            return;
        }
    }
}
