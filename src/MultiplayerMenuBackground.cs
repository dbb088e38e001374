/*
 * Background of the multiplayer menu: a localized title and a gold counter kept as a child at a
 * fixed local position.
 */
using UnityEngine;

public class MultiplayerMenuBackground : MultiplayerMenu 
{
    public Transform lbTitle_;
    public CoinCounter starsCounter_;
	
    /// <summary>
    /// Declaring Start here replaces MultiplayerMenu's Start, so scene_ is not looked up for this
    /// component.
    /// </summary>
    public void Start()
    {
        lbTitle_ = transform.Find("text");
        TextUtilities.SetText(lbTitle_, "multiplayer_mainmenu");
        starsCounter_ = CoinCounter.Init(2f, false, true);
        starsCounter_.autoHide = false;
        starsCounter_.transform.parent = transform;
        starsCounter_.transform.localPosition=new Vector3(550, -425, -1);
        UpdateGoldLabel();
    }

    public void SetTitleText(string str)
    {
        lbTitle_.GetComponent<TextMesh>().text = str;
    }

    public void UpdateGoldLabel()
    {
		starsCounter_.UpdateLabel(PlayerData.GetThis().gold);
    }
}
