/*
 * Picks sprite colors at random from per-color counts, each color weighted by its count, and
 * checks whether exactly one color still has a count; a single shared instance is created lazily
 * by GetThis.
 */
using UnityEngine;

///<summary>Generate a random sequence of sprited of different colors. Each color will be shown a fixed no. of times</summary> 
public class NextColorHandler
{
    static NextColorHandler next_color_handler;
    public NextColorHandler()
    {
    }

    /// <summary>
    /// Creates the shared instance on the first call and returns that same instance afterward.
    /// </summary>
    public static NextColorHandler GetThis()
    {
        if (next_color_handler == null)
        {
            next_color_handler = new NextColorHandler();
        }

        return next_color_handler;
    }

    void OnDestroy()
    {
        next_color_handler = null;
    }

    public Config.SpriteColor NextColorWithCount(int[] count, int total)
    {
        int j = 0;
        // j is a 1-based ticket in 1..total; when total is zero j stays 0.
        if (total > 0)
            j = Random.Range(0, total) + 1;
        for (int i = 0; i < (int)Config.GetThis().kLastValidColor; i++)
        {
            // Example: counts {2,3}, j=4: 4-2=2 is positive, so j becomes 2; 2-3 is not positive,
            // so color 1 is returned.
            if (j - count[i] <= 0)
                return (Config.SpriteColor)i;
            j = j - count[i];
        }
        // A ticket beyond the counts of all earlier colors falls to kLastValidColor, whose own
        // count is never read here.
        return Config.GetThis().kLastValidColor;
    }
    public Config.SpriteColor UniqueLastColorWithCount(int[] count)
    {
        Config.SpriteColor spriteColor = Config.SpriteColor.kColorMultiple;
        // The bound includes kLastValidColor. kColorMultiple is returned both when two colors have
        // counts and when none does.
        for (int i = 0; i <= (int)Config.GetThis().kLastValidColor; i++)
        {
            if (count[i] > 0)
            {
                if (spriteColor == Config.SpriteColor.kColorMultiple)
                {
                    spriteColor = (Config.SpriteColor)i;
                }
                else
                {
                    return Config.SpriteColor.kColorMultiple;
                }
            }
        }
        return spriteColor;
    }
}
