/*
 * Runs the end-credits screen. Init grants the map03 awards, then InvokeRepeating calls
 * StartCredits every half second. Each call reads the next numbered entry from the "Credits"
 * string table and does one of four things: it stops the schedule, spawns a gold title label from
 * the entry after it, leaves a gap, or spawns a white label. Each label scrolls up for ten seconds
 * and is destroyed when it arrives. Touch and the shoot button share Touch: a press arms skipping,
 * and the release that follows calls FinishCredits.
 */
using UnityEngine;

public class CreditsLayer : MonoBehaviour
{

    public AudioClip SFX_map_travel;

    /// <summary>
    /// Number of the last credits key read. It is incremented before each lookup, so the first key
    /// read is "credits001".
    /// </summary>
    private int index = 0;
    private string nextString;
    private bool nextStringIsTitle = false;
    private bool skippingCredits = false;

    private float creditsLineInterval = 0.5f; /* Time interval in seconds between lines of credits */
	private float creditsMovementDuration = 10f; /* Time at which the single credit takes to go from down to up */
	private float creditsTitleSize = 10f; /* Title Font Size */
    private float creditsNormalSize = 7f; /* Normal Font Size */

    public void Init()
    {
        // The chained assignment sets both this object's tag and InputManager.actualTag to
        // "Layer".
        gameObject.tag = InputManager.actualTag = "Layer";
        CacheManager.GetThis().AddToCache("credits_label", "objects", 10);

        if (PlayerData.GetThis().AllCityClearedForMap("map03"))
            PlayerData.GetThis().UnlockAward((int)Award.Type.Map03);
        if (PlayerData.GetThis().AllCityStarsForMap("map03"))
            PlayerData.GetThis().UnlockAward(6);

        // Resetting here lets a reused instance start again from "credits001" with skipping
        // disarmed.
        index = 0;
        nextStringIsTitle = false;
        skippingCredits = false;
        // The first call comes at time 0, then one every creditsLineInterval seconds until
        // CancelInvoke("StartCredits") runs.
        InvokeRepeating("StartCredits", 0f, creditsLineInterval);

        LoadingScreen.ShowBlackScreenInNode(true, null, null);

        InputManager.GetThis().AddButtonListener(gameObject, (bool press) =>
        {
            Touch(press);
        }, InputButtonListener.ButtonType.Shoot);
        InputManager.GetThis().AddTouchListener(gameObject, (touch, pos) =>
        {
            Touch(touch);
        });
    }

    void StartCredits()
    {
        AudioManager.PlayMusic(Resources.Load("Sounds/OST/OST032-END_CREDITS") as AudioClip, "Music", false);
        index++;
        // The "000" format pads to three digits, so index 7 gives "credits007" and index 12 gives
        // "credits012".
        string key = "credits" + index.ToString("000");
        nextString = StringResources.GetThis().GetString(key, "Credits");

        // Marker entries are compared exactly. Ending the schedule does not touch labels already
        // moving, so they finish scrolling and are destroyed on their own timers.
        if (nextString.Equals("$%&END")){
            CancelInvoke("StartCredits");
        }else if (nextString.Equals("$%&TITLE"))
        {
            Transform textCredits = CacheManager.GetThis().GetFromCache("credits_label", "objects").transform;
            textCredits.parent = transform;
            textCredits.localPosition = new Vector3(0, -600, -1);
            textCredits.localScale = new Vector3(creditsTitleSize, creditsTitleSize, 1);
            // A title uses two keys in one tick: the marker and the text after it. If the marker
            // is credits004, this shows credits005 and the next tick reads credits006.
            index++;
            key = "credits" + index.ToString("000");
			nextString = StringResources.GetThis ().GetString (key, "Credits");
            TextUtilities.SetText(textCredits, nextString);
            TextUtilities.SetColor (textCredits, new Color(1f, 0.73f, 0f));
            // The label starts at local y -600 under this layer and moves to world y 600, keeping
            // its current world x and z.
            StartCoroutine(MoveTo.Run(textCredits, creditsMovementDuration, new Vector3(textCredits.position.x, 600f, textCredits.position.z), MoveTo.Movement.Lineal));
            // Destruction is scheduled for the same duration as the movement, so each label
            // disappears when it reaches the top.
            DelayDestroy.Run(textCredits.gameObject, creditsMovementDuration);

        }else if (nextString.Equals("$%&BLANK"))
        {
            /* Do not create credits here */
        }else
        {
            Transform textCredits = CacheManager.GetThis().GetFromCache("credits_label", "objects").transform;
            textCredits.parent = transform;
            textCredits.localPosition = new Vector3(0, -600, -1);
            textCredits.localScale = new Vector3(creditsNormalSize, creditsNormalSize, 1);
            TextUtilities.SetText(textCredits, nextString);
            TextUtilities.SetColor(textCredits, Color.white);
            StartCoroutine(MoveTo.Run(textCredits, creditsMovementDuration, new Vector3(textCredits.position.x, 600f, textCredits.position.z), MoveTo.Movement.Lineal));
            DelayDestroy.Run(textCredits.gameObject, creditsMovementDuration);
        }        
    }

    /// <summary>
    /// Stops the line schedule, sets currentCityBoss before the layer change and then switches to
    /// "RunAfterCreditsScene".
    /// </summary>
    void FinishCredits()
	{
        CancelInvoke("StartCredits");

        AudioManager.PlaySound(SFX_map_travel);
        PlayerData.GetThis().currentCityBoss = "manuel";
        SceneManager.GetThis().ChangeLayer("RunAfterCreditsScene");
    }

    /// <summary>
    /// A press while not armed only arms skipping. A press while already armed does nothing, and a
    /// release while not armed does nothing.
    /// </summary>
    void Touch(bool touch)
    {
        if (touch)
        {
            if (!skippingCredits)
            {
                skippingCredits = true;
                return;
            }
        }
        else if (skippingCredits)
        {
            // Release calls FinishCredits only after an armed press, and disarms it.
            skippingCredits = false;
            FinishCredits();
        }
    }
}
