/*
 * Drives one pooled grid creature in Unity. It sets the creature up for a colour, answers
 * hex-neighbour and same-colour flood-fill queries against EnemyGrid, plays idle, walk, hit and
 * fear animations, and runs many timed death sequences as coroutines. Each destruction entry point
 * shown here sets the status to Dying before its effects run, so a repeated trigger is ignored or
 * answered at once. Most deaths end in removeFromGrid, which frees the grid slot, reports to the
 * stored endTarget by SendMessage(endSelector) and resets the object for reuse. Bomb colours set
 * off their neighbours or a whole column and count the replies through neighbourExploded before
 * leaving the grid. Static fields share sound-rotation state across all instances, and only
 * resetFearSFX and resetRunSFX clear it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class Enemy : MonoBehaviour
{
	#region Constantes
	public static float kEnemyDelayBeforeMovement = 0.5f;

	/// <summary>
	/// Public static timing shared by every instance; moveWithJumps uses 12 of these intervals per
	/// jump, 12 × 0.04 = 0.48 seconds.
	/// </summary>
	public static float kEnemyWalkFrameInterval = 0.04f;
	/// <summary>
	/// Stays 0 until initWithInitialPosition sets it to 6 frame intervals, 6 × 0.08 = 0.48 seconds;
	/// bomb chain delays, carbonizing and WaitUntilBomb all use it.
	/// </summary>
	private float kEnemyBombExplosionDuration = 0f;
	private float kEnemyBombExplosionFrameInterval = 0.08f;
	/// <summary>
	/// Stagger between cascade victims: the enemy at index n waits n × 0.15 seconds longer, both in
	/// cascades and in meteorite strikes.
	/// </summary>
	private float kEnemyCascadeTimeBetweenEnemies = 0.15f;
	private float kEnemyComboDissappearTime = 0.2f;
	private float kEnemyComboToCascadeDelay = 0.4f;
	private float kEnemyCascadeMovementDuration = 0.4f;
	/// <summary>
	/// Cascade flight is random: leftward by 150 to 250 units and vertically within ±62.5 units,
	/// half of kEnemyCascadeMaxMovY either side.
	/// </summary>
	private float kEnemyCascadeMinMovX = 150f;
	private float kEnemyCascadeMaxMovX = 250f;
	private float kEnemyCascadeMaxMovY = 125f;
	/// <summary>
	/// cascadeExplode starts this much before the cascade movement finishes, so the lightning
	/// overlaps the last part of the flight.
	/// </summary>
	private float kEnemyCascadeTimeBeforeMovementEnds = 0.06f;
	private float kDelayBeforeSoulEffect = 0.2f;
	private float kDelayAfterLightning = 0.1f;
	private float kEnemyChewingGumMovementDuration = 0.5f;
	private float kEnemyChewingGumExtraYArea = 100f;
	private float kEnemyHitBackMovementDuration = 0.1f;
	private float kEnemyHitBackMovement = 14f;
	private float kEnemyInitialHitMovementDuration = 0.1f;
	private float kShieldFadeDuration = 0.3f;
	private float kRegularShieldDuration = 0.4f;
	#endregion

	#region Main

	public Config.SpriteColor spriteColor;
	/// <summary>
	/// Dying is the guard every destruction entry point checks; idle() never leaves it, so once set
	/// the enemy can only finish dying.
	/// </summary>
	public enum Status { Idle, Walking, Dying };
	public Status                  status;

	/// <summary>
	/// Count of targets a detonating bomb is still waiting on; each neighbourExploded reply lowers
	/// it, and the bomb leaves the grid when it reaches zero.
	/// </summary>
	public int                     explodingNeighours;

	public bool                    isSelected;
	public bool                    isBeingHit;
	public bool                    isCarbonized;
	public bool                    connected;
	public bool                    hasTreasure;
	public bool 					isScreaming;
	public float                  delayBeetweenBlinkAndExplosion;
	public float                  delayBetweenCascadeExplosion;

	public bool 				   cascadeAnimation;

	/// <summary>
	/// Grid coordinates stay -1 until the grid assigns them, and SetupZ waits for that.
	/// columnIsEven shifts the row offset of diagonal neighbours and the depth offset in
	/// calculateZOrder.
	/// </summary>
	public int                          column;
	public int                          row;
	public bool                    columnIsEven;

	/// <summary>
	/// Callback run by removeFromGrid, which calls SendMessage(endSelector) on endTarget so the
	/// caller can count finished deaths; null means no report.
	/// </summary>
	private GameObject             endTarget;
	private string                 endSelector;

	private Vector2                finalPosition;

	/// <summary>
	/// Ice shell that paracelsoDestructionFreeze creates from Resources rather than from the pool,
	/// and that paracelsoDestructionExplode shatters.
	/// </summary>
	public GameObject              ice;
	/// <summary>
	/// The child named Skin holding the animated sprite; setupAnimationsWithSpriteColor rebinds it
	/// on each init.
	/// </summary>
	public GameObject              enemy;
	private Animator                enemy_animation;
	/// <summary>
	/// Blink aura borrowed from the pool during combo and cascade deaths and returned before the
	/// explosion.
	/// </summary>
	private GameObject             aura_combo;

	public RuntimeAnimatorController enemy_normal;
	public RuntimeAnimatorController enemy_puzzle;
	public RuntimeAnimatorController enemy_time;
	public RuntimeAnimatorController enemy_bombA;
	public RuntimeAnimatorController enemy_bombB;
	public RuntimeAnimatorController enemy_white;
	public RuntimeAnimatorController enemy_grey;
	/// <summary>
	/// Cached shield object, found lazily under the skin by HaveShield or taken from the pool.
	/// </summary>
	private GameObject shield;

	#endregion

	public AudioClip SFX_white_togue;
	public AudioClip SFX_grey_togue;
	public AudioClip SFX_enemy_togue;
	public AudioClip SFX_enemy_hit;
	public AudioClip[] SFX_enemy_panic;
	/// <summary>
	/// Static, so one panic sound per round is shared by all enemies until resetFearSFX clears it.
	/// </summary>
	private static bool lastFearSFX_ = false;
	public AudioClip SFX_hit_shine;
	/// <summary>
	/// Static index into SFX_enemy_run, shared by all enemies so successive cascade victims play
	/// successive run clips.
	/// </summary>
	public static int lastRunSFX = 0;
	public AudioClip[] SFX_enemy_run;
	public AudioClip SFX_hit_thunder;
	public AudioClip SFX_meteor_ogmios;
	/// <summary>
	/// Electrocution callback, held apart from endTarget until the animation ends and then copied
	/// over or passed to a bomb detonation.
	/// </summary>
	private GameObject end_electrucuted_target;
	private string end_electrucuted_selector;
	private bool frozen;
	public AudioClip SFX_hit_elipha;
	public AudioClip SFX_hit_bomb2;
	/// <summary>
	/// Set when explodeNeighbours starts any neighbour reaction or shield; if nothing was started,
	/// WaitUntilBomb pauses for the full bomb duration itself.
	/// </summary>
	private bool waited;
	public AudioClip SFX_enemy_xusked;
	public AudioClip SFX_hit_low;
	public AudioClip SFX_gameover_jump;
	public AudioClip SFX_enemy_tobomb;
	public AudioClip SFX_hit_bomb;


	#region First steps

	/// <summary>
	/// Public entry used after taking an enemy from the pool; all setup happens in
	/// initWithInitialPosition.
	/// </summary>
	public void enemyWithInitialPosition(Vector2 initialPosition, Vector2 finalPosition, Config.SpriteColor spriteColor)
	{
		initWithInitialPosition(initialPosition, finalPosition, spriteColor);
	}

	public void StopBombParticles()
	{

	}

	/// <summary>
	/// Resets all per-life state, because a pooled enemy comes back carrying whatever its previous
	/// death left on it.
	/// </summary>
	private void initWithInitialPosition(Vector2 initialPosition, Vector2 finalPositionIn, Config.SpriteColor _spriteColor)
	{
		spriteColor = _spriteColor;

		// Must run first: it rebinds the skin and animator that the colorblind marker and idle()
		// rely on.
		setupAnimationsWithSpriteColor();

		finalPosition = finalPositionIn;

		kEnemyBombExplosionDuration = 6 * kEnemyBombExplosionFrameInterval;

		// The enemy spawns at initialPosition with z -5; SetupZ then slides it to finalPosition.
		this.transform.position = initialPosition;

		PositionUtilities.SetZ(transform, -5);

		endTarget = null;
		endSelector = null;

		isSelected = false;
		isBeingHit = false;
		isCarbonized = false;
		connected = true;
		hasTreasure = true;
		isScreaming = false;

		// Zero-duration tints restore the skin and shadow colour, undoing the Color.clear tint
		// that a bomb detonation applies.
		StartCoroutine(TintTo.GetThis().Run(enemy.transform, 0, Color.white));
		StartCoroutine(TintTo.GetThis().Run(transform.Find("shadow"), 0, Color.white));

		// -1 marks the enemy as unplaced; SetupZ polls until the grid assigns real coordinates.
		column = row = -1;
		columnIsEven = false;

		delayBetweenCascadeExplosion = 0;

		DelayDestroy.Run(ice, 0);

		cascadeAnimation = false;

		delayBeetweenBlinkAndExplosion = 0;

		explodingNeighours = 0;
		
		// Started before the grid coordinates are known; it finishes the entry move and then waits
		// for them.
		StartCoroutine(SetupZ());

		// The colour-blind marker sits at local (35, -35, -1) on the skin, faded in with zero
		// duration, and is shown only for colours up to kLastValidColor while the player option is
		// on.
		Transform colorblind = Colorblind.Init(this.enemy.transform, Config.GetThis().StringForColor(spriteColor), PlayerData.GetThis().colorBlindActivated);
		StartCoroutine(FadeTo.GetThis().Run(colorblind, 0, 1));
		colorblind.localPosition = new Vector3(35, -35, -1);
		colorblind.gameObject.SetActive((spriteColor <= Config.GetThis().kLastValidColor) && PlayerData.GetThis().colorBlindActivated);

		// Drops any shield that a previous life left on the skin.
		removeShield();


		// Clears a leftover child named bomb_explosion if one is still attached.
		if (transform.Find("bomb_explosion") != null)
			DelayDestroy.Run(transform.Find("bomb_explosion").gameObject, 0);
	}

	/// <summary>
	/// Moves to finalPosition at z -20 over 0.1 seconds, then waits until row or column is no
	/// longer -1 before replacing z with the grid depth, so depth is never computed from unassigned
	/// coordinates.
	/// </summary>
	IEnumerator SetupZ()
	{
		Vector3 destini_position = new Vector3(finalPosition.x, finalPosition.y, -20);
		yield return StartCoroutine(MoveTo.Run(this.transform, kEnemyInitialHitMovementDuration, destini_position, MoveTo.Movement.Lineal));

		while (this.row == -1 && this.column == -1)
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0));

		PositionUtilities.SetZ(this.transform, calculateZOrder());
	}

	/// <summary>
	/// Picks the animator controller and the shader hue, saturation and value for spriteColor,
	/// attaches the white aura or bomb particles as needed, and ends in the idle pose.
	/// </summary>
	private void setupAnimationsWithSpriteColor()
	{
		enemy = transform.Find("Skin").gameObject;
		enemy.gameObject.SetActive(true);
		PositionUtilities.SetZ(enemy.transform, 50);
		
		enemy_animation = enemy.GetComponent<Animator>();
		enemy_animation.speed = 1;

		StartCoroutine(TintTo.GetThis().Run(transform, 0, new Color(1, 1, 1)));

		// Value offset passed to every shader branch: 0 normally, -0.9 when the layer asks for
		// darkened sprites, alongside a tint of about 0.125 grey.
		float price_change = 0;
		if (GameLayer.GetThis().spritesToblack)
		{
			StartCoroutine(TintTo.GetThis().Run(transform, 0, new Color(0.1254f, 0.1254f, 0.1254f)));
			price_change = -0.9f;
		}



		// White, grey and both bomb colours have their own controllers and zero hue and saturation
		// shifts; any other colour shares one controller chosen by city type and is recoloured
		// through the shader.
		switch (spriteColor)
		{
			case Config.SpriteColor.kWhite:
				enemy_animation.runtimeAnimatorController = enemy_white;
				enemy.GetComponent<Renderer>().material.SetFloat("_HueAdjust", 0);
				enemy.GetComponent<Renderer>().material.SetFloat("_SaturationAdjust", 0);
				enemy.GetComponent<Renderer>().material.SetFloat("_ValueAdjust", price_change);
				break;
			case Config.SpriteColor.kGrey:
				enemy_animation.runtimeAnimatorController = enemy_grey;
				enemy.GetComponent<Renderer>().material.SetFloat("_HueAdjust", 0);
				enemy.GetComponent<Renderer>().material.SetFloat("_SaturationAdjust", 0);
				enemy.GetComponent<Renderer>().material.SetFloat("_ValueAdjust", price_change);
				break;
			case Config.SpriteColor.kBombA:
				enemy_animation.runtimeAnimatorController = enemy_bombA;
				enemy.GetComponent<Renderer>().material.SetFloat("_HueAdjust", 0);
				enemy.GetComponent<Renderer>().material.SetFloat("_SaturationAdjust", 0);
                enemy.GetComponent<Renderer>().material.SetFloat("_ValueAdjust", price_change);
                break;
			case Config.SpriteColor.kBombB:
				enemy_animation.runtimeAnimatorController = enemy_bombB;

				enemy.GetComponent<Renderer>().material.SetFloat("_HueAdjust", 0);
				enemy.GetComponent<Renderer>().material.SetFloat("_SaturationAdjust", 0);
				enemy.GetComponent<Renderer>().material.SetFloat("_ValueAdjust", price_change);
				break;
			default:
				if (PlayerData.GetThis().currentCityType == City.Type.Time)
					enemy_animation.runtimeAnimatorController = enemy_time;
				else if (PlayerData.GetThis().currentCityType == City.Type.Puzzle)
					enemy_animation.runtimeAnimatorController = enemy_puzzle;
                else
                    enemy_animation.runtimeAnimatorController = enemy_normal;
                
                // x is used as the hue shift and y as the saturation shift for this colour in the
                // current city type.
                Vector2 color_hsv = Config.GetThis().colorizeForColor(spriteColor, PlayerData.GetThis().currentCityType);
                enemy.GetComponent<Renderer>().material.SetFloat("_HueAdjust", color_hsv.x);
                enemy.GetComponent<Renderer>().material.SetFloat("_SaturationAdjust", color_hsv.y);
                enemy.GetComponent<Renderer>().material.SetFloat("_ValueAdjust", price_change);
				break;
		}

        GetComponent<Collider2D>().enabled = true;

		if (spriteColor == Config.SpriteColor.kWhite)
		{
			GameObject aura;
			// Reuses an aura already parented from a previous life, otherwise takes one from the
			// pool; a random start phase keeps neighbouring white enemies out of step.
			if (transform.Find("aura_white"))
				aura = transform.Find("aura_white").gameObject;
			else
				aura = CacheManager.GetThis().GetFromCache("aura_white", "objects");
			aura.transform.parent = transform;
			aura.transform.localPosition = new Vector3(0, 30, enemy.transform.localPosition.z + 1);
			aura.GetComponent<Animator>().Play("aura", -1, UnityEngine.Random.Range(0.0f, 1));
		} else
		{
			// A non-white enemy must not keep the aura from an earlier white life.
			if (transform.Find("aura_white") != null)
				DelayDestroy.Run(transform.Find("aura_white").gameObject, 0);
		}

		if (isBomb())
		{
			// Bomb particles sit at local (50, 50, -1); non-bombs drop any particles left from a
			// previous bomb life.
			GameObject boom = CacheManager.GetThis().GetFromCache("enemy_bomb", "particles");
			boom.transform.parent = this.transform;
			boom.transform.localPosition = new Vector3(50, 50, -1);
		} else
		{
			if (transform.Find("enemy_bomb"))
				DelayDestroy.Run(transform.Find("enemy_bomb").gameObject, 0);
		}

		idle();
	}


	#endregion

	#region Queries
	/// <summary>
	/// True for both bomb colours. Bombs skip the hit animation, detonate instead of plain removal
	/// in several death paths, and use the bomb immunity rules.
	/// </summary>
	public bool isBomb()
	{
		return (spriteColor == Config.SpriteColor.kBombA) || (spriteColor == Config.SpriteColor.kBombB);
	}

	/// <summary>
	/// Hex neighbour lookup. N and S step one row; the four diagonal directions step one column,
	/// and k adds a row offset that depends on column parity. Example at column 3, row 5, odd
	/// column (k = 0): NW gives (4, 5) and SW gives (4, 6); in an even column (k = -1) they give
	/// (4, 4) and (4, 5). The W directions go to column + 1 and the E ones to column - 1. Any other
	/// latitude returns null; otherwise the grid lookup is returned as is.
	/// </summary>
	public Enemy neighbourWithLatitude(Config.Latitude lat) {
		int col = -1;
		int row = -1;
		int k = this.columnIsEven ? -1 : 0;
		
		switch(lat)
		{
			case Config.Latitude.N:
				col = this.column + 0; row = this.row - 1;
				break;
			case Config.Latitude.S:
				col = this.column + 0; row = this.row + 1;
				break;
			case Config.Latitude.NW:
				col = this.column + 1; row = this.row + (0+k);
				break;
			case Config.Latitude.SW:
				col = this.column + 1; row = this.row + (1+k);
				break;
			case Config.Latitude.NE:
				col = this.column - 1; row = this.row + (0+k);
				break;
			case Config.Latitude.SE:
				col = this.column - 1; row = this.row + (1+k);
				break;
			default:
				return null;
		}
		return EnemyGrid.GetThis().enemyAtColumn(col, row);
	}

	// Metodo que calcula la Z del enemigo segun columna y fila
	public float calculateZOrder()
	{
		// Rows are 4 apart in depth and odd columns add 2, so no two cells share a z. Row 3 gives
		// -12 in an even column and -14 in an odd one, and higher rows get more negative z.
		int add = this.columnIsEven ? 0 : 2;

		return - ((this.row*4.0f) + add);
	}

	/// <summary>
	/// Collects the non-null neighbours over every latitude from 0 to kLastLatitude, so the result
	/// holds zero to six enemies.
	/// </summary>
	public List<Enemy> neighbours()
	{
		List<Enemy> _neighbours = new List<Enemy>();
		
		for (int i = 0; i <=(int)Config.GetThis().kLastLatitude; i++ )
		{
			Enemy neighbour = neighbourWithLatitude((Config.Latitude) i);
			if (neighbour!=null) {
				_neighbours.Add(neighbour);
			}
		}
		
		return _neighbours;
	}
	
	/// <summary>
	/// Flood fill over same-coloured neighbours. templist works as a stack, popping its last
	/// element, and connected serves as both the visited set and the result, so each enemy is added
	/// once and this enemy is always first. Contains is a linear scan, so the cost grows with the
	/// square of the group size.
	/// </summary>
	public List<Enemy> colorConnectedEnemies()
	{
		List<Enemy>                 connected       = new List<Enemy>(new Enemy[] { this });
		List<Enemy>                 templist        = new List<Enemy>();
		
		templist.Add(this);
		
		while (templist.Count>0) {
			Enemy         current = templist[templist.Count-1];
			templist.Remove(current);
			for (int i = 0; i <= (int)Config.GetThis().kLastLatitude; i++)
			{
				Enemy neighbour = current.neighbourWithLatitude((Config.Latitude) i);
				if ((neighbour != null)  && (neighbour.spriteColor == this.spriteColor) && (!connected.Contains(neighbour))) {
					connected.Add(neighbour);
					templist.Add(neighbour);
				}
			}
		}
		
		return connected;
	}
	#endregion

	#region Actions
	
	/// <summary>
	/// Final step of most death paths. Returns pooled children to the cache, lowers the grid's
	/// colour count, empties this cell, counts an exiled enemy and then notifies endTarget if one
	/// is set. The object is then reset to idle, unscaled and unrotated, with no animator
	/// controller, and handed to DelayDestroy, so init must run again before reuse.
	/// </summary>
	public void removeFromGrid()
	{
		if ((this.spriteColor == Config.SpriteColor.kWhite) && (transform.Find("aura_white")!=null)) {
			CacheManager.GetThis().ReturnToCache(transform.Find("aura_white").gameObject);
		}
		
		if (transform.Find("bomb_explosion"))
			CacheManager.GetThis().ReturnToCache(transform.Find("bomb_explosion").gameObject);

		if (transform.Find("enemy_bomb"))
			CacheManager.GetThis().ReturnToCache(transform.Find("enemy_bomb").gameObject);

		// The grid slot is cleared before the callback, so a receiver counting finished deaths
		// already sees this cell empty.
		EnemyGrid.GetThis().decrementColorCountForColor(spriteColor);
		EnemyGrid.GetThis().setVoidEnemyAtColumn(this.column, this.row);

		PlayerData.GetThis().addExiledMinix();

		// SendMessage with default options requires a method named endSelector on endTarget.
		if (endTarget != null)
		  endTarget.SendMessage(endSelector);

		removeShield();

		// Preparamos el enemigo para la reutilizacion
		this.status = Status.Idle;
		this.DoIdleAnimation();
		this.isScreaming = false;
		this.enemy_animation.runtimeAnimatorController = null;
		enemy.transform.eulerAngles = Vector3.zero;
		transform.localScale = Vector3.one;
		this.enemy.transform.localPosition = new Vector3(0, 0, 0);

		DelayDestroy.Run(this.gameObject, 0);
	}

	#region Poderes golem

	public bool immuneToWarlock(Warlock warlock)
	{
		// A missing warlock never grants immunity.
		if (!warlock) {
			return false;
		}
		return ImmuneToWarlockType(warlock.type);
	}
	
	/// <summary>
	/// Type None grants no immunity. Bomb rules are checked before white and grey, so a bomb never
	/// falls through to the colour rules; every other colour uses the shared colour table.
	/// </summary>
	public bool ImmuneToWarlockType(Warlock.Type warlockType)
	{
		if (warlockType == Warlock.Type.None)
			return false;
		
		if (isBomb()) {
			return Warlock.BombImmunityForWarlock(warlockType);
		}
		
		if (this.spriteColor == Config.SpriteColor.kWhite) {
			return Warlock.WhiteImmunityForWarlock(warlockType);
		}
		
		if (this.spriteColor == Config.SpriteColor.kGrey) {
			return Warlock.GreyImmunityForWarlock(warlockType);
		}
		
		return Warlock.ColorImmunityForWarlock(warlockType);
	}
	#endregion

	#region Animaciones

	private void hideShadow()
	{
		if (transform.Find("shadow"))
			transform.Find("shadow").gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns to the resting pose unless dying; a screaming enemy resumes screaming instead of
	/// idling.
	/// </summary>
	private void idle()
	{
		if (status != Status.Dying)
		{
			status = Status.Idle;
			if (!isScreaming)
				DoIdleAnimation();
			else
				doScreamAnimation();
		}
	}

	void DoIdleAnimation ()
	{
		animateRandomStartByName("idle");
	}

	/// <summary>
	/// Starts the state at a random normalized time between factor and 1 so neighbours don't
	/// animate in step; does nothing without an animator.
	/// </summary>
	private void animateRandomStartByName(string animation_name, float factor = 0)
	{
		if (enemy_animation != null)
			enemy_animation.Play(animation_name, -1, UnityEngine.Random.Range(factor, 1.0f));
	}

	/// <summary>
	/// Tongue flick with a colour-specific sound, played only when the enemy is idle, not screaming
	/// and not selected.
	/// </summary>
	public void doRandomAnimation()
	{

		if ((status==Status.Idle)
		    && !isScreaming
		    && !isSelected)
		{
			if (enemy_animation!=null) enemy_animation.Play("tongue");
			
			if (spriteColor==Config.SpriteColor.kWhite) {
				AudioManager.PlaySound(SFX_white_togue, false, "SFX");
			} else if (spriteColor==Config.SpriteColor.kGrey) {
				AudioManager.PlaySound(SFX_grey_togue, false, "SFX");
			} else {
				AudioManager.PlaySound(SFX_enemy_togue, false, "SFX");
			}
		}
	}

	/// <summary>
	/// Plays walk for positive jumps and the fear push for negative ones. Each jump lasts 12 × 0.04
	/// = 0.48 seconds, so -2 jumps plays fear for 0.96 seconds. With 0 jumps the status stays
	/// Walking, and no animation or idle() call happens.
	/// </summary>
	public IEnumerator moveWithJumps(int jumps)
	{
		status = Status.Walking;
		isScreaming = false;
		
		if (jumps!=0) {
			if (jumps>0)
				doWalkAnimation();
			else
				doPushAnimation();
			
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kEnemyWalkFrameInterval*12 * Mathf.Abs((float) jumps)));
			
			idle();
		}
	}

	void doWalkAnimation ()
	{
		// Grey and bomb enemies start walk anywhere in the cycle; other colours start at least 20%
		// in.
		if (spriteColor == Config.SpriteColor.kGrey || isBomb())
			animateRandomStartByName("walk");
		else
			animateRandomStartByName("walk", 0.2f);

    }

	public void hit() {
		// Only idle enemies react. The pooled hit effect is released after 0.6 seconds, and bombs
		// get the knock-back and sound but keep their animation.
		if (status==Status.Idle) {

			isBeingHit = true;
			
			StartCoroutine(hit_position());

			GameObject hit = CacheManager.GetThis().GetFromCache("hit", "objects");
			hit.transform.parent = transform;
			hit.transform.localPosition = new Vector3(0, 0, -1);
			hit.GetComponent<Animator>().Play("hit");
			DelayDestroy.Run(hit, 0.6f);

			AudioManager.PlaySound(SFX_enemy_hit, false, "SFX");

            if (!isBomb())
            {
                if (enemy_animation != null)
                    enemy_animation.Play("hit");

                StartCoroutine(hitDidEnd());
			}
		}
	}


	/// <summary>
	/// Knocks the body 14 units right over 0.1 seconds and back again, ending where it started.
	/// </summary>
	IEnumerator hit_position ()
	{
		yield return StartCoroutine(MoveBy.Run(this.transform, kEnemyHitBackMovementDuration, Vector3.right * kEnemyHitBackMovement));
		yield return StartCoroutine(MoveBy.Run(this.transform, kEnemyHitBackMovementDuration, Vector3.left * kEnemyHitBackMovement));
	}

	/// <summary>
	/// Polls the animator on each yield until the current state reaches normalized time 1, then
	/// clears isBeingHit. If the enemy started dying in the meantime it switches to the fear pose
	/// instead of idle, because doFearAnimation was blocked while isBeingHit was true.
	/// </summary>
	public IEnumerator hitDidEnd()
	{
		AnimatorStateInfo info;
		do
		{
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0));
			info = enemy_animation.GetCurrentAnimatorStateInfo(0);
			
		} while (info.normalizedTime < 1);
		
		isBeingHit = false;
		if (status!= Status.Dying)
		  idle();
		else
		  doFearAnimation();
	}

	public void doFearAnimation()
	{
		// Blocked while a hit or carbonized animation is showing; runNextFearSFX plays at most one
		// panic sound per round.
		if (!isBeingHit && !isCarbonized) {
			runNextFearSFX();
			if (enemy_animation!=null) enemy_animation.Play("fear");
		}
	}

	public void doScreamAnimation()
	{
		// isScreaming is set even when the animation is blocked, so a later idle() picks the
		// scream.
		isScreaming = true;
		if (!isBeingHit && !isCarbonized) {
			animateRandomStartByName("scream");
		}
	}

	private void doPushAnimation()
	{
		runNextFearSFX();
		animateRandomStartByName("fear");
	}

	private void runNextFearSFX()
	{
		// Only the first call after resetFearSFX plays, using a random clip from SFX_enemy_panic.
		if (!lastFearSFX_)
		{
			lastFearSFX_ = true;
			AudioManager.PlaySound(SFX_enemy_panic[UnityEngine.Random.Range(0, SFX_enemy_panic.Length)], false, "SFX");
		}
	}
	
	public static void resetFearSFX()
	{
		lastFearSFX_ = false;
	}


	/// <summary>
	/// Clears screaming at once but returns to idle only after delay seconds.
	/// </summary>
	public IEnumerator stopScreamAnimation(float delay) {
		isScreaming = false;
		
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delay));
		idle();
	}

	public void Select() {
		// Selection is accepted only while idle; unselect always clears it and goes through
		// idle(), which leaves dying enemies alone.
		if (status == Status.Idle) {
			isSelected = true;
			if (enemy_animation!=null) enemy_animation.Play("selected");
		}
	}

	public void unselect() {
		isSelected = false;
		idle();
	}
	#endregion

	#region Destruccion
	/// <summary>
	/// Combo death: fear pose, 0.1 seconds, shine sound, 0.2 seconds, the blink aura for 0.5
	/// seconds, then delay seconds before comboExplode. With delay 0.3 that is about 1.1 seconds
	/// plus frame waits. An enemy that is already dying sends the callback at once, so the caller's
	/// count of replies still completes.
	/// </summary>
	public IEnumerator ComboDestructionWithEndTarget(GameObject _endTarget, string _endSelector, float delay) {
		if (status != Status.Dying) {
			status = Status.Dying;
			this.endTarget = _endTarget;
			this.endSelector = _endSelector;
			this.delayBeetweenBlinkAndExplosion = delay;
			
			doFearAnimation();
			
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kEnemyInitialHitMovementDuration));
			
			yield return StartCoroutine(addBlinkAura());
		} else {
			_endTarget.SendMessage(_endSelector);
		}
	}

	/// <summary>
	/// Variant used after carbonizing. It has no Dying check because the caller has already set it,
	/// and it waits delay before the blink as well as after it.
	/// </summary>
	private IEnumerator bombedComboDestructionWithEndTarget(GameObject target, string selector, float delay)
	{
		this.endTarget = target;
		this.endSelector = selector;
		this.delayBeetweenBlinkAndExplosion = delay;
		
		doFearAnimation();
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(this.delayBeetweenBlinkAndExplosion));
		yield return StartCoroutine(addBlinkAura());
	}

	/// <summary>
	/// Plays the shine, waits 0.2 seconds, then shows the pooled blink aura for 0.5 seconds before
	/// handing over to endBlinkAura.
	/// </summary>
	IEnumerator addBlinkAura()
	{
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0));
		AudioManager.PlaySound(SFX_hit_shine, false, "SFX");
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kEnemyComboDissappearTime));
		
		aura_combo = CacheManager.GetThis().GetFromCache("aura_combo", "objects");
		StartCoroutine(TintTo.GetThis().Run(aura_combo.transform, 0, new Color(1, 1, 1)));
		aura_combo.transform.parent = this.transform;
		aura_combo.transform.localPosition = Vector3.zero;
		aura_combo.GetComponent<Animator>().Play("blink");
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0.5f));
		
		yield return StartCoroutine(endBlinkAura());
	}

	public IEnumerator endBlinkAura()
	{
		// Waits delayBeetweenBlinkAndExplosion, then returns the aura to the pool and clears the
		// field before exploding.
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delayBeetweenBlinkAndExplosion));
		
		CacheManager.GetThis().ReturnToCache(aura_combo);
		aura_combo = null;
		
		yield return StartCoroutine(comboExplode());
	}
	
	// ===
	// comboExplode
	// ===
	IEnumerator comboExplode() {
		// Bombs leave the grid with no explosion or soul. Other colours play the explosion at grid
		// explosion depth, release a soul after 0.2 seconds and then leave the grid.
		if (isBomb()) {
			removeFromGrid();
		} else
		{
			cascadeSound();

			var explosion = CacheManager.GetThis().GetFromCache("explosion", "objects");
			StartCoroutine(TintTo.GetThis().Run(explosion.transform, 0, new Color(1.0f, 1.0f, 1.0f)));
			explosion.transform.position = this.transform.position;
			PositionUtilities.SetZ(explosion.transform, EnemyGrid.GetThis().zGridExplosionAura);
			explosion.GetComponent<Animator>().Play("explosion");
			DelayDestroy.Run(explosion, 2);
			
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kDelayBeforeSoulEffect));
			
			AddSoul();
			
			removeFromGrid();
		}
	}


	/// <summary>
	/// Same as cascadeDestructionWithIndex except that there is no shine sound and the blink lasts
	/// delay + 0.4 seconds instead of 0.4.
	/// </summary>
	public IEnumerator tutorialCascadeDestructionWithIndex(int index, GameObject target, string selector, float delay)
	{
		if (status != Status.Dying)
		{
			status = Status.Dying;
			doFearAnimation();
			endTarget = target;
			endSelector = selector;

			this.delayBetweenCascadeExplosion = index*kEnemyCascadeTimeBetweenEnemies;

			// ======= Aura 1
			aura_combo = CacheManager.GetThis().GetFromCache("aura_combo", "objects");
			StartCoroutine(TintTo.GetThis().Run(aura_combo.transform, 0, new Color(1, 1, 1)));
			aura_combo.transform.parent = this.transform;
			aura_combo.transform.localPosition = Vector3.zero;
			aura_combo.GetComponent<Animator>().Play("blink");
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delay + kEnemyComboToCascadeDelay));
			CacheManager.GetThis().ReturnToCache(aura_combo);
			aura_combo = null;

			yield return StartCoroutine(cascadeMovement());
		}
	}

	/// <summary>
	/// Cascade death for the enemy at position index in the chain: it marks Dying, blinks for 0.4
	/// seconds, then flies off and explodes through cascadeMovement. A repeat call on a dying enemy
	/// does nothing and sends no callback.
	/// </summary>
	public IEnumerator cascadeDestructionWithIndex(int index, GameObject target, string selector)
	{
		if (status!= Status.Dying) {
			status = Status.Dying;
			doFearAnimation();
			
			this.endTarget = target;
			this.endSelector = selector;
			this.delayBetweenCascadeExplosion = index*kEnemyCascadeTimeBetweenEnemies;
			
			AudioManager.PlaySound(SFX_hit_shine, false, "SFX");
			
			// ======= Aura 1
			aura_combo = CacheManager.GetThis().GetFromCache("aura_combo", "objects");
			StartCoroutine(TintTo.GetThis().Run(aura_combo.transform, 0, new Color(1, 1, 1)));
			aura_combo.transform.parent = this.transform;
			aura_combo.transform.localPosition = Vector3.zero;
			aura_combo.GetComponent<Animator>().Play("blink");
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kEnemyComboToCascadeDelay));
			CacheManager.GetThis().ReturnToCache(aura_combo);
			aura_combo = null;
			
			yield return StartCoroutine(cascadeMovement());
		}
	}

	/// <summary>
	/// The flight time grows with the stored stagger: index 3 gives 0.45 + 0.4 = 0.85 seconds, and
	/// cascadeExplode starts 0.06 seconds earlier, at 0.79. MoveBy is started without waiting, so
	/// the wait below controls the timing.
	/// </summary>
	private IEnumerator cascadeMovement()
	{
		cascadeAnimation = true;
		
		removeShield();
		
		runNextRunSFX();
		
		float movementX = UnityEngine.Random.Range(kEnemyCascadeMinMovX, kEnemyCascadeMaxMovX);
		// X lies in [150, 250] and is applied leftward; Y lies in [0, 125] minus 62.5, giving
		// [-62.5, 62.5].
		float movementY = UnityEngine.Random.Range(0, kEnemyCascadeMaxMovY) - kEnemyCascadeMaxMovY / 2;

		StartCoroutine(MoveBy.Run(this.transform, 
		                          delayBetweenCascadeExplosion + kEnemyCascadeMovementDuration,
		                          new Vector3(-movementX, movementY, this.transform.position.z)));
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delayBetweenCascadeExplosion + kEnemyCascadeMovementDuration - kEnemyCascadeTimeBeforeMovementEnds));
		yield return StartCoroutine(cascadeExplode());
	}

	private void runNextRunSFX()
	{
		// Plays clips in order, one per call, and stays silent once the shared index passes the
		// end of SFX_enemy_run, until resetRunSFX.
		if (lastRunSFX < SFX_enemy_run.Length)
		{
			AudioManager.PlaySound(SFX_enemy_run[lastRunSFX], false, "SFX");
			lastRunSFX++;
		}
	}
	
	public static void resetRunSFX()
	{
		lastRunSFX = 0;
	}

	/// <summary>
	/// Shows lightning at this position with a random tilt of ±25 degrees, plays thunder and impact
	/// sounds, and adds extra particles and a sound for bombs. After 0.1 seconds the burst effects
	/// start and the skin is hidden. After 0.2 seconds more the lightning returns to the pool, a
	/// soul is released and the enemy leaves the grid.
	/// </summary>
	private IEnumerator cascadeExplode()
	{
		Transform lightning = CacheManager.GetThis().GetFromCache("lightning", "objects").transform;
		StartCoroutine(TintTo.GetThis().Run(lightning.transform, 0, new Color(1, 1, 1)));
		lightning.transform.position = this.transform.position;
		PositionUtilities.SetZ(lightning, EnemyGrid.GetThis().zGridLightningDestruction);
		lightning.eulerAngles = new Vector3(0,0,UnityEngine.Random.Range(-25f,25f));
		lightning.GetComponent<Animator>().Play("idle");

		AudioManager.PlaySound(SFX_hit_thunder, false, "SFX");
		
		cascadeSound();
		
		if (isBomb())
		{
			ActiveBombExplosionParticles();
			bombExplodesSound();
		}

		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kDelayAfterLightning));
		
		AfterLightningEffects();
		
		this.enemy.SetActive(false);
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kDelayBeforeSoulEffect));
		
		CacheManager.GetThis().ReturnToCache(lightning.gameObject);
		AddSoul();
		this.removeFromGrid();
	}

	/// <summary>
	/// Meteor death: waits 0.4 + index × 0.15 seconds (index 2 gives 0.7) before launching. An
	/// enemy that is already dying is ignored and sends no callback.
	/// </summary>
	public IEnumerator meteoriteDestructionWithIndex(int index, GameObject target, string selector)
	{
		if (status!= Status.Dying) {
			status = Status.Dying;
			
			doFearAnimation();
			
			this.endTarget = target;
			this.endSelector = selector;
			
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kEnemyComboToCascadeDelay + index*kEnemyCascadeTimeBetweenEnemies));
			
			yield return StartCoroutine(meteoriteDestruction());
		}
	}
	
	private void meteoriteSound()
	{
		AudioManager.PlaySound(SFX_meteor_ogmios, false, "SFX");
	}

	private IEnumerator meteoriteDestruction()
	{
		// Spawned under the enemy's parent at local (-150, 550, -205).
		GameObject meteorite = CacheManager.GetThis().GetFromCache("meteorite", "objects");
		StartCoroutine(TintTo.GetThis().Run(meteorite.transform, 0, new Color(1, 1, 1)));
		meteorite.transform.parent = transform.parent;
		meteorite.transform.localPosition = new Vector3(-150, 550, -205);

		// The tail stays attached to the pooled meteorite, so it is only added once.
		if (meteorite.transform.Find("meteorite_tail") == null) {
			GameObject m_tail = CacheManager.GetThis().GetFromCache("meteorite_tail", "particles");
			m_tail.transform.parent = meteorite.transform;
			m_tail.transform.localPosition = new Vector3(75, 75, 1);
		}
		
		// Sound and impact follow only once the flight coroutine has finished.
		yield return StartCoroutine(LaunchMeteorite(meteorite));

		meteoriteSound();
		meteoriteImpact();
	}
	
	/// <summary>
	/// For time seconds, turns the meteorite each frame to face destination from its current
	/// position, adding 27 degrees to the computed angle.
	/// </summary>
	private IEnumerator RotateMeteorite(GameObject meteorite, float time, Vector3 destination)
	{
		float accumTime = 0;
		
		while(accumTime < time)
		{
			float angle = Mathf.Rad2Deg * Utils.calcAngleWithPoints(destination.x, destination.y,
			                                                    meteorite.transform.position.x, meteorite.transform.position.y);
			meteorite.transform.eulerAngles = Vector3.back * (angle + 27);
			
			accumTime += Time.deltaTime;
			yield return null;
		}
	}
	
	private IEnumerator LaunchMeteorite(GameObject meteorite)
	{
		// The target is 65 left and 74 below the enemy's local position, at the meteorite's depth;
		// rotation runs alongside the 0.5-second linear move.
		Vector3 destiny = transform.localPosition - new Vector3(65, 74, 0);
		destiny.z = -205;
		this.StartCoroutine(RotateMeteorite(meteorite, 0.5f, destiny));
		yield return StartCoroutine(MoveTo.Run(meteorite.transform, 0.5f, destiny, MoveTo.Movement.Lineal));
		
		DelayDestroy.Run(meteorite, 0);
	}

	/// <summary>
	/// Places a ring explosion and two particle bursts. Bombs then detonate with the stored
	/// callback instead of being removed directly, so the bomb's own chain decides when it leaves
	/// the grid.
	/// </summary>
	private void meteoriteImpact()
	{
		var explosion = CacheManager.GetThis().GetFromCache("explosion", "objects");
		StartCoroutine(TintTo.GetThis().Run(explosion.transform, 0, new Color(1, 1, 1)));
		explosion.transform.position = transform.position;
		explosion.GetComponent<Animator>().Play("ring_explosion");
		DelayDestroy.Run(explosion, 2);

		GameObject ring = CacheManager.GetThis().GetFromCache("meteorite_explosion_ring", "particles");
		StartCoroutine(TintTo.GetThis().Run(ring.transform, 0, new Color(1, 1, 1)));
		ring.transform.parent = transform.parent;
		ring.transform.localPosition = new Vector3(transform.position.x, transform.position.y, -205);
		DelayDestroy.Run(ring, 2);

		GameObject star = CacheManager.GetThis().GetFromCache("meteorite_explosion", "particles");
		StartCoroutine(TintTo.GetThis().Run(star.transform, 0, new Color(1, 1, 1)));
		star.transform.parent = transform.parent;
		star.transform.localPosition = new Vector3(transform.position.x, transform.position.y, -206);
		DelayDestroy.Run(star, 2);

		if (isBomb())
		{
			detonateDyingBombWithEndTarget(endTarget, endSelector);
		} else {
			removeFromGrid();
		}
	}
	
	/// <summary>
	/// Electrocution: marks Dying, plays the electrocuted state and keeps the callback in separate
	/// fields until endElectrutecAnimation. An enemy that is already dying answers the callback at
	/// once.
	/// </summary>
	public void electrocuteDestructionWithEndTarget(GameObject _endTarget, string _endSelector)
	{
		if (status != Status.Dying) {
			status = Status.Dying;
			
			this.end_electrucuted_target = _endTarget;
			this.end_electrucuted_selector = _endSelector;
			if (enemy_animation!=null) enemy_animation.Play("electrocuted");
			
			StartCoroutine(endElectrutecAnimation());
		} else {
			 _endTarget.SendMessage(_endSelector);
		}
	}
	
	public IEnumerator endElectrutecAnimation()
	{
		// 65/30 gives about 2.17 seconds before the follow-up.
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds((65.0f/30.0f)));
		
		
		// Bombs detonate with the kept callback; other colours copy it into endTarget and go
		// through the combo explosion.
		if (isBomb()) {
			detonateDyingBombWithEndTarget(this.end_electrucuted_target, this.end_electrucuted_selector);
		} else {
			this.endTarget = this.end_electrucuted_target;
			this.endSelector = this.end_electrucuted_selector;
			StartCoroutine(comboExplode());
		}
	}

	/// <summary>
	/// Picks a vertical offset in [-50, kMaxYPos + 50] before the delay and waits in fear for delay
	/// seconds. It then spins while moving by kMaxXPos horizontally over 0.5 seconds and leaves the
	/// grid.
	/// </summary>
	public IEnumerator ChewingGumDestructionWithDelay(float delay, GameObject target, string selector)
	{
		if (status != Status.Dying) {
			status = Status.Dying;
			this.endTarget = target;
			this.endSelector = selector;
			
			float yVar = Config.kMaxYPos + kEnemyChewingGumExtraYArea;
			float rndY = UnityEngine.Random.Range(0, yVar) - kEnemyChewingGumExtraYArea / 2;
			
			doFearAnimation();
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delay));
			if (enemy_animation!=null) enemy_animation.Play("rotation");
			
			yield return StartCoroutine(MoveBy.Run(this.transform, kEnemyChewingGumMovementDuration, new Vector3(Config.kMaxXPos, rndY, this.transform.position.z)));
			
			this.removeFromGrid();
		}
	}

	/// <summary>
	/// First of two calls: marks Dying, freezes the animator on idle and wraps the enemy in a newly
	/// instantiated ice object under its parent. frozen records that the second call may proceed.
	/// </summary>
	public void paracelsoDestructionFreeze()
	{
		if (status != Status.Dying) {
			status = Status.Dying;
			this.frozen=true;
			
			if (enemy_animation!=null) {
				enemy_animation.Play("idle");
				enemy_animation.speed = 0;
			}
			
			ice = UnityEngine.Object.Instantiate(Resources.Load("enemy_effects/ice")) as GameObject;
			StartCoroutine(TintTo.GetThis().Run(ice.transform, 0, new Color(1, 1, 1)));
			ice.name = "ice";
			ice.transform.parent = transform.parent;
			ice.transform.position = transform.position;
		}
	}
	
	/// <summary>
	/// Second call, which runs only after a freeze. It clears the callback before removeFromGrid,
	/// so this death never reports to an earlier endTarget.
	/// </summary>
	public void paracelsoDestructionExplode()
	{
		if (this.frozen) {
			this.frozen=false;
			
			this.ice.GetComponent<Animator>().Play("ice_destruction");

			this.endTarget = null;
			this.endSelector = null;

			removeFromGrid();
		}
	}

	/// <summary>
	/// Marks Dying ahead of PapusDestructionWithEndTarget, which does not check the status itself.
	/// </summary>
	public void PapusPreDie()
	{
		if (status != Status.Dying) {
			status = Status.Dying;
			doFearAnimation();
		}
	}

	/// <summary>
	/// Bombs detonate with the callback. Other colours play a fire explosion offset by (8, -30) at
	/// grid explosion depth and leave the grid at once, and the effect is released after 1.5
	/// seconds.
	/// </summary>
	public void PapusDestructionWithEndTarget(GameObject _endTarget, string _endSelector)
	{
		if (isBomb()) {
			detonateDyingBombWithEndTarget(_endTarget, _endSelector);
			return;
		} else
		{
			status = Status.Dying;
			cascadeSound();
			
			var explosion = CacheManager.GetThis().GetFromCache("fire_explosion", "objects");
			StartCoroutine(TintTo.GetThis().Run(explosion.transform, 0, new Color(1, 1, 1)));
			explosion.transform.position = transform.position + new Vector3(8, -30, EnemyGrid.GetThis().zGridExplosionDestruction);
			explosion.GetComponent<Animator>().Play("fire_explosion");

			DelayDestroy.Run(explosion.gameObject, 1.5f);
			this.endTarget = _endTarget;
			this.endSelector = _endSelector;
			removeFromGrid();
		}
	}

	void removeShield()
	{
		// Alpha is set to 0 before the shield is returned, so the pooled shield comes back
		// invisible until a show animation plays.
		if (HaveShield())
		{
			shield.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			CacheManager.GetThis().ReturnToCache(shield);
			shield = null;
		}
	}

	/// <summary>
	/// When the field is empty, adopts a child named shield under the skin, so a shield attached
	/// outside this class is still found and cached.
	/// </summary>
	public bool HaveShield()
	{
		if (shield == null)
		{
			Transform sh = enemy.transform.Find("shield");
			if (sh != null)
				shield = sh.gameObject;
		}
			
		return shield != null;
	}

	/// <summary>
	/// Reuses the current shield or takes one from the pool, reparents it to the skin at local z -1
	/// and plays show.
	/// </summary>
	public void showShieldWithFade()
	{
		if (!HaveShield())
		{
			shield = CacheManager.GetThis().GetFromCache("shield", "objects");
			StartCoroutine(TintTo.GetThis().Run(shield.transform, 0, new Color(1, 1, 1)));
		}

		StartCoroutine(TintTo.GetThis().Run(shield.transform, 0, new Color(1, 1, 1)));
		shield.transform.parent = enemy.transform;
		shield.transform.localPosition = new Vector3(0, 0, -1);
		shield.GetComponent<Animator>().Play("show");
	}
	
	/// <summary>
	/// Fades only a visible shield (alpha above 0): plays hide, waits 0.3 seconds, then releases
	/// it.
	/// </summary>
	public IEnumerator removeShieldWithFade()
	{
		if (HaveShield()) {
			if (shield.GetComponent<SpriteRenderer>().color.a > 0) {
				shield.GetComponent<Animator>().Play("hide");
				yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kShieldFadeDuration));
				removeShield();
			}
		}
	}

	/// <summary>
	/// Flashes a shield for 0.4 + 0.3 = 0.7 seconds, then notifies target if one is given. A shield
	/// borrowed only for this flash is returned afterwards; an existing shield is left in place.
	/// </summary>
	public IEnumerator ShowAnimatedShieldWithEndTarget(GameObject target, string selector)
	{
		bool have_shield = HaveShield();
		if (!have_shield)
		{
			shield = CacheManager.GetThis().GetFromCache("shield", "objects");
			StartCoroutine(TintTo.GetThis().Run(shield.transform, 0, new Color(1, 1, 1)));
			shield.transform.parent = enemy.transform;
			shield.transform.localPosition = new Vector3(0, 0, -1);
		}

		shield.GetComponent<Animator>().Play("scale_hide");
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kRegularShieldDuration + kShieldFadeDuration));
		
		if (target != null)
			target.SendMessage(selector);
		
		if (!have_shield)
		{
			CacheManager.GetThis().ReturnToCache(shield);
			shield = null;
		}
	}


	/// <summary>
	/// The detonating bomb starts this on a bomb-immune neighbour. A temporary shield is parented
	/// to the root transform and returned after 2 seconds; an existing shield just plays the
	/// animation.
	/// </summary>
	private IEnumerator ShowBombAnimatedShield()
	{
		bool have_shield = HaveShield();
		if (!have_shield) {
			shield = CacheManager.GetThis().GetFromCache("shield", "objects");
			StartCoroutine(TintTo.GetThis().Run(shield.transform, 0, new Color(1, 1, 1)));
			shield.transform.parent = transform;
			shield.transform.localPosition = new Vector3(0, 0, -1);
		}
		
		shield.GetComponent<Animator>().Play("bomb_scale_hide");
		
		if (!have_shield)
		{
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(2));
			CacheManager.GetThis().ReturnToCache(shield);
			shield = null;
		}
	}
	
	/// <summary>
	/// Flash without a callback; ShowAnimatedShieldWithEndTarget skips SendMessage when target is
	/// null.
	/// </summary>
	public void ShowAnimatedShield()
	{
		StartCoroutine(ShowAnimatedShieldWithEndTarget(null, null));
	}

	/// <summary>
	/// Eaten death: a carnivorous plant appears 80 units below with stone particles as its child,
	/// followed by the panic sound, the fear pose, a hidden shadow and the root animator's
	/// enemy_eated state. After 0.8 seconds come the bite sound, a soul 35 units up and removal. An
	/// enemy that is already dying answers the callback at once.
	/// </summary>
	public IEnumerator eliphaDestructionWithEndTarget(GameObject _endTarget, string _endSelector)
	{
		if (status != Status.Dying) {
			status = Status.Dying;
			this.endTarget = _endTarget;
			this.endSelector = _endSelector;
			
			var plant = CacheManager.GetThis().GetFromCache("carnivorous_plant", "objects");
			StartCoroutine(TintTo.GetThis().Run(plant.transform, 0, new Color(1, 1, 1)));
			plant.transform.localPosition = transform.position + new Vector3(0,-80,EnemyGrid.GetThis().zGridCarnivorousPlant);
			DelayDestroy.Run(plant, 1.5f);

			GameObject stone = CacheManager.GetThis().GetFromCache("stone", "particles");
			StartCoroutine(TintTo.GetThis().Run(stone.transform, 0, new Color(1, 1, 1)));
			stone.transform.parent = plant.transform;
			stone.transform.localPosition = new Vector3(30,0,-2);
			DelayDestroy.Run(stone, 1);
			
			AudioManager.PlaySound(SFX_enemy_panic[UnityEngine.Random.Range(0, 2)], false, "SFX");
			if (enemy_animation!=null) enemy_animation.Play("fear");

			hideShadow();
			
			this.GetComponent<Animator>().Play("enemy_eated");
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(1 - 0.2f));
			
			playBiteSound();
			eliphaDestructionSoulParticles();
			
			removeFromGrid();
		} else {
			_endTarget.SendMessage(_endSelector);
		}
	}
	
	public void TintToNormal()
	{
		// Plays on the root animator, not the skin's; TintToBlack does the same.
		transform.GetComponent<Animator>().Play("to_normal");
	}
	
	public void TintToBlack()
	{
		transform.GetComponent<Animator>().Play("to_black");
	}
	
	private void eliphaDestructionSoulParticles()
	{
		AddSoul(Vector3.up * 35);
	}

	private void playBiteSound()
	{
		AudioManager.PlaySound(SFX_hit_elipha, false, "SFX");
	}
	#endregion

	#region Explosiones
	// ====================================================================
	// =============================== Soul ===============================
	// ====================================================================
	private void AddSoul()
	{
		AddSoul(Vector3.zero);
	}

	private void AddSoul(Vector3 position)
	{
		// position is an offset added to the world position; the soul is placed at grid soul depth
		// and coloured from spriteColor.
		position += this.transform.position;
		
		GameObject soul = CacheManager.GetThis().GetFromCache("soul", "objects");
		soul.transform.position = position;
		PositionUtilities.SetZ(soul.transform, EnemyGrid.GetThis().zGridSoul);
		soul.GetComponent<Soul>().soulWithColor(spriteColor, 0, Soul.SoulAnimation.SoulAnimationVertical);
	}

	// ====================================================================
	// =============================== Lightning ==========================
	// ====================================================================

	// Lightning
	private void AfterLightningEffects()
	{
		// Lightning Particles
		var particles = CacheManager.GetThis().GetFromCache("lightning_explosion", "particles");

		// The lightning particles are released after 0.5 seconds and the big explosion after 2.28;
		// both start white and sit at their own grid depths.
		StartCoroutine(TintTo.GetThis().Run(particles.transform, 0, new Color(1, 1, 1)));
		particles.transform.position = this.transform.position;
		PositionUtilities.SetZ(particles.transform, EnemyGrid.GetThis().zGridLightningParticles);
		particles.GetComponent<ParticleSystem>().Play();
		DelayDestroy.Run(particles, 0.5f);

		// Big Explosion
		var explosion = CacheManager.GetThis().GetFromCache("explosion", "particles");

		StartCoroutine(TintTo.GetThis().Run(explosion.transform, 0, new Color(1, 1, 1)));
		explosion.transform.position = this.transform.position;
		PositionUtilities.SetZ(explosion.transform, EnemyGrid.GetThis().zGridExplosionAura);
		explosion.GetComponent<Animator>().Play("explosion");
		DelayDestroy.Run(explosion, 2.28f);
	}
	#endregion

	#region Detonación de bombas
	// ====================================================================
	// =============================== Detonación de bombas ===============
	// ====================================================================
	
	private IEnumerator detonateBombWithInitialDelay(float delay, GameObject _endTarget, string _endSelector) {
		// Delayed detonation: the delay is 0 for direct calls and 0.48 seconds when one bomb sets
		// off another. A bomb that is already dying answers the callback at once, which keeps the
		// triggering bomb's counter correct.
		if (status != Status.Dying) {
			status = Status.Dying;
			
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(delay));
			
			detonateDyingBombWithEndTarget(_endTarget, _endSelector);
		} else {
			_endTarget.SendMessage(_endSelector);
		}
	}
	
	public void detonateBombWithEndTarget(GameObject _endTarget, string _endSelector)
	{
		StartCoroutine(detonateBombWithInitialDelay(0, _endTarget, _endSelector));
	}
	
	/// <summary>
	/// Core of each detonation path. It stores the callback for removeFromGrid, plays the effects,
	/// starts the neighbour chain and tints the skin and shadow clear. The tints run on
	/// CacheManager's coroutine host, so they do not depend on this object's coroutines.
	/// </summary>
	private void detonateDyingBombWithEndTarget(GameObject _endTarget, string _endSelector)
	{
		this.endTarget = _endTarget;
		this.endSelector = _endSelector;
		
		detonateBombAnimation();
		explodeNeighbours();

		CacheManager.GetThis().StartCoroutine(TintTo.GetThis().Run(enemy.transform, 0, Color.clear));
		CacheManager.GetThis().StartCoroutine(TintTo.GetThis().Run(transform.Find("shadow"), 0, Color.clear));
	}
	
	private void ActiveBombExplosionParticles()
	{
		// Both particle objects are placed at the world position without being parented and are
		// released after 2.5 seconds; the first is named bomb_explosion.
		GameObject bomb_explosion = CacheManager.GetThis().GetFromCache("bomb_explosion", "particles");
		StartCoroutine(TintTo.GetThis().Run(bomb_explosion.transform, 0, new Color(1, 1, 1)));
		bomb_explosion.transform.position = transform.position;
		bomb_explosion.name = "bomb_explosion";
		DelayDestroy.Run(bomb_explosion, 2.5f);
		
		GameObject bomb_smoke = CacheManager.GetThis().GetFromCache("enemy_bomb_explosion", "particles");
		StartCoroutine(TintTo.GetThis().Run(bomb_smoke.transform, 0, new Color(1, 1, 1)));
		bomb_smoke.transform.position = transform.position;
		DelayDestroy.Run(bomb_smoke, 2.5f);
	}
	
	private void detonateBombAnimation()
	{
		EnemyGrid.GetThis().shakeScreen();
		
		ActiveBombExplosionParticles();
		
		enemy_animation.Play("bomb");
		
		// BombB adds an expanding fire effect under the enemy for 0.8 seconds and its own sound;
		// BombA uses the common bomb sound.
		if (spriteColor == Config.SpriteColor.kBombB)
		{
			GameObject fireIntro = CacheManager.GetThis().GetFromCache("Bomb2Fire", "objects");
			StartCoroutine(TintTo.GetThis().Run(fireIntro.transform, 0, new Color(1, 1, 1)));
			fireIntro.transform.parent = transform;
			fireIntro.transform.localPosition = Vector3.zero;
			fireIntro.GetComponent<Animator>().Play("expand");
			DelayDestroy.Run(fireIntro, 0.8f);
			
			AudioManager.PlaySound(SFX_hit_bomb2, false, "SFX");
		} else {
			bombExplodesSound();
		}
	}

	private void ActiveAuraBomb()
	{
		GameObject bomb_aura = CacheManager.GetThis().GetFromCache("aura_bomb", "objects");
		StartCoroutine(TintTo.GetThis().Run(bomb_aura.transform, 0, new Color(1, 1, 1)));
		bomb_aura.transform.parent = transform;
		bomb_aura.transform.localPosition = Vector3.zero;
		bomb_aura.GetComponent<Animator>().Play("bomb");
		DelayDestroy.Run(bomb_aura, 0.5f);
	}
	
	private void explodeNeighbours()
	{
		// BombA targets the six hex neighbours and BombB every enemy in its column. Each
		// vulnerable target that is not yet dying raises explodingNeighours and is told to
		// explode, with this bomb as callback target and neighbourExploded as selector. Immune
		// targets without a shield get a temporary one. WaitUntilBomb then decides when the bomb
		// itself leaves.
		waited = false;
		explodingNeighours = 0;
		if (this.spriteColor == Config.SpriteColor.kBombA)
		{
			foreach (Enemy neighbour in this.neighbours())
			{
				if (enemy != null &&
					!Config.GetThis().ImmunityToBombsForColor(neighbour.spriteColor) &&
				    neighbour.status != Status.Dying)
				{
					waited = true;
					explodingNeighours++;
					neighbour.explodeFromBombWithEndTarget(this.gameObject, "neighbourExploded");
				}
				else if (Config.GetThis().ImmunityToBombsForColor(neighbour.spriteColor))
				{
					if (!neighbour.HaveShield())
					{
						waited = true;
						StartCoroutine(neighbour.ShowBombAnimatedShield());
					}
				}
			}
		} else {
			// A bomb reached through detonateBombWithInitialDelay is already Dying, so the status
			// check skips it in its own column.
			foreach(Enemy enemy in EnemyGrid.GetThis().EnemiesAtColumn(this.column))
			{
				if (enemy!=null &&
				    !Config.GetThis().ImmunityToBombsForColor(enemy.spriteColor) &&
				    enemy.status!=Status.Dying)
				{
					waited = true;
					explodingNeighours++;
					enemy.explodeFromBombWithEndTarget(this.gameObject, "neighbourExploded");
				}
				else if (Config.GetThis().ImmunityToBombsForColor(enemy.spriteColor))
				{
					if (!enemy.HaveShield())
					{
						waited = true;
						StartCoroutine(enemy.ShowBombAnimatedShield());
					}
				}
			}
		}
		
		StartCoroutine(WaitUntilBomb());
	}
	
	/// <summary>
	/// Reached by SendMessage from each target's removeFromGrid. Example: three vulnerable targets
	/// set the counter to 3, and the third reply brings it to 0 and removes the bomb.
	/// </summary>
	private void neighbourExploded()
	{
		waited = true;
		explodingNeighours--;
		if (this.explodingNeighours <= 0) {
			this.removeFromGrid();
		}
	}
	
	private void explodeFromBombWithEndTarget(GameObject _endTarget, string _endSelector)
	{
		// Neighbouring bombs detonate after 0.48 seconds and report back when they leave the grid;
		// other colours carbonize.
		if (isBomb()) {
			StartCoroutine(detonateBombWithInitialDelay(kEnemyBombExplosionDuration, _endTarget, _endSelector));
		} else {
			StartCoroutine(carbonizeWithEndTarget(_endTarget, _endSelector));
		}
	}
	
	IEnumerator WaitUntilBomb() {
		// If no reaction was started, waits 0.48 seconds so the bomb effect can play. A bomb with
		// nothing left to wait for then leaves the grid here; otherwise neighbourExploded removes
		// it.
		if (!waited)
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kEnemyBombExplosionDuration));
		
		if (this.explodingNeighours == 0) {
			this.removeFromGrid();
		}
	}
	
	/// <summary>
	/// Shows the carbonized pose and sound for 0.48 seconds, then the blink and explosion through
	/// bombedComboDestructionWithEndTarget. An enemy that is already dying or carbonized answers at
	/// once, so the bomb's counter still drops.
	/// </summary>
	private IEnumerator carbonizeWithEndTarget(GameObject _endTarget, string _endSelector)
	{
		if (status != Status.Dying && !isCarbonized) {
			status = Status.Dying;
			this.isCarbonized = true;
			
			AudioManager.PlaySound(SFX_enemy_xusked, false, "SFX");

			if (enemy_animation != null)
				enemy_animation.Play("carbonized");

			
			yield return StartCoroutine(Utils.GetThis().WaitForSeconds(kEnemyBombExplosionDuration));
			
			yield return StartCoroutine(bombedComboDestructionWithEndTarget(_endTarget, _endSelector, 0));
		} else {
			_endTarget.SendMessage(_endSelector);
		}
	}
	
	/// <summary>
	/// Turns the skin into the bomb look: clears the hue and saturation shifts, removes the white
	/// aura and flashes the bomb aura for 0.5 seconds.
	/// </summary>
	public void doBombAnimation()
	{
		if (enemy_animation != null)
			enemy_animation.Play("none");
		
		if (transform.Find("aura_white") != null)
			DelayDestroy.Run(transform.Find("aura_white").gameObject, 0);
		
		enemy.GetComponent<Renderer>().material.SetFloat("_HueAdjust", 0);
		enemy.GetComponent<Renderer>().material.SetFloat("_SaturationAdjust", 0);
		enemy.GetComponent<Animator>().Play("bomb");
		
		ActiveAuraBomb();
	}
	
	public void doBombExplosionGameOver()
	{
		StartCoroutine(doBombExplosionGameOverIE());
	}
	
	/// <summary>
	/// Shakes the screen and plays the particles, sound and bomb aura; then the skin is hidden, and
	/// the enemy leaves the grid one second later.
	/// </summary>
	private IEnumerator doBombExplosionGameOverIE()
	{
		EnemyGrid.GetThis().shakeScreen();
		
		ActiveBombExplosionParticles();
		
		bombExplodesSound();
		
		ActiveAuraBomb();
		
		this.enemy.SetActive(false);
		yield return StartCoroutine(Utils.GetThis().WaitForSeconds(1));

		this.removeFromGrid();
	}

    private void cascadeSound()
    {
        AudioManager.PlaySound(SFX_hit_low, false, "SFX");
    }

    private void jumpSound()
    {
        AudioManager.PlaySound(SFX_gameover_jump, false, "SFX");
    }

    private void toBombSound()
    {
        AudioManager.PlaySound(SFX_enemy_tobomb, false, "SFX");
    }

    private void bombExplodesSound()
    {
        AudioManager.PlaySound(SFX_hit_bomb, false, "SFX");
    }
	#endregion
	#endregion
}
