using System;
using System.Collections;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Game constants and the values read from data/Configuration/config. Not a component: callers
/// reach it through GetThis() from anywhere, before any scene object exists.
/// </summary>
public class Config
{
	// The value is the colour index: kRed..kPink index the candy arrays and buttons.
	public enum SpriteColor {
		kRed = 0, kBlue, kGreen, kYellow, kOrange, kPurple, kPink,
		kBombA, kBombB, kWhite, kGrey,
		kColorNone, kColorMultiple, kColorCandyBag, kColorGum, kColorSoda, kColorUndo,
		Bomb = kBombA, Bomb2 = kBombB, White = kWhite, Grey = kGrey
	};

	// Tens: CrystalballDialog fills the medal picture by the value divided by 10.
	public enum MedalType { None = 0, Bronze = 10, Silver = 20, Gold = 30 };

	// Clockwise from the top, as the hex neighbours of a grid cell.
	public enum Latitude { N = 0, NE, SE, S, SW, NW, None };

	public enum ProductType { ProductID1 = 0, ProductID2, ProductID3, ProductID4, ProductID5, ProductIcecreams, ProductChewingGums, ProductCookingIngredients };

	// Grid cells in the enemy grid's space: column 0 ends at kMaxXPos and the rows run down from
	// kMaxYPos to 0, so 8 rows of kGridHeight fill it.
	public const float kGridWidth = 100f;
	public const float kGridHeight = 110f;
	public const float kMaxXPos = 960f;
	public const float kMaxYPos = 880f;
	public const float DEG_TO_RAD = 0.0174532924f;

	public int kMaxNumOfColumns = 12;
	public int kEnemiesForEvenColumn = 8;
	public int kEnemiesForOddColumn = 7;
	public int kMaxEnemiesForColumn = 8;
	// Even columns start half a row higher than odd ones.
	public float kGridMinYPosForEven = kGridHeight / 2f;
	public float kGridMinYPosForOdd = kGridHeight;
	public float kColumnExtraCollisionWidth = 20f;
	public float kRowExtraCollisionHeight = 20f;

	public SpriteColor kFirstColor = SpriteColor.kRed;
	public SpriteColor kLastValidColor = SpriteColor.kPink;
	public SpriteColor kLastRealColor = SpriteColor.kGrey;
	public Latitude kLastLatitude = Latitude.NW;

	public float kDefaultFadeDuration = 0.3f;
	public float RANDOM_MAX = 1f;

	public bool showLogo = true;
	public Hashtable immunitiesDict;

	// Indexed by SpriteColor up to kLastRealColor.
	static readonly string[] colorNames = {"red", "blue", "green", "yellow", "orange", "purple", "pink", "bombA", "bombB", "white", "grey"};
	static readonly Color[] colors = {new Color(1f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 1f), new Color(0.2f, 0.9f, 0.2f), new Color(1f, 0.9f, 0.1f),
		new Color(1f, 0.55f, 0.1f), new Color(0.6f, 0.2f, 0.9f), new Color(1f, 0.4f, 0.75f)};
	// Hue shift (1 = none) and saturation for the red base sprites.
	static readonly float[] hues = {1f, 0.6f, 0.33f, 0.16f, 0.08f, 0.77f, 0.9f};
	static readonly string[] productIds = {"iap_sp1", "iap_sp2", "iap_sp3", "iap_sp4", "iap_sp5", "iap_sp_icecreams", "iap_sp_chewinggums", "iap_sp_cookingingredients"};

	static Config config;
	Hashtable configDict;

	public static Config GetThis() {
		if (config == null) {
			config = new Config();
			config.configDict = MJsonTools.hashtableFromJson((Resources.Load("data/Configuration/config", typeof(TextAsset)) as TextAsset).text);
			config.immunitiesDict = config.configDict.GetKey<Hashtable>("Immunities");
		}
		return config;
	}

	public int IntWithDictionary(string section, string key) {
		return configDict.GetInt(section, key);
	}

	public bool BoolWithDictionary(string section, string key) {
		return configDict.GetBool(section, key);
	}

	public string StringWithDictionary(string section, string key) {
		return configDict.GetKey<string>(section, key);
	}

	public string StringForColor(SpriteColor spriteColor) {
		return spriteColor <= kLastRealColor ? colorNames[(int)spriteColor] : string.Empty;
	}

	// An unknown name gives kColorNone.
	public SpriteColor SpriteColorForString(string colorString) {
		int i = Array.IndexOf(colorNames, colorString);
		return i < 0 ? SpriteColor.kColorNone : (SpriteColor)i;
	}

	public Color ColorForSpriteColor(SpriteColor spriteColor) {
		return spriteColor <= kLastValidColor ? colors[(int)spriteColor] : Color.white;
	}

	public Color ParticleColorForSpriteColor(SpriteColor spriteColor) {
		return Color.Lerp(ColorForSpriteColor(spriteColor), Color.white, 0.5f);
	}

	// (1, 1) leaves the sprite as drawn; white, grey, bombs and items have their own art.
	public Vector2 colorizeForColor(SpriteColor spriteColor, City.Type cityType = City.Type.Normal) {
		return spriteColor <= kLastValidColor ? new Vector2(hues[(int)spriteColor], 1f) : new Vector2(1f, 1f);
	}

	// White creatures are shielded from bomb blasts.
	public bool ImmunityToBombsForColor(SpriteColor spriteColor) {
		return spriteColor == SpriteColor.kWhite;
	}

	// No medal has no sprite: the plain cleared badge is shown.
	public string MedalSpriteFrameNameForType(MedalType medalType, string suffix) {
		return medalType == MedalType.None ? string.Empty : "medal_" + medalType.ToString().ToLower() + suffix;
	}

	// An unknown id gives a value outside the list.
	public ProductType StringToProductType(string productId) {
		return (ProductType)Array.IndexOf(productIds, productId);
	}

	public bool ConnectedToNetwork() {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public Font font() {
		return Resources.Load("Fonts/main_font", typeof(Font)) as Font;
	}
}
