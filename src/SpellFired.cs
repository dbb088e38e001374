/*
 * Moves a fired spell in a straight line each physics step and resolves what its path crosses in
 * that step. A linecast from the current to the next position collects hits. Layer 8 makes the
 * spell bounce vertically, layer 10 reports a hit on that enemy's column and row to GameLayer, and
 * an object tagged Wall reports that the spell left the screen. spellWithColor launches the spell
 * by resetting its position, tint, direction and particles. collided starts true, so nothing moves
 * before the first launch or after each finish.
 */
using UnityEngine;

public class SpellFired : MonoBehaviour {
    public Vector3 lastPosition;
    Vector3 initialPosition;
    public Config.SpriteColor spellColor;
    /// <summary>
    /// Velocity in units per second. Each step moves by direction times fixedDeltaTime.
    /// </summary>
    Vector2 direction;
    bool collided = true;
    public bool paused;
    public bool rebounded;

    // Particles
    ParticleSystem particles;

    public GameObject wall_bounce;
	
	// Sounds
    public AudioClip spell_bounce;

    float rightMargin;
	
	// Use this for initialization
	void Start () {

    }
	
    public void spellWithColor(Config.SpriteColor spriteColor, Vector2 _direction, Vector2 position)
    {
        GetComponent<Animator>().Play("spell");

        Vector2 colorize = Config.GetThis().colorizeForColor(spriteColor);
        // Always written, as the object is fired again: a colorize of (1, 1) undoes an earlier tint.
        GetComponent<Renderer>().material.SetFloat("_HueAdjust", colorize.x);
        GetComponent<Renderer>().material.SetFloat("_SaturationAdjust", colorize.y);

        transform.position = new Vector3(position.x, position.y, transform.position.z);
        lastPosition = transform.position;
        initialPosition = transform.position; 

        spellColor = spriteColor;
        direction = _direction;
        GetComponent<Renderer>().enabled = true;
        collided = false;
        rebounded = false;

        // The particle child is taken from the cache on the first launch only. Later launches
        // reuse it.
        if (transform.Find("spell_fired") == null)
        {
            GameObject spell_fired = CacheManager.GetThis().GetFromCache("spell_fired", "particles");
            Transform spell = spell_fired.transform;
            spell.parent = transform;
            spell.localPosition = new Vector3(0, 0, 1);
            particles = transform.Find("spell_fired").GetComponent<ParticleSystem>();
        }

        particles = transform.Find("spell_fired").GetComponent<ParticleSystem>();
        particles.startColor = Config.GetThis().ColorForSpriteColor(spriteColor);
        particles.GetComponent<ParticleSystem>().Play();
    }
	
    void FixedUpdate()
    {
        if (collided)
        {
            return;
        }
        if (GameLayer.GetThis() != null && GameLayer.GetThis().gamePaused)
        {
            return;
        }

        float delta = Time.fixedDeltaTime;

        lastPosition = transform.position;
        // For example, direction (600, 0) with a 0.02 s step gives a 12-unit move along x.
        Vector3 nextPosition = new Vector3(lastPosition.x + (direction.x) * delta, lastPosition.y + (direction.y) * delta, lastPosition.z);
        RaycastHit2D[] hits = Physics2D.LinecastAll(lastPosition, nextPosition);

        RaycastHit2D hitted = new RaycastHit2D();
        foreach(RaycastHit2D hit in hits)
        {
            if (hit.collider != null)
            {
                // Among the hits, layer 10 wins over Wall and Wall wins over layer 8. Between two
                // layer 10 hits the smaller x wins, and otherwise the first one found stays.
                if (hit.collider.gameObject.layer == 8 || hit.collider.gameObject.layer == 10 || hit.collider.gameObject.tag == "Wall")
                {
                    if (!hitted)
                    {
                        hitted = hit;
                    }
                    else
                    {
                        if (hitted.collider.gameObject.layer == 10 && hit.collider.gameObject.layer == 10) //both columns, closest go
                        {
                            if (hitted.collider.transform.position.x > hit.collider.transform.position.x)
                            {
                                hitted = hit;
                            }
                        }
                        else if (hit.collider.gameObject.layer == 10 && hitted.collider.gameObject.layer == 8) //hit is the column, hitted the wall
                        {
                            hitted = hit;
                        }
                        else if (hitted.collider.gameObject.tag == "Wall" && hit.collider.gameObject.layer == 10) //hitted is the wall, hit is the column
                        {
                            hitted = hit;
                        }
                        else if (hit.collider.gameObject.tag == "Wall" && hitted.collider.gameObject.layer == 8)
                        {
                            hitted = hit;
                        }
                    }
                }
            }
        }

        if (hitted && hitted.collider.gameObject.layer == 8)
        {
			if (transform.position.y > 0) {
				// The new y direction always points toward y = 0 whatever its old sign, so contact
				// over several steps can't flip it back outward. At y = 3 it becomes -|y|.
				direction.y = -Mathf.Abs(direction.y);
			} else {
				direction.y = Mathf.Abs(direction.y);
			}
			
			AudioManager.PlaySound(spell_bounce, false, "SFX");
            rebounded = true;
            
			Vector3 pos = new Vector3(transform.position.x, transform.position.y, transform.position.z-1);
            GameObject wb = Instantiate(wall_bounce, pos, Quaternion.identity);
            // The rebound effect is told whether it sits above y = 0.
            wb.GetComponent<WallRebound>().initWallRebound (pos.y > 0);
            
			// This step still moves by the old direction. The new direction applies from the next
			// step.
			transform.position = nextPosition;
        }
        else if (hitted && hitted.collider.gameObject.layer == 10)
        {
            if (!collided)
            {
                collided = true;
                Enemy enemy = hitted.collider.gameObject.GetComponent<Enemy>();
                GameLayer.GetThis().spellDidCollideWithColumn(enemy.column, enemy.row);
                FinishShoot();
            }
        }
        else if(hitted && hitted.collider.gameObject.tag == "Wall")
        {
            // Hitting a wall ends the shot as leaving the screen.
            leftScreen();
        }
        else
        {
			transform.position = nextPosition;
        }
    }

    void leftScreen()
    {
        // The collided guard means leaving is reported at most once per launch.
        if (!collided)
        {
            collided = true;
            GameLayer.GetThis().SpellDidLeftScreen();
            FinishShoot();
        }
    }

    void FinishShoot()
    {
        // collided stays true, so FixedUpdate idles until spellWithColor fires the spell again.
        GetComponent<Renderer>().enabled = false;
        transform.position = initialPosition;
        if (particles != null)
        {
            particles.Stop();
        }
    }
   
}
