using UnityEngine;

public class MessageGameCompleteMedals : MonoBehaviour 
{
	public void InitMessageGameCompleteMedals(float tgold, float tsilver)
	{
		// tgold and tsilver are medal time limits in seconds, shown in the same mm:ss form as the
		// win panel time.
		int minutes = (int)(tgold / 60f);
		float seconds = tgold - ((int)(tgold / 60f)) * 60;
		TextUtilities.SetText(transform.Find("GoldText"), ParseString(minutes, seconds));
		
		minutes = (int)(tsilver / 60f);
		seconds = tsilver - ((int)(tsilver / 60f)) * 60;
		TextUtilities.SetText(transform.Find("SilverText"), ParseString(minutes, seconds));
	}
	
	private string ParseString(int minutes, float seconds)
	{
		// The fractional part is a float below 1, so the last field is it in hundredths, "00" format.
		return minutes.ToString("00") + ":" + ((int)seconds).ToString("00") + "." + ((int)((seconds - ((int)seconds)) * 100f)).ToString("00");
	}
}
