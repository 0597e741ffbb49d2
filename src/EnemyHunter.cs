using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using Vectrosity;
using UnityEngine;

/**
 * Hunter enemy, moves to gems and collides with player. Draws line to gem
 * that it's "hunting"
 */
public class EnemyHunter : Enemy
{
    /// <summary>
    /// Number of fragments the hunter can consume before it despawns.
    /// </summary>
    const int MAX_FRAGMENTS = 4;
    const float BASE_MOVE_TIME = .8f;				// Base speed at which we move between nodes

    /// <summary>
    /// The head node is the next step. NextNode drops it once the step is finished.
    /// </summary>
    List<Point2D> path;							// Path to our target gem
    bool isCreatingPath;							// Generating a new path?
    Fragment targetFrag;							// Next gem we're targeting
    int fragsConsumed;							// How many fragments we've consumed
    /// <summary>
    /// Set to (-1,-1) when no path ends are lit. The light helpers use that value as a guard.
    /// </summary>
    Point2D startPathIndex, endPathIndex;		// For lighting on and off
    TweenPosition _tweenPosition;				// Handles movement between nodes
    bool isPaused;

    // Line drawing, so the player can see where we're going
    [SerializeField]
    private Material lineMaterial;
    [SerializeField]
    private Texture2D lineCapTexture;
    VectorLine vPath;

    /// <summary>
    /// The tween's finish callback drives the move loop: each finished step calls NextNode.
    /// </summary>
    protected override void Awake()
    {
        Type = EnemyType.Hunt;

        _tweenPosition = GetComponent<TweenPosition>();
        _tweenPosition.AddOnFinished( NextNode );
        
        // Empty path
        path = new List<Point2D>();

        // No start / end path index yet
        startPathIndex = new Point2D( -1, -1 );
        endPathIndex = new Point2D( -1, -1 );
        
        // Initialise path line
        vPath = new VectorLine( name + "_vPath", new List<Vector3>(), lineMaterial,
                                40f * UIManager.Instance.RelativeSize.x, LineType.Continuous, Joins.Weld );
        // The path line stays hidden until a path is being calculated.
        vPath.active = false;

        // Load an endcap and set it
        EnemyManager.Instance.LoadEndCap( "HuntEndCap", EndCap.Mirror, lineMaterial, -.5f, lineCapTexture );
        vPath.endCap = "HuntEndCap";
        
        base.Awake();
    }
    
    // Override trigger enter to track how many fragments we've consumed
    protected override void OnTriggerEnter( Collider other )
    {
        // The count is updated before the base handling. The hunter despawns on reaching
        // MAX_FRAGMENTS.
        if ( other.tag == "Fragment" )
        {
            fragsConsumed++;
            if ( fragsConsumed >= MAX_FRAGMENTS )
                Despawn( false );                   // Hunter has consumed its fill of fragments, despawn
        }
        
        base.OnTriggerEnter( other );
    }

    protected override void OnPause()
    {
        isPaused = true;
        
        // If we were currently moving, stop
        if ( _tweenPosition.enabled )
        {
            // Set new starting point, reset backward, set duration to just how much we have left to
            // go, before disabling the tween
            _tweenPosition.SetStartToCurrentValue();
            // Cuts the duration down to what is left of the step. For example, 0.8s at a factor of
            // 0.25 becomes 0.6s, so restarting from the current spot keeps the same speed.
            _tweenPosition.duration *= ( 1f - _tweenPosition.tweenFactor );
            _tweenPosition.enabled = false;
        }

        // Both isPaused and the tween are affected here. The path coroutines check isPaused
        // because disabling the component does not stop them.
        _animator.SetBool( "isMoving", false );

        base.OnPause();
    }

    protected override void OnResume()
    {
		// Might've been paused while spawning
        isPaused = ( GameManager.Instance.Player.IsHaltActive );
        
		// Continue with path / new path, if we stopped suddenly mid path
        // This should never happen because we always calculate full paths
        // Except for the moment from creating a path and spawning
        if ( !isPaused && !isCreatingPath && path.Count > 0 )
        {
            // Restarts from the start point saved in OnPause, with the shortened duration.
            _tweenPosition.ResetToBeginning();
            _tweenPosition.PlayForward();
            
            _animator.SetBool( "isMoving", true );
        }

        base.OnResume();
        
    }
    
    // Called by FrameRateGlitch as we are flickering
    private void OnLagGlitchPulse( int count )
    {
        // A pulse count of zero is ignored.
        if (count == 0)
            return;
        
        // Restart the current move from its start
        _tweenPosition.tweenFactor = 0f;
    }

