using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * Base enemy class, handles the spawning and despawning of the enemy, and notifies
 * the player when it collides with them. OnTriggerEnter is handled here rather than
 * in the player as it allows the enemy to collide with other collision layers. While
 * various prog bits can cancel all collision, it is still somewhat flaky and breaks
 * in a number of scenarios, especially with multiple speedups.
 */
public abstract class Enemy : MonoBehaviour
{
    /// <summary>
    /// Points credited when this enemy is killed. EnemyBlocker overwrites it at runtime and
    /// restores it from a copy taken in Awake.
    /// </summary>
    public int ScoreValue;		// Reward for killing this enemy
    public float SpawnTime = 0f;	// Time it takes between spawn and "active"
    public float DespawnTime = 0f;	// Time it takes between despawn and deactivating

    // Colour of this enemy's prog bit action
    public Color ActionColor;

	// Body sprites (default, rgb, purple, red)
	public GameObject[] bodySprites;
    
    [SerializeField] private Animator rgbGlitchAnimator;
    [SerializeField] private Animator chippyGlitchAnimator;
    
    // Enemy type and state
    public EnemyType Type { get; protected set; }
    public EnemyState State { get; protected set; }
    
    /// <summary>
    /// Handler signature for OnDestroyed. Kill raises the event with the enemy that died.
    /// </summary>
    public delegate void DestroyedDelegate(Enemy enemy);
    /// <summary>
    /// Starts with an empty handler, so raising it with no subscribers never throws.
    /// </summary>
    public static event DestroyedDelegate OnDestroyed = delegate { };
    
	protected Transform _transform;
    protected Animator _animator;
    protected Collider _collider;

    /// <summary>
    /// Set by Spawn from Time.time. Age measures from here, and EnemyBlocker's ttl countdown runs
    /// on its own.
    /// </summary>
    protected float timeLastSpawned;
    
    // Colours for each enemy's action highlight
    static Dictionary<EnemyType, Color> actionColours = new Dictionary<EnemyType, Color>();
    // Enemy rarity
    static Dictionary<EnemyType, float> enemyRarities = new Dictionary<EnemyType, float>();

    // Enemy's current grid position
    public Point2D GridPosition
    {
        // Computed on every read from the current transform, so it changes mid-move. Callers that
        // compare positions should read it once.
        get { return WorldManager.Instance.PositionToGrid( _transform.position ); }
    }

    public bool IsSpawned
    {
        // Spawning, Active and Dying all count as spawned. Only Deactivate returns the enemy to
        // Inactive.
        get { return State != EnemyState.Inactive; }        
    }
    
    // How many seconds this enemy has been alive
    public float Age
    {
        get
        {
            // Returns -1 instead of a stale age when the enemy is not spawned.
            if ( !IsSpawned )
                return -1f;
            
            return Time.time - timeLastSpawned;
        }
    }

    /// <summary>
    /// Subclasses set Type before calling base.Awake, because the colour is registered under Type.
    /// Only the first registration per type is kept.
    /// </summary>
    protected virtual void Awake()
    {
        // Set action colour
        SetActionColour( Type, ActionColor );
        
        _transform = GetComponent<Transform>();
        _animator = GetComponent<Animator>();
        _collider = GetComponent<Collider>();

        // Every pooled enemy starts Inactive and hidden until Spawn enables it.
        State = EnemyState.Inactive;
        
        // Start deactivated
        gameObject.SetActive( false );
    }

    protected virtual void OnTriggerEnter( Collider other )
    {
        // A Program hit despawns the enemy the same way whatever its state. Player hits depend on
        // the state and on the player's powers.
        if ( other.tag == "Player" )
        {
            // Player is vulnerable
            if ( State == EnemyState.Active && !GameManager.Instance.Player.IsInvulnerable )
            {
                // Kill runs first so this enemy raises OnDestroyed and enters Dying before the
                // game ends.
                Kill();
                GameManager.Instance.Metrics.KilledBy = Type.ToString().ToLower();
                GameManager.Instance.GameOver( false );
            }
			// Player protector is active / player has booster is active, kill enemy
			// Player has Hide -> will kill anyone protected before
			else if ( ( GameManager.Instance.Player.IsOverclockActive && State != EnemyState.Dying ) ||
					( State == EnemyState.Active && !GameManager.Instance.Player.IsHideActive && GameManager.Instance.Player.CheckIfProtected() ) )
            {
                // Overclock kills enemies that are still spawning. Protection only applies to
                // Active enemies and is ignored while Hide is on.
                Kill();
            }
        }
        else if ( other.tag == "Program" )
        {
            // Program bumped into an enemy, remove it immediately
            Despawn( true );

        }

    }

