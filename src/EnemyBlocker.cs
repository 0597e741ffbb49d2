using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/**
 * Blocker enemy, moves to and collides with player.
 */
public class EnemyBlocker : Enemy
{

    //time to live - loses health when not trying to kill me
    private float ttl = 0.0f;
    
    //This is just me cheating for gameplay purposes.
    [SerializeField]
    private GameObject eyeObject;
    /// <summary>
    /// Direction from the body to the player. It is reused to offset the eye 5 units toward the
    /// player.
    /// </summary>
    private Vector3 resultant;
    
    //this is also me cheating for gameplay purposes.
    private float stressLevel = 0.0f;
    
    /// <summary>
    /// Visual for the charging variant, which is switched on by ThwompEvent.
    /// </summary>
    [SerializeField]
	private GameObject thwomp;
	
    /// <summary>
    /// Visual for the self-destruct variant, which is switched on by ElectrodeEvent.
    /// </summary>
    [SerializeField]
	private GameObject electrode;
	
	[SerializeField]
	private CachedEffect selfDestruct;


    /// <summary>
    /// Mirrors Halt. It freezes movement and the ttl countdown in Update.
    /// </summary>
    private bool isFrozen;
    /// <summary>
    /// Unmodified score, taken before any variant triples ScoreValue.
    /// </summary>
    private int baseScoreValue;

    /// <summary>
    /// Speed gained per frame while charging. It is reset on each charge.
    /// </summary>
    private float thwompAcceleration;

    /// <summary>
    /// Type must be set before base.Awake, which uses it to register the action colour.
    /// </summary>
    protected override void Awake()
    {
        Type = EnemyType.Block;
        isFrozen = false;
        
        baseScoreValue = ScoreValue;
    
	    base.Awake();
    }

    void Update()
    {
        if ( State == EnemyState.Active && !isFrozen )
        {
            resultant = GameManager.Instance.Player.Position - _transform.position;
            // Rises from 0 at a squared distance of 250000 (500 units away) to 1 when on the
            // player. At 250 units it is 0.75.
            stressLevel = Mathf.Max(0.0f, 1.0f - resultant.sqrMagnitude / 500.0f / 500.0f);
            
            _animator.SetFloat("StressFloat", stressLevel);
            resultant.Normalize();
            resultant *= 5.0f;
            eyeObject.transform.position = _transform.position + resultant;
            
            // Runs only while Active and not frozen, so a halt also pauses the lifetime.
            ttl -= Time.smoothDeltaTime;
            if (ttl < 0)
                Despawn(false);
        }
    }

	IEnumerator CR_Thwomp()
	{
	    thwomp.SetActive(true);
	    // The charge gets an extra 20 seconds of life so it does not time out before reaching the
	    // player's row or column.
	    ttl += 20.0f;
	    // Triples the score. The base value is restored on the next Spawn.
	    ScoreValue *= 3;
	    thwompAcceleration = 0;
	    yield return new WaitForSeconds( 2.0f );
	    
	    // Wait until we are on the same row/column
	    Point2D gridPos = GridPosition;
	    
	    // gridPos is taken once, and the blocker does not move while waiting. This loops until the
	    // player shares its row or column.
	    while (gridPos.x != GameManager.Instance.Player.GridPosition.x && gridPos.y != GameManager.Instance.Player.GridPosition.y)
	        yield return null;
	    
	    // Only one axis is non-zero, so after normalising the charge runs straight along the row
	    // or column.
	    Vector3 velocity = (Vector3)(GameManager.Instance.Player.GridPosition - gridPos);
	    velocity.Normalize();
        
        yield return new WaitForSeconds(0.25f);
        // Move forward until it's out of our camera's viewport
        while ( State == EnemyState.Active && 
                 GeometryUtility.TestPlanesAABB(CameraManager.Instance.FrustrumPlanes, _collider.bounds) )
        {
            // On a quadratic acceleration, because WOOSH should already happen here...
            thwompAcceleration += 1.4f;
            // Speed grows by 1.4 each frame, so the distance covered after n frames is about
            // 0.7·n².
            _transform.position += velocity * thwompAcceleration;
            yield return null;
        }
        
        // Out of our viewport, remove it
        Despawn( true );
	}
	
	IEnumerator CR_Electrode()
	{
	    electrode.SetActive(true);
	    // The self-destruct gets an extra 10 seconds of life.
	    ttl += 10.0f; //we have a bit of extra ttl
	    ScoreValue *= 3;
	    _animator.SetBool("isElectrode", true);
	    yield return new WaitForSeconds( 2.0f );
	    // Waits until the player is within about 212 units, or until Hide is turned on.
	    while (stressLevel < 0.82f && !GameManager.Instance.Player.IsHideActive)
	        yield return null;
        _animator.SetTrigger("trigExploding");
        yield return new WaitForSeconds( 1.0f );
        
        // If the blocker died or froze during the one-second fuse, the blast is skipped.
        if (State == EnemyState.Active) {
        
            selfDestruct.Play(1f);
            
            // Loops in reverse because Kill removes enemies from ActiveEnemies. Everything within
            // 2 cells on both axes dies, including this blocker.
            for (int i = EnemyManager.Instance.ActiveEnemies.Count - 1; i >= 0; --i)
                if (Mathf.Abs(EnemyManager.Instance.ActiveEnemies[i].GridPosition.x - GridPosition.x) < 3 
                                && Mathf.Abs(EnemyManager.Instance.ActiveEnemies[i].GridPosition.y - GridPosition.y) < 3)
                    EnemyManager.Instance.ActiveEnemies[i].Kill();
            
            CameraManager.Instance.Shake(0.6f, true);
            XAudioEngine.Instance.FXPitchDrop(-1.5f, 0.8f, true);
        }
	}

    /// <summary>
    /// The parameter hides the field, so this.isFrozen is needed to write the field.
    /// </summary>
    public override void SetHalt( bool isFrozen )
    {
        base.SetHalt(isFrozen);

        this.isFrozen = isFrozen;
    }
    
	public override bool Spawn( Vector3 worldPosition )
	{
		if ( base.Spawn( worldPosition ) )
		{
		    // The base lifetime is varied by ±20% and then scaled by 1.8.
		    ttl = GameManager.Instance.Difficulty.GetFloatValue(GameManager.Instance.Difficulty.EnemyTimeToLive) * Random.Range(0.8f, 1.2f) * 1.8f;
            
            // Make sure it's the basic cube on spawn
            thwomp.SetActive(false);
	        electrode.SetActive(false);
            
            // Reset the score value on spawn
            ScoreValue = baseScoreValue;
            
            // The electrode variant takes priority when both events are active.
            if (ElectrodeEvent.IsActive)
		        StartCoroutine( CR_Electrode() );
		    else if (ThwompEvent.IsActive)
                StartCoroutine( CR_Thwomp() );
            
            XAudioEngine.Instance.Play( "sfx/prog/prog_block_spawn" );

            return true;
		}
		
		return false;
	}
	
 	// Play extra sound on death
    public override bool Despawn( bool wasKilled )
    {
        if ( base.Despawn( wasKilled ) )
        {
            if ( wasKilled )
                XAudioEngine.Instance.Play( "sfx/prog/prog_block_death" );
            else
                XAudioEngine.Instance.Play( "sfx/prog/prog_block_despawn" );

            return true;
        }
        return false;
    }
}
