/*
 * Places a map shop sign at a city's shop position and shows or hides it, optionally with a scale
 * tween, particles and a sound. Init sets the sprite from the map and height and leaves the button
 * hidden; Show then drives visibility. SetCity needs Init to have found the sign child first.
 */
using UnityEngine;

public class ShopButton : MonoBehaviour
{
    public Sprite 			shopSignA;
    public Sprite 			shopSignA1;
    public Sprite 			shopSignB;
    public Sprite 			shopSignC;
    public AudioClip    	SFX_map_shop_up;
    private float 			shopButtonFadeDuration;
    float 					shopButtonSpringInDuration 	= .5f;
    float 					shopButtonSpringOutDuration = .2f;
    
	private bool 			visible;
	public City 			city = null;
    private Transform 		sign;    
	
	public void Init (City cityIn)
	{
		this.city 	= cityIn;        
        this.sign 	= transform.Find("button/image");        
		
		this.visible = true;

        // On map02 the sprite depends on height: for example y 2300 gives shopSignB and y 2000
        // gives shopSignA1.
        if(PlayerData.GetThis().currentMap.Equals("map02") && city.shopPosition.y >= 2292)
        {
            sign.GetComponent<SpriteRenderer>().sprite = this.shopSignB;
        }
        else if(PlayerData.GetThis().currentMap.Equals("map02") && city.shopPosition.y < 2292)
        {
            sign.GetComponent<SpriteRenderer>().sprite = this.shopSignA1;
        }
        else if(PlayerData.GetThis().currentMap.Equals("map03"))
        {
            sign.GetComponent<SpriteRenderer>().sprite = this.shopSignC;
        }
        else
        {
            sign.GetComponent<SpriteRenderer>().sprite = this.shopSignA;
        }

        // put me in the right spot 
		transform.position = city.shopPosition;
		// visible is true here, so this runs the hide path: scale zero and deactivate when the
		// object is active in the hierarchy.
		Show(false, false);
		gameObject.SetActive(false);
	}

	public void Show(bool visibleIn, bool animate)
	{
		// Stops any running scale tween first, even when the state is unchanged and the method
		// returns.
		StopAllCoroutines();

		if(visibleIn == visible)
		{
			return;
		}

		if(visibleIn)
		{
			if(animate)
			{
                Transform particles = CacheManager.GetThis().GetFromCache("shop_button_particles", "particles").transform;
				// Both effects sit 20 units below the button at z -1 and z +1 and are destroyed
				// after a second.
				particles.position = transform.position + new Vector3(0f, -20f, -1f);

                Transform particlesUnder = CacheManager.GetThis().GetFromCache("shop_button_under_particles", "particles").transform;
                particlesUnder.position = transform.position + new Vector3(0f, -20f, 1f);

				AudioManager.PlaySound(SFX_map_shop_up, false, "SFX");

				DelayDestroy.Run(particles.gameObject, 1f);
				DelayDestroy.Run(particlesUnder.gameObject, 1f);

                transform.localScale = new Vector3(0f, 0f, 1f);
				gameObject.SetActive(true);
				StartCoroutine(ScaleTo.GetThis().Run(transform, shopButtonSpringInDuration, 1f));
			}
			else
			{
				transform.localScale = new Vector3(1f, 1f, 1f);
				gameObject.SetActive(true);
			}
		}
		else
		{
			// Returns before visible is updated, so the flag keeps its old value.
			if(!gameObject.activeInHierarchy)
			{
				return;
			}

			if(animate)
			{
                Transform particles = CacheManager.GetThis().GetFromCache("shop_button_particles", "particles").transform;
                particles.parent        = transform;
                particles.localPosition = new Vector3(0f, -20f, -1f);

				DelayDestroy.Run(particles.gameObject, 1f);

				transform.localScale = new Vector3(1f, 1f, 1f);
				// Shrinks over the spring-in duration; this path leaves the object active.
				StartCoroutine(ScaleTo.GetThis().Run(transform, shopButtonSpringInDuration, 0f));
			}
			else
			{
				transform.localScale = new Vector3(0f, 0f, 1f);
				gameObject.SetActive(false);
			}
		}
		
		visible = visibleIn;
	}

    /// <summary>
    /// Moves the button to another city. Its map02 cut-off is 1424 rather than Init's 2292 and its
    /// sprites come from Resources, so y 2000 on map02 gives shop_sign_b here but shopSignA1 in
    /// Init.
    /// </summary>
    void SetCity(City cityIn)
    {
        this.city = cityIn;

        transform.position = city.shopPosition;

        if(PlayerData.GetThis().currentMap.Equals("map02") && city.shopPosition.y >= 1424f)
        {
            this.sign.GetComponent<SpriteRenderer>().sprite = ((Sprite)Resources.Load("images/Map/shop_sign_b", typeof(Sprite)));
        }
        else if(PlayerData.GetThis().currentMap.Equals("map03"))
        {
            this.sign.GetComponent<SpriteRenderer>().sprite = ((Sprite)Resources.Load("images/Map/shop_sign_c", typeof(Sprite)));
        }
        else
        {
            this.sign.GetComponent<SpriteRenderer>().sprite = ((Sprite)Resources.Load("images/Map/shop_sign_a", typeof(Sprite)));
        }
    }
}