    /// <summary>
    /// Disabling the component stops Update. Coroutines keep running, so coroutines that must stop
    /// also check their own pause flags.
    /// </summary>
    protected virtual void OnPause()
    {
        enabled = false;
    }

    protected virtual void OnResume()
    {
        enabled = true;
    }

    // Game over, remove any live enemies
    void OnGameOver()
    {
        // A game-over removal counts as a despawn, not a kill, so the despawn animation plays.
        Despawn( false );
    }

    // Game quit, remove them directly
    void OnGameExit()
    {
        // On exit the animations are skipped and the enemy is deactivated at once.
        DespawnImmediate();
    }

    // Called by EnemyManager for special events
    public void OnRGBGlitch( bool isOn )
    {
        // Both glitches freeze the enemy through the same path as a global pause. Turning one off
        // resumes it even if another pause source is still on.
        rgbGlitchAnimator.gameObject.SetActive(isOn);

        if (isOn)
            OnPause();
        else
            OnResume();
    }
    
    // Called by EnemyManager for special events
    public void OnChippyGlitch( bool isOn )
    {
        chippyGlitchAnimator.gameObject.SetActive(isOn);

        if (isOn)
            OnPause();
        else
            OnResume();
    }
   
    // Get enemy rarity ranging from 0-1, 1 being 100% for this one type
    public static float GetRarity( EnemyType type )
    {
        // Weights are normalised against all registered types. For example, weights 1, 1 and 2
        // give 0.25, 0.25 and 0.5. Unregistered types give 0.
        if ( enemyRarities.ContainsKey( type ) )
            return enemyRarities[ type ] / enemyRarities.Values.Sum();

        return 0f;
    }

    // Set enemy's rarity, won't do anything if the type already exists
    public static void SetRarity( EnemyType type, float rarity )
    {
        // The first registration wins, so later calls cannot change a type's weight.
        if ( !enemyRarities.ContainsKey( type ) )
            enemyRarities.Add( type, rarity );
    }
    
    // Get an enemy type's nominal action highlight colour
    public static Color GetActionColour( EnemyType type )
    {
        // Falls back to a fixed reddish, semi-transparent colour when the type has no colour
        // registered.
        return actionColours.ContainsKey( type ) ? actionColours[ type ] : new Color( 0.91f, 0.15f, 0.18f, 0.7f );
    }

    // Add new colour to our list of action colours, won't do anything
    // if we already have a colour defined for this type
    protected static void SetActionColour( EnemyType type, Color colour )
    {
        if ( !actionColours.ContainsKey( type ) )
            actionColours.Add( type, colour );
    }
   
    // Set the enemy to "halt", i.e. the prog bit power, on or off
    public virtual void SetHalt( bool isOn )
    {
        _animator.SetBool( "isHalt", isOn );
        
        // When halt is on, the enemy is "paused"
        if ( isOn )
            OnPause();          // Stop everything
        else
            OnResume();         // Resume
    }

    public void SetHide( bool isOn )
    {
        _animator.SetBool( "isHide", isOn );
        
        // Also tell spawned glitch animators
        if ( rgbGlitchAnimator.gameObject.activeSelf )
            rgbGlitchAnimator.SetBool( "isHide", isOn );
        // Glitch overlays are only told about Hide while they are showing. An overlay turned on
        // later does not receive the current value.
        if ( chippyGlitchAnimator.gameObject.activeSelf )
            chippyGlitchAnimator.SetBool( "isHide", isOn );
    }
    
    public void SetOverclock( bool isOn )
    {
        _animator.SetBool("isOverclock", isOn);
        // Always clears any pending ending flag, so a new overclock does not start in its ending
        // animation.
        _animator.SetBool("isEnding", false);
    }
    
    public void SetOverclockEnd()
    {
        _animator.SetBool("isEnding", true);
    }    
    
    // Helper to set an animator's parameter after the next end of frame
    IEnumerator CR_SetAnimator( Animator animator, string parameter, bool value )
    {
        yield return new WaitForEndOfFrame();
        animator.SetBool(parameter, value);
    }

