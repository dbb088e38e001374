/*
 * Displays a gold or token amount as a row of digit sprites beside an icon, and fades it in and
 * out. Init takes the counter from the cache and configures it. Update polls the source value each
 * frame, and any change goes through UpdateLabel, which rebuilds the digits and then calls
 * FadeInAction. FadeInAction and Update share acTime and hidden: showing resets the timer, and
 * once acTime passes visibleDuration while not hidden, FadeInOutAction fades the counter out,
 * marks it hidden and sends the stored blockMethod message to block if one was set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CoinCounter : MonoBehaviour
{
    public bool autoHide = true;
    /// <summary>
    /// Seconds the counter stays visible before Update starts the fade-out, set by InitCoinCounter.
    /// </summary>
    float visibleDuration;
    public Sprite[] sprites;
    
    List<int> show;
    Transform token;
    /// <summary>
    /// Seconds since the last show. FadeInAction starts it at -0.3, so the 0.3 passed to the fade
    /// is not counted as visible time.
    /// </summary>
    float acTime;
    /// <summary>
    /// Object notified once with blockMethod after the next fade-out completes, then cleared.
    /// </summary>
    GameObject block;
    string blockMethod;
    bool hidden;
    int actualValue;
    bool tokenCounter;

    public static CoinCounter Init(float visibleDurationInit = 2, bool tokenCounterInit = false, bool initialShow = true)
    {
        GameObject coinCounter = CacheManager.GetThis().GetFromCache("coin_counter", "objects");
        coinCounter.GetComponent<CoinCounter>().InitCoinCounter(visibleDurationInit, tokenCounterInit, initialShow);
        return coinCounter.GetComponent<CoinCounter>();
    }

    void InitCoinCounter(float visibleDurationInit = 2, bool tokenCounterInit = false, bool initialShow = false)
    {
        tokenCounter = tokenCounterInit;
        if (tokenCounter)
        {
            actualValue = PlayerData.GetThis().tokens;
        }
        else
        {
            actualValue = PlayerData.GetThis().gold;
        }
        visibleDuration = visibleDurationInit;
        token = transform.Find("coin_counter1");
        token.Find("token_icon").gameObject.SetActive (tokenCounter);
        // Starting hidden keeps Update from launching a fade-out until a later show clears the
        // flag.
        if (initialShow) {
            hidden = true;
        }
    }
	
	public void UpdateAndShow(int value, bool hide = true, GameObject go = null, string method = "")
	{
		UpdateLabel (value);
		// With hide, the label redraw has already faded the counter in, so only the object and
		// method to call after the automatic fade-out are stored here.
		if (hide) {
			block = go;
			blockMethod = method;
			acTime = -0.3f;
			hidden = false;
		} else {
			FadeInAction ();	
		}
	}
	
	public void Show()
	{
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
		FadeInAction();
	}

	public void UpdateLabel(int value)
	{
        // Negative values are logged and ignored, and the current digits stay in place.
        if (value < 0) {
            Debug.LogError("Negative value " + value);
            return;
        }
		float spacing = 80;
		char[] characters = Convert.ToString(value).ToCharArray();
		
		// Two more than the digit count, used as the x scale of the middle background piece: 125
		// gives three digits and a scale of 5.
		int total = characters.Length + 2;
		for (int i = 0; i < characters.Length; i++){
			if (transform.Find("number_" + i) == null) {
				GameObject digit = new GameObject();
				digit.AddComponent<SpriteRenderer>();
				digit.name = "number_" + i;
				// char.GetNumericValue maps '0' to '9' onto 0 to 9, so sprites needs ten entries
				// ordered by digit.
				digit.GetComponent<SpriteRenderer>().sprite = sprites[(int)char.GetNumericValue(characters[i])];
				// Digit i sits 80 + 40*i right of the counter and 2 units nearer in z, so 125 puts
				// its digits at offsets 80, 120 and 160.
				digit.transform.position = new Vector3(transform.position.x + spacing, transform.position.y, transform.position.z - 2f);
				digit.transform.parent = transform;
			} else {
				transform.Find("number_" + i).GetComponent<SpriteRenderer>().sprite = sprites[(int)char.GetNumericValue(characters[i])];
				transform.Find("number_" + i).transform.position = new Vector3(transform.position.x + spacing, transform.position.y, transform.position.z - 2f);
			}
			spacing += 40;
		}
		
		// Children named number_ from the new digit count upward are handed to DelayDestroy,
		// bounded by childCount - 2, so a shorter number drops its old trailing digits.
		if (transform.childCount > characters.Length + 2) {
			for (int i = characters.Length; i < transform.childCount - 2; i++)
			{
				if (transform.Find("number_" + i) != null)
				{
					DelayDestroy.Run(transform.Find("number_" + i).gameObject, 0);
				}
			}
		}
		transform.Find("coin_counter2").localScale = new Vector3((float)total, 1.0f, 1.0f);
		// The end piece follows the rendered width of the stretched middle piece plus a fixed
		// offset.
		transform.Find("coin_counter3").localPosition = new Vector3(99.145f + transform.Find("coin_counter2").GetComponent<Renderer>().bounds.size.x, 0f, -1); 

        FadeInAction(); 
	}
	
	void FadeInAction()
	{
        CacheManager.GetThis().StartCoroutine(FadeTo.GetThis().Run(transform, 0.3f, 1f));
        acTime = -0.3f;
        hidden = false;
    }

    public IEnumerator FadeInOutAction()
	{
        yield return StartCoroutine(FadeTo.GetThis().Run(transform, 0.3f, 0.0f));
		
		// Set only after the fade finishes. The stored message is then sent and block cleared, so
		// it fires once.
		hidden = true;
		if (block != null) {
            block.SendMessage(blockMethod);
		}
        block = null;
	}

    public void ShowHide()
    {
        FadeInAction();
        block = null;
        blockMethod = string.Empty;
        // Zero instead of -0.3, so the hide delay is counted from now.
        acTime = 0.0f;
    }

    public Vector3 GoldPosition()
    {
        // token is found in InitCoinCounter, so this needs Init to have run.
        return token.position;
    }

    public void TintToBlack(bool tint)
    {
        // Only true has an effect and starts the fade-out. False leaves the counter unchanged.
        if (tint)
        {
            StartCoroutine(FadeInOutAction());
        }
    }

	public void UpdateActualGold()
	{
		// Syncs the cached value without redrawing. Update redraws only if the source it reads
		// differs from this.
		actualValue = PlayerData.GetThis().gold;
	}

	void Update()
	{
        // During a game, the current-turn player's gold is used over the saved player gold. Token
        // counters always read saved tokens.
        if (!tokenCounter)
        {
            int _gold = 0;
            if (GameLayer.GetThis() != null && GameLayer.GetThis().currentTurnGamePlayerData_ != null)
            {
                _gold = GameLayer.GetThis().currentTurnGamePlayerData_.gold;
            }
            else
            {
                _gold = PlayerData.GetThis().gold;
            }
            if (actualValue != _gold)
            {
                actualValue = _gold;
                UpdateLabel(actualValue);
            }
        }
        else if (actualValue != PlayerData.GetThis().tokens)
        {
            actualValue = PlayerData.GetThis().tokens;
            UpdateLabel(actualValue);
        }
		
		if (autoHide) {
			// Time accumulates even while hidden. The fade-out starts only when the counter is
			// visible and acTime exceeds visibleDuration.
			acTime += Time.deltaTime;
		    if (acTime > visibleDuration && !hidden) {
                    StartCoroutine(FadeInOutAction());
			}
		}
	}
}
