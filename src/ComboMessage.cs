/*
 * Shows a combo banner, choosing its sprite and sound from an enemy count, and then plays the
 * "combo_message" animation. The instance is found on first use as the "Combo Message" child of
 * the game layer. It is kept in a static field that OnDestroy clears, so a new scene looks it up
 * again.
 */
using UnityEngine;

public class ComboMessage : MonoBehaviour
{
	/// <summary>
	/// Thresholds in rising order: 5 is the count callers are given as the minimum for a message, 7
	/// or more gives the middle banner and 9 or more the top one.
	/// </summary>
	private const int comboAmount1 = 5;
	private const int comboAmount2 = 7;
	private const int comboAmount3 = 9;

	private static ComboMessage comboMessage;

	public AudioClip SFX_nice;
	public AudioClip SFX_woah;
	public AudioClip SFX_awesome;
	public AudioClip SFX_rebound;

	public Sprite[] messages;

	public ComboMessage()
	{
	}
    
	public int MinimunNumberOfEnemiesForMessage()
	{
		return comboAmount1;
	}

	public static ComboMessage GetThis()
	{
		if (comboMessage == null)
		{
			comboMessage = GameLayer.GetThis().transform.Find("Combo Message").GetComponent<ComboMessage>();
		}

		return comboMessage;
    }

	void OnEnable()
	{
		// Clearing the sprite on enable keeps the previous banner from flashing before Init sets a
		// new one.
		GetComponent<SpriteRenderer>().sprite = null;
	}

	private void OnDestroy()
	{
		comboMessage = null;
	}

	public void Init(int numberOfEnemies)
	{
		// A negative count stands for a rebound. As an example, 8 fails the 9 test and passes the
		// 7 test, so it gets messages[2] with the woah sound; 3 falls through to messages[0].
		if (numberOfEnemies < 0)
		{
			AudioManager.PlaySound(SFX_rebound, false, "SFX");
			GetComponent<SpriteRenderer>().sprite = messages[3];
		}
		else if (numberOfEnemies >= comboAmount3)
		{
			AudioManager.PlaySound(SFX_awesome, false, "SFX");
			GetComponent<SpriteRenderer>().sprite = messages[1];
		}
		else if (numberOfEnemies >= comboAmount2)
		{					
			AudioManager.PlaySound(SFX_woah, false, "SFX");
			GetComponent<SpriteRenderer>().sprite = messages[2];
		}
		else 
		{
			AudioManager.PlaySound(SFX_nice, false, "SFX");
			GetComponent<SpriteRenderer>().sprite = messages[0];
		}

		GetComponent<Animator>().Play("combo_message");
    }
}