    //Returns whether this enemy successfully spawned and was needed to be spawned.
	public virtual bool Spawn( Vector3 worldPosition )
	{
        // Already spawned
        if ( IsSpawned )
			return false;
		
		// Pooled objects are reused, so activation and enabled must both be restored before any
		// state is set.
		gameObject.SetActive( true );
		enabled = true;
        
		// Set state to spawning
        State = EnemyState.Spawning;
        
        // Recording the time at Spawn, not at Active, means Age includes SpawnTime.
        timeLastSpawned = Time.time;
        
        // Set its position and rotation
        _transform.position = worldPosition;
        _transform.rotation = Quaternion.identity;

        // Give a small random scale to make them feel solid
        _transform.localScale = Vector3.one * UnityEngine.Random.Range(0.99f - GameManager.Instance.Corruption / 4f, 1.01f + GameManager.Instance.Corruption / 4f);

        // Toggle to default skin / glitch skin
		for ( int i=0; i<bodySprites.Length; i++ )
			bodySprites[i].SetActive( false );
		
		// Corruption in [0,1] is the chance of a glitch skin. Range(1,4) picks index 1, 2 or 3, so
		// bodySprites needs at least 4 entries.
		if ( UnityEngine.Random.value < GameManager.Instance.Corruption )
			bodySprites[ UnityEngine.Random.Range( 1, 4 ) ].SetActive( true );
		else
			bodySprites[ 0 ].SetActive( true );


        // Make sure it's syncronised with player state (i.e. no halt, no hide)
        SetHide(GameManager.Instance.Player.IsHideActive);
		
		// Overclock state is synced here. Halt is synced later in CR_Spawn, once the enemy is
		// Active.
		SetOverclock( GameManager.Instance.Player.IsOverclockActive );
		
        // Setup events
        GameManager.OnPause += OnPause;
        // Subscriptions are added on every spawn. Deactivate must remove them, or a reused enemy
        // would get each event several times.
        GameManager.OnResume += OnResume;
        GameManager.OnGameOver += OnGameOver;
        GameManager.OnGameExit += OnGameExit;

        // Play spawn sequence
        StartCoroutine(CR_Spawn( SpawnTime ));

		// Returns false only when the enemy was already spawned.
		return true;
	}
	
    // This will block every update call until it is set to active
    // (Normally for the spawn sequence)
    protected virtual IEnumerator CR_Spawn( float delay )
    {
        // Wait
        yield return new WaitForSeconds(delay);
        
        // Update and player collisions only act once this is Active. Until then the enemy is
        // harmless.
        State = EnemyState.Active;
        // Halt is applied only after spawning, so a halted enemy still finishes its spawn
        // animation.
        SetHalt( GameManager.Instance.Player.IsHaltActive );
    }

    // Returns false if not needed yet, true if really needed
    public virtual bool Despawn( bool wasKilled /*Was killed by bullet*/ )
    {
        // Already killed / destroyed
        if ( !IsSpawned || State == EnemyState.Dying )
            return false;

        // Stops any spawn or behaviour coroutine so it cannot move the state back to Active after
        // Dying.
        StopAllCoroutines();
        
        // Set state
        State = EnemyState.Dying;
        
        // Remove from current, otherwise lots of stuff might try to
        // interact with it while it's destroyed
        EnemyManager.Instance.RemoveFromCurrent( this );
        // Removed from the manager and the safety net right away, even though the object stays
        // visible until CR_Despawn ends.
        GameManager.Instance.Player.SafetyNet.RemoveTransform(_transform);

        // Start despawn sequence
        StartCoroutine(CR_Despawn( DespawnTime, wasKilled ) );
        return true;
    }

    // Despawn immediately
    public bool DespawnImmediate()
    {
        // Skips Dying and the animation. The safety net is not updated on this path.
        EnemyManager.Instance.RemoveFromCurrent( this );
        
        // Deactivate
        return Deactivate();
    }

    /// <summary>
    /// Which trigger plays depends on whether the enemy was killed or just removed.
    /// </summary>
    IEnumerator CR_Despawn( float delay, bool wasKilled )
    {
        if ( wasKilled )
            _animator.SetTrigger( "DestroyTrigger" );
        else
            _animator.SetTrigger( "DespawnTrigger" );

        // DespawnTime should cover the animation's length, or the object is hidden before the
        // animation ends.
        yield return new WaitForSeconds( delay );
        
        // Deactivate
        Deactivate();
    }

    // Only called by despawn to deactivate in one method
    // Returns false if already deactivated
    protected virtual bool Deactivate()
    {
        // Already inactive
        if ( !IsSpawned )
            return false;
        
        // Also removes the event subscriptions added in Spawn, so this must run once for every
        // successful Spawn.
        StopAllCoroutines();
        
        // Change state
        State = EnemyState.Inactive;
        
        
        // Remove events
        GameManager.OnPause -= OnPause;
        GameManager.OnResume -= OnResume;
        GameManager.OnGameOver -= OnGameOver;
        GameManager.OnGameExit -= OnGameExit;
        
        // The object stays in the pool for the next Spawn.
        gameObject.SetActive( false );
        
        return true;
    }

    // Called by player bullet when collision occurs
    public void Kill()
    {
        // The camera shake and OnDestroyed fire even if the enemy is already Dying. Only Despawn
        // is protected against repeats.
        CameraManager.Instance.Shake( 0.18f, true);        // New shake depth system
        // Listeners are notified before Despawn changes the state.
        OnDestroyed( this );
        Despawn( true );
    }
}