    // Coroutine to calculate a new path to our target gem
    IEnumerator CR_CalculatePath()
    {
        // Guard that keeps only one path calculation running.
        if ( isCreatingPath )
            yield break;
        
        isCreatingPath = true;

        // Reset last known path
        path.Clear();
        // The old line is cleared so the new route can be drawn as it is built.
        vPath.points3.Clear();
        vPath.drawStart = 0;
        vPath.active = true;
        vPath.Draw3D();
        
        _animator.SetBool( "isMoving", false );
        _animator.SetTrigger( "ThinkingTrigger" );

        // Keep trying until we return a valid fragment
        targetFrag = ChooseGem();
        while ( targetFrag == null )
        {
            // Polls every 0.3 seconds until an Active fragment exists.
            yield return new WaitForSeconds( 0.3f );
            targetFrag = ChooseGem();
        }

        // Perform search
        SearchNode node = PathFinder.FindPath( WorldManager.GetCurrentWorld(), new Point3D( GridPosition.x, GridPosition.y, 0 ) , new Point3D( targetFrag.GridPosition.x, targetFrag.GridPosition.y, 0 ) );
        
        // Translate it to our own pathing format for ease of use, remove the first node because we're already
        // on that one
        // Pause while game is paused
        while ( node != null )
        {
            while ( isPaused )
                yield return null;
            // Adds one node every 0.07 seconds so the route can be seen being drawn. The first
            // node is the hunter's own cell and NextNode drops it.
            yield return new WaitForSeconds( 0.07f );
            path.Add( new Point2D( node.position.X, node.position.Y ) );
            vPath.points3.Add( WorldManager.Instance.GridToPosition( path[ path.Count - 1 ] ) );
            vPath.Draw3D();
            node = node.next;
        }

        // Cleared before NextNode so that OnResume and NextNode treat the path as ready.
        isCreatingPath = false;

        // Light up our path ends
        LightNodesOn();
        
        // Now normalize path so can start moving there
        NextNode();

        XAudioEngine.Instance.Play( "sfx/prog/prog_hunt_newTarget" );
    }

    // Pick the closest gem out of all active gems. This could be lazier,
    // have it target the closest gem when it was spawned
    Fragment ChooseGem()
    {
        // Nothing on other side
        if ( FragManager.Instance.ActiveFragments.Count == 0 )
            return null;

        // Unassigned path display
        LightNodesOff();
        
        Fragment closestFragment = null;
        // Any squared grid distance of 10000 or more (100 cells) is never chosen.
        float shortestDist = 10000; // Set to some invalid distance
        
        for ( int i = 0; i < FragManager.Instance.ActiveFragments.Count; i++ )
        {
            Fragment frag = FragManager.Instance.ActiveFragments[ i ];

            // Only look for active fragments (they have collision and are ready to be consumed)
            if ( frag.State == FragmentState.Active )
            {
                // Get closest fragment
                if ( ( frag.GridPosition - GridPosition ).sqrMagnitude < shortestDist )
                {
                    closestFragment = frag;

                    // Get distance
                    shortestDist = ( closestFragment.GridPosition - GridPosition ).sqrMagnitude;
                }
            }
        }

        return closestFragment;
    }

    // Move to next node
    void NextNode()
    {
        // Calculate new path when we get to the end of this one, or
        // if our target fragment is not active (i.e. it was collected
        // by the projectile or the player)
        if ( targetFrag == null || targetFrag.State != FragmentState.Active )
        {
            // The target was collected, or none was set, so the current path is discarded.
            StartCoroutine( CR_CalculatePath() );
            return;
        }

        // Remove previous node
        if ( path.Count > 0 )
            path.RemoveAt( 0 );

        // Safeguard against path not existing / TweenPosition calls doing something unexpected
        if ( path.Count != 0 )
            StartCoroutine( CR_NextNode() );
        else
            StartCoroutine( CR_CalculatePath() );
    }
    // Our movement between nodes, separated to a method so we can yield it for a second so
    // we don't jump into the node exactly as it steps to next one
    IEnumerator CR_NextNode()
    {
        // For speedups and corruption, set otf move time variable to be used
        float otfMoveTime = BASE_MOVE_TIME * (1 / GameManager.Instance.GlobalSpeedModifier) * (1 / EnemyManager.Instance.CorruptionSpeedMultiplier);

        // Set duration and start / end pos of tween, reset factor to 0 to fix lining
        _tweenPosition.from = _transform.position;
        _tweenPosition.to = WorldManager.Instance.GridToPosition( path[ 0 ] );
        _tweenPosition.duration = otfMoveTime;
        
        // Set tween factor to 0f or we won't move
        _tweenPosition.tweenFactor = 0f;
        
        // This could probably do with optimisation at some point, e.g. multiplying-out first before normalizing...
        Quaternion originalRotation = _transform.rotation;
        Point2D diff = path[ 0 ] - GridPosition;
        Quaternion newRotation;
        
        // When the next node is the current cell, the rotation resets to identity instead of using
        // an undefined angle.
        if ( diff.sqrMagnitude == 0 )
            newRotation = Quaternion.identity;
        else
            newRotation = Quaternion.Euler( 0, 0, Mathf.Rad2Deg * ( Mathf.Atan2( diff.y, diff.x ) - Mathf.PI / 2f ) );


        // Spin around first to look like he's really analysing stuff
        if ( originalRotation != newRotation )
        {
            // The turn completes in about 1/rotationSpeed seconds: 1/6s with no corruption, 1/9s
            // at full corruption.
            float rotationSpeed = 6f + 3f * GameManager.Instance.Corruption;
            
            for ( float t = 0f; t < 1f; )
            {
                yield return null;
                
                // Pause while game is paused
                while ( isPaused )
                    yield return null;

                _transform.rotation = Quaternion.Lerp( originalRotation, newRotation, t );
                t += Time.deltaTime * rotationSpeed;
            }
        }
    
        _transform.rotation = newRotation;

        // If paused, the tween is left off and OnResume starts it.
        if ( !isPaused )
        {
            _tweenPosition.enabled = true;     // Play forward, automatically resets from start to current value
            _animator.SetBool( "isMoving", true );
        }
    }

