/*
 * Sets up the multiplayer main menu: back, start-horde, leaderboard and tips buttons, the
 * localized captions over the avatar, power and shop entries, and a floating motion on each
 * button. It is a single cached instance parented under MultiplayerMenuScene. The scene's busy
 * flag, read through the base class's scene_, stops its callbacks while another transition runs.
 * The back and start callbacks don't act directly; they send the selector names FinishScene and
 * StartHorde to the parent object, which the scene implements.
 */
using System.Text;
using UnityEngine;

public class MultiplayerMainMenu : MultiplayerMenu
{
	MenuButton button1_, button2_,btLeaderboard_,btTips_;
    string button1Selector_, button2Selector_;

	static MultiplayerMainMenu multiplayerMainMenu;
	public static MultiplayerMainMenu GetThis(){
		if(multiplayerMainMenu == null){
			multiplayerMainMenu = CacheManager.GetThis().GetFromCache("MultiplayerMainMenu","multiplayer").GetComponent<MultiplayerMainMenu>();
		}
		return multiplayerMainMenu;
	}
	void OnDestroy(){
		multiplayerMainMenu=null;
	}
    public static MultiplayerMainMenu CrateMultiplayerMainMenu()
    {
        MultiplayerMainMenu m = GetThis();
        m.InitMultiplayerMainMenu();
        return m;
    }
	
	public void InitMultiplayerMainMenu()
    {
        // create main menu buttons
        button1_ = transform.Find("back_button").GetComponent<MenuButton>();
        button1_.Init(gameObject,"Option1Callback");

        button2_ = transform.Find("buy_button").GetComponent<MenuButton>();
        button2_.Init(gameObject,"Option2Callback", StringResources.GetThis().GetString("multiplayer_starthorde"));
		
		btLeaderboard_ = transform.Find("leaderboard_button").GetComponent<MenuButton>();
		btLeaderboard_.Init(gameObject,"OptionLeaderboardCallback", StringResources.GetThis().GetString("multiplayer_shopbutton_Leaderboards"));
		
		btTips_ = transform.Find("info_button").GetComponent<MenuButton>();
		btTips_.Init(gameObject,"OptionTipsCallback");
        
        // These strings are method names looked up on the parent by SendMessage, so they must
        // match MultiplayerMenuScene's methods.
        button1Selector_ = "FinishScene";
        button2Selector_ = "StartHorde";

        Transform avatarText = transform.Find("text_avatar");
        avatarText.GetComponent<TextMesh>().font = Config.GetThis().font();
        avatarText.GetComponent<TextMesh>().text = StringResources.GetThis().GetString("multiplayer_button_avatar");
        // The renderer's material is set to the new font's material so the text draws with that
        // font's glyph texture.
        avatarText.GetComponent<TextMesh>().GetComponent<Renderer>().material = avatarText.GetComponent<TextMesh>().font.material;

        Transform powerText = transform.Find("text_power");
        powerText.GetComponent<TextMesh>().font = Config.GetThis().font();
        powerText.GetComponent<TextMesh>().text = StringResources.GetThis().GetString("multiplayer_button_power");
        powerText.GetComponent<TextMesh>().GetComponent<Renderer>().material = powerText.GetComponent<TextMesh>().font.material;

        Transform shopText = transform.Find("text_shop");
        shopText.GetComponent<TextMesh>().font = Config.GetThis().font();
        shopText.GetComponent<TextMesh>().text = StringResources.GetThis().GetString("multiplayer_button_shop");
        shopText.GetComponent<TextMesh>().GetComponent<Renderer>().material = shopText.GetComponent<TextMesh>().font.material;
		StartCoroutine(Floating.GetThis().Run(button1_.transform,0.2f,10.0f,5.0f));
		StartCoroutine(Floating.GetThis().Run(button2_.transform,0.2f,10.0f,5.0f));
		StartCoroutine(Floating.GetThis().Run(btLeaderboard_.transform,0.2f,10.0f,5.0f));
		StartCoroutine(Floating.GetThis().Run(btTips_.transform,0.2f,10.0f,5.0f));
    }
    void Option1Callback()
    {
        if (!scene_.busy)
        {
			TouchAura.AuraNOSFX(button1_.transform.position);
            AudioManager.PlaySound(SFX_map_travel);
            // This reaches MultiplayerMenuScene.FinishScene, which switches to the main menu
            // scene.
            transform.parent.gameObject.SendMessage(button1Selector_);
        }
    }
    void Option2Callback()
    {
        if (!scene_.busy)
        {
			TouchAura.AuraNOSFX(button2_.transform.position);
            AudioManager.PlaySound(SFX_menu_click);
            // This reaches MultiplayerMenuScene.StartHorde, which only writes a log line.
            transform.parent.gameObject.SendMessage(button2Selector_);
        }
    }
	/// <summary>
	/// Only plays a sound; unlike the other callbacks it neither checks busy nor changes scene.
	/// </summary>
	void OptionLeaderboardCallback()
    {
            AudioManager.PlaySound(SFX_menu_click);
    }
	void OptionTipsCallback()
    {
		if (!scene_.busy)
        {
            AudioManager.PlaySound(SFX_menu_click);
            SceneManager.GetThis().ChangeLayer("RunMultiplayerTips");
            // Setting busy after the layer change blocks the other callbacks until something
            // clears it, such as CloseMenuDidFinish.
            scene_.busy = true;
        }
    }

    public AudioClip SFX_map_travel;
    public AudioClip SFX_menu_click;

}
