/*
 * Turns repeated axis input from two sources into rate-limited calls of two actions: a negative
 * axis calls action1, a positive one action2. A cached instance is set up by Init; Move is called
 * with each input reading, Update counts the shared cooldown down, and DoubleAxis merges the two
 * sources' axis values.
 */
using UnityEngine;

public class InputCooldown : MonoBehaviour
{
    public float axis;
    public float axis1;
    public float axis2;

    private float time;
    public float digitalTime;
    public float analogicTime;

    public float cooldown;

    public System.Action action1;
    public System.Action action2;

    public InputButtonListener.ButtonType type1;
    public InputButtonListener.ButtonType type2;

    public static InputCooldown Init(Transform parent, InputButtonListener.ButtonType type1In, InputButtonListener.ButtonType type2In, System.Action action1In = null, System.Action action2In = null, float cooldownIn = 0.2f)
    {
        InputCooldown inputCooldown = CacheManager.GetThis().GetFromCache("input_cooldown", "objects").GetComponent<InputCooldown>();
        inputCooldown.transform.parent = parent;

        inputCooldown.action1 = action1In;
        inputCooldown.action2 = action2In;

        inputCooldown.type1 = type1In;
        inputCooldown.type2 = type2In;

        inputCooldown.cooldown = cooldownIn;

        return inputCooldown;
    }

    public bool Move(InputButtonListener.ButtonType type, float axisIn)
    {
        this.axis = axisIn;

        // analogicTime and digitalTime are set to cooldown while a source is pressed and to -1
        // when released, and are never counted down; once both were released, the next press fires
        // at once instead of waiting out the timer.
        if (this.analogicTime < 0 && this.digitalTime < 0)
            this.time = -1.0f;

        if (type == type1)
        {
            if (this.axis == 0)
            {
                analogicTime = -1.0f;
                return false;
            }
            analogicTime = cooldown;
        }
        else
        {
            if (this.axis == 0)
            {
                digitalTime = -1.0f;
                return false;
            }
            digitalTime = cooldown;
        }

        // Example: with cooldown 0.2 a held input fires once, then returns false until Update
        // brings time to zero or below, about 0.2 s later.
        if (time > 0)
            return false;

        time = cooldown;

        if (this.axis < 0)
        {
            if (action1 != null)
                action1();
        }
        else
        {
            // With no action2, positive input falls back to action1.
            if (action2 != null)
                action2();
            else
            {
                if (action1 != null)
                    action1();
            }
        }

        return true;
    }

    public float DoubleAxis(InputButtonListener.ButtonType type, float axisIn)
    {
        if (type == type1)
            this.axis1 = axisIn;
        else
            this.axis2 = axisIn;

        // The type1 source wins: axis1 -1 with axis2 1 returns -1.
        if (this.axis1 != 0)
            return this.axis1;
        else if (this.axis2 != 0)
            return this.axis2;

        return 0;
    }

    void Update()
    {
        if (time >= 0)
            time -= Time.deltaTime;
    }
}