    // Light up both our starting and ending path nodes
    void LightNodesOn()
    {
        // Lights nodes only if none are lit yet, so each set is lit once and never repeated.
        if ( startPathIndex == new Point2D( -1, -1 ) && endPathIndex == new Point2D( -1, -1 ) )
        {
            // Globally stroke off start and end nodes
            startPathIndex = GridPosition;
            // Requires a non-empty path. It is called only after FindPath added at least one node.
            endPathIndex = path[ path.Count - 1 ];
            WorldManager.Instance.NodeLightOn( startPathIndex, ActionColor);
            WorldManager.Instance.NodeLightOn( endPathIndex, ActionColor );
        }
    }

    // Light off both our starting and ending path nodes
    void LightNodesOff()
    {
        if ( startPathIndex != new Point2D( -1, -1 ) && endPathIndex != new Point2D( -1, -1 ) )
        {
            WorldManager.Instance.NodeLightOff( startPathIndex, ActionColor );
            WorldManager.Instance.NodeLightOff( endPathIndex, ActionColor );
            startPathIndex = new Point2D( -1, -1 );
            endPathIndex = new Point2D( -1, -1 );
        }
    }
    
	public override bool Spawn( Vector3 worldPosition )
	{
		if ( base.Spawn(worldPosition) )
		{
            // Setup FrameRateGlitch events and snap to node
		    FrameRateGlitch.OnPulse += OnLagGlitchPulse;
        
            // Reset number of collected frags
		    fragsConsumed = 0;
        
            // The tween is stopped and kept at the spawn point, so the first NextNode starts from
            // here.
            _tweenPosition.enabled = false;
            _tweenPosition.from = worldPosition;
            _tweenPosition.to = worldPosition;
            
			// Play spawn sound
            XAudioEngine.Instance.Play( "sfx/prog/prog_hunt_spawn" );
            
            return true;
		}
        
        return false;
	}

	protected override IEnumerator CR_Spawn( float delay )
    {
        // Waits for the base spawn so the state is Active before any path work begins.
        yield return StartCoroutine(base.CR_Spawn( delay ));
        
        // The game may have been paused or halted during the spawn delay.
        isPaused = GameManager.Instance.IsPaused || GameManager.Instance.Player.IsHaltActive;   		// Also check if we were paused while spawning
        StartCoroutine( CR_CalculatePath() );                   // Start our first path
    }

    // Play extra sound
    public override bool Despawn( bool wasKilled )
    {
        if ( base.Despawn( wasKilled ) )
        {
            LightNodesOff();
            _tweenPosition.enabled = false;
            // Hides the route immediately. Deactivate clears the rest later.
            vPath.active = false;
            
            // Play different sounds depending on how we died
            if ( wasKilled )
                XAudioEngine.Instance.Play( "sfx/prog/prog_hunt_death" );
            else
                XAudioEngine.Instance.Play( "sfx/prog/prog_hunt_despawn" );
            
            return true;
        }

        return false;
    }
    
    protected override bool Deactivate()
    {
        if ( base.Deactivate() )
        {
            // Don't wanna call those while disabled
            FrameRateGlitch.OnPulse -= OnLagGlitchPulse;
            
            LightNodesOff();
            // Must be reset because StopAllCoroutines may have cut off CR_CalculatePath before it
            // cleared the flag.
            isCreatingPath = false;
            _tweenPosition.enabled = false;
            
            //hide vector line
            vPath.active = false;
            
            path.Clear();
            targetFrag = null;
            
            return true;
        }
        
        return false;
    }
}
