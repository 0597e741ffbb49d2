using UnityEngine;
using System.Collections;

// Handles the player controlled avatar
public class ThePlayer : MonoBehaviour {
	// Caching references
	private Transform _transform = null;
	private Animator _animator = null;
	private SphereCollider _collider = null;

	// Player specific sub-components
	[SerializeField]
	private PlayerTrail trail = null;
	[SerializeField]
	private PlayerSafetyNet safetyNet = null;

	// Local booleans
	[SerializeField]
	private bool playerDebug = false;

	// Movement state
	private Vector3 velocity, nextVelocity;
	private float speed, complexSpeed, awaitingTurn;
	[SerializeField]
	private float BASE_SPEED = 10f;	
	private bool adjusted = false;
	private bool onBrokenConnection = false;
	private float colliderCorrection;

	public PlayerSafetyNet SafetyNet {
		get {
			return safetyNet;
		}
	}

	/// <summary>
	/// Current position
	/// </summary>
	public Vector3 Position {
		get {
			return _transform.position;
		}
	}

	/// <summary>
	/// Current 2D grid position
	/// </summary>
	public Point2D GridPosition {
		get {
			return WorldManager.Instance.PositionToGrid (_transform.position);
		}
	}

	/// <summary>
	/// Has the player past away?
	/// </summary>
	public bool IsDead {
		get;
		private set;
	}

	// Stat state and avilities
	#region Abilities
	[SerializeField]
	[Header ("Abilities")]
	private CachedEffect[] collectEffects = null;
	[SerializeField]
	private CachedEffect hideEffectEnd = null;
	[SerializeField]
	private CachedEffect overclockEffect = null;
	[SerializeField]
	private CachedEffect overclockEffectEnd = null;
	[SerializeField]
	private CachedEffect haltEffectEnd = null;
	
	private bool isHideActive = false;
	private float hideTimer = 0f;
	private bool isOverclockActive = false;
	private float overclockTimer = 0f;
	private float overclockSpeed = 1f;
	private bool isHaltActive = false;
	private float haltTimer = 0f;
	private bool isProtected = false;

	public bool IsHaltActive {
		get {
			return isHaltActive;
		}
	}

	public bool IsHideActive {
		get {
			return isHideActive;
		}
	}

	public bool IsOverclockActive {
		get {
			return isOverclockActive;
		}
	}

	public bool IsInvulnerable {
		get {
			return isOverclockActive || isHideActive || playerDebug || isProtected;
		}
	}
	#endregion

	#region Glitches

	[SerializeField]
	[Header ("Glitches")]
	private Animator rgbGlitchAnimator = null;
	[SerializeField]
	private Animator chippyGlitchAnimator = null;
	[SerializeField]
	private GameObject redRingGlitch = null;

	private bool isGoingFast = false;
	private Vector3 lagGlitchStartPos, lagGlitchStartVelocity;
	private bool isControlsInverted = false;
	private float controlInversionTimer = 0f;
	[SerializeField]
	private CachedEffect controlInversionEffect = null;

	#endregion

	private void Awake() {
		// Setup caches
		_transform = GetComponent<Transform>();
		_animator = GetComponent<Animator>();
		_collider = GetComponent<SphereCollider>();

		// Reset some initial values
		velocity = nextVelocity = Vector3.zero;
		overclockSpeed = 1f;
		// Buffer for out-of-bounds wrapping: 0.75 of the collider diameter, for example radius 0.5
		// gives 0.75.
		colliderCorrection = _collider.radius * 2f * 0.75f;	// "* 0.75f" will add a slight buffer

		// Event subscriptions
		Fragment.OnCollect += OnCollect;
		PlayerInput.OnNewInput += OnInput;
		GuitarHeroEvent.OnStarPower += OnStarPower;
		FrameRateGlitch.OnPulse += OnLagGlitchPulse;
		GameManager.OnBeginGame += OnBeginGame;
		GameManager.OnGameExit += OnGameExit;
		GameManager.OnPause += OnPause;
		GameManager.OnResume += OnResume;
	}

	void Update() {
		if (IsDead) {
			return;
		}

		// Define the modified speed
		complexSpeed =
			speed		// Base player speed
			* (Time.deltaTime * 60f)	// Frame Independence (60 represents target frame rate)
			* GameManager.Instance.GlobalSpeedModifier	// Global Speed Modifier (Character planets, etc.)
			* overclockSpeed			// Is Overclock active?
			* (onBrokenConnection && !isOverclockActive ? 0.25f : 1f);

		// Direction changing
		if (velocity != nextVelocity) {
			// Longer wait before turning = faster move after
			complexSpeed *= Mathf.Min (2.4f, (2.4f * awaitingTurn));

			// Incrememnt so that holding out for a turn will get a quick dash
			awaitingTurn += 0.2f;
		}

		// If we're at a node, we can change direction
		GridNode2D node = WorldManager.Instance.IsOnNode (_transform.localPosition, complexSpeed * 1.5f);
		// Snapping happens once per node visit; adjusted stays true until the player leaves the
		// node's tolerance band, so a turn cannot re-lock to the same node every frame.
		if (node != null && !adjusted) {
			if (velocity != nextVelocity) {
				if (!adjusted) {		
					// Lock to grid
					trail.LockToGridNode (node.Position);
					_transform.localPosition = node.Position;
					adjusted = true;
				}

				// Only begin goign in the new direction once we've reached the node prev. ward-ed
				velocity = nextVelocity;
				awaitingTurn = 0f;

				// Rotation with the line of travel
				_transform.localRotation = Quaternion.Euler (0f, 0f, Mathf.Atan2 (velocity.y, velocity.x) * Mathf.Rad2Deg - 90f);
			}

			// Check if we're heading onto a Destroyed colliosn
			if (WorldManager.Instance.IsConnectedClosed (node, velocity) && velocity != Vector3.zero) {
				// Animate the background
				BackgroundManager.Instance.AnimateBackground (BackgroundAnimation.GridDestructionTravel, false, true);

				// Animate the player
				_animator.SetBool ("isBrokenConnection", true);
				UIManager.Instance.InGame.Corruption.SetOnBrokenConnection (true);
				// The coroutine starts on the node visit that first finds the path closed; it runs on
				// through later closed nodes and ends once onBrokenConnection clears.
				if (!onBrokenConnection) {
					onBrokenConnection = true;
					StartCoroutine (CR_BrokenConnection ());
				}
			} else {
				// Animate the background
				BackgroundManager.Instance.AnimateBackground (BackgroundAnimation.GridDestructionTravel, false, false);

				// Animate the player
				_animator.SetBool ("isBrokenConnection", false);
				onBrokenConnection = false;
				UIManager.Instance.InGame.Corruption.SetOnBrokenConnection (false);
			}
		} else {
			adjusted = false;
		}

		// Actual movement through the world
		_transform.localPosition += (velocity * complexSpeed);
	}

	/// <summary>
	/// Player has begun a game with the game manager
	/// </summary>
	private void OnBeginGame() {
		gameObject.SetActive (true);
		enabled = true;
		safetyNet.gameObject.SetActive (true);

		_transform.localScale = Vector3.one;
		_transform.position = WorldManager.Instance.CenterNode.Position;
		_transform.rotation = Quaternion.identity;

		// Rest
		IsDead = false;
		awaitingTurn = 0f;
		velocity = Vector3.zero;
		nextVelocity = Vector3.zero;
		// Starting speed grows with total play time, capped at one unit: 600 played gives
		// BASE_SPEED + 0.5, and 1200 or more gives BASE_SPEED + 1.
		speed = BASE_SPEED + Mathf.Clamp ((Core.Instance.SaveManager.TotalTimePlayed / 1200f), 0f, 1f);
		onBrokenConnection = false;
		_collider.enabled = true;
		isHaltActive = false;
		isOverclockActive = false;
		overclockSpeed = 1f;
		isGoingFast = false;
		isHideActive = false;
		isControlsInverted = false;
		isProtected = false;

		// Reset effects
		haltEffectEnd.Stop ();
		hideEffectEnd.Stop ();
		overclockEffect.Stop ();
		overclockEffectEnd.Stop ();

		// Inactivate glitch animators
		rgbGlitchAnimator.gameObject.SetActive (false);
		chippyGlitchAnimator.gameObject.SetActive (false);

		// Robot companion state
		_animator.SetBool ("isMove", true);

		// Audio
		XAudioEngine.Instance.Play ("sfx/player/player_spawn");

		StartCoroutine (CR_WaitForFirstSwipe ());
	}

	/// <summary>
	/// Fragment collect delegate
	/// </summary>
	private void OnCollect (Fragment fragment) {
		// Animate the getting
		_animator.SetTrigger ("trigCollect");
		_animator.SetFloat ("moveSpeed", complexSpeed);

		// Add effect
		collectEffects[(int)fragment.Type].Play (2f);

		// Reset Control Inversion time upon collect defrag
		if (fragment.Type == FragmentType.Defrag) {
			controlInversionTimer = 0f;
		}
	}

	/// <summary>
	/// Each destroyed enemy extends Overclock by 0.3s and adds 0.05 speed, though the speed is
	/// recomputed on the next frame of the Overclock loop.
	/// </summary>
	private void OnDestroyedEnemy () {
		// Increase Overclock duration and speed
		overclockTimer += 0.3f;
		overclockSpeed += 0.05f;
	}

	/// <summary>
	/// Player input delegate
	/// </summary>
	/// <param name="direction">Direction.</param>
	private void OnInput (Vector2 direction) {
		// Inversion flips the swipe before any turn logic sees it.
		nextVelocity = direction * (isControlsInverted ? -1f : 1f);

		// Special case: if they decide to immediately turn around, let them
		if (velocity + nextVelocity == Vector3.zero) {
			// Forget checks
			velocity = nextVelocity;
			awaitingTurn = 0f;

			// Prevent the snapback from doing anything wonky
			// We can't do the start coroutine since this gets called in the update visit?
			if (isActiveAndEnabled) {
				// Steps one frame immediately; only when active, because OnInput can arrive while
				// paused or disabled.
				_transform.localPosition += (velocity * complexSpeed);
				
				// Rotation with the line of travel
				_transform.localRotation = Quaternion.Euler (0f, 0f, Mathf.Atan2 (velocity.y, velocity.x) * Mathf.Rad2Deg - 90f);
			}
		}
	}

	private void OnGameExit () {
		gameObject.SetActive (false);
	}

	private void OnPause () {
		// Disabling the component stops Update, which halts movement; running coroutines still
		// continue.
		enabled = false;

		// In case we shutdown during the black first wait
		if (_animator.isActiveAndEnabled) {
			_animator.SetBool ("isMove", false);
		}
	}

	private void OnResume () {
		enabled = true;

		if (_animator.isActiveAndEnabled) {
			_animator.SetBool ("isMove", true);
		}

		// Temporary fix - when we take momentary possession of the forward vector, the rotation should also force it
		_transform.localRotation = Quaternion.Euler (0f, 0f, Mathf.Atan2 (velocity.y, velocity.x) * Mathf.Rad2Deg - 90f);
	}

	#region Abilities

	#region Overclock
	/// <summary>
	/// Activate the Overclock power-up
	/// </summary>
	public void ActivateOverclock () {
		// Repeat activations never start a second coroutine, so two timers can never count down
		// together.
		if (isOverclockActive) {
			// This is extremely unlikely, but polssbile if they collect a ton of fragments w/o losing one...
			// Give them another Overclock boost regardless
			overclockTimer = 7f;
		} else {
			StartCoroutine (CR_Overclock ());
		}

		// Overclock all active objects
		EnemyManager.Instance.ActiveEnemies.ForEach (x => x.SetOverclock (true));
	}

	/// <summary>
	/// Overclock effect coroutine
	/// </summary>
	private IEnumerator CR_Overclock () {
		isOverclockActive = true;
		overclockTimer = 7f;
		overclockSpeed = 1.25f;
		
		// Animation, effects, and audio
		_animator.SetBool ("isOverclock", true);
		overclockEffect.Play ();
		safetyNet.gameObject.SetActive (false);
		XAudioEngine.Instance.FXReverb (1f);
		XAudioEngine.Instance.ChangeMusicPitch (2f, 0.5f, true);
		EnemyManager.Instance.Spawn (2, 0.5f);

		// Background
		BackgroundManager.Instance.AnimateBackground (BackgroundAnimation.OverclockFragment, true, true);
		BackgroundManager.Instance.AnimateIdleState (BackgroundState.Overclock, true);
		
		// Quick pause
		GameManager.Instance.Pause ();
		yield return new WaitForSeconds (0.5f);
		GameManager.Instance.Resume ();
		
		bool isEnding = false;
		while (overclockTimer > 0f) {
			if (!GameManager.Instance.IsPaused) {
				overclockTimer -= Time.deltaTime;
			}
			// Eases from 3.75 (or 5.0 while going fast) at the start down toward 1.25 (or 2.5):
			// with 7s left the exponent is 0 so the boost term is 2.5, and by 0s it is 2.5 *
			// 0.04^8, effectively zero.
			overclockSpeed = (isGoingFast ? 2.5f : 1.25f) + (2.5f * (Mathf.Pow (0.04f, (8f * (7f - overclockTimer) / 7f))));
			// Don't spam triggers
			yield return null;
			
			// The end warning fires once, when 2 seconds remain.
			if (overclockTimer < 2f && !isEnding) {
				// Stop colors flashing and quickly flash to white before
				// Ending this should signal to the player/enemies that our overclock expired
				isEnding = true;
				BackgroundManager.Instance.AnimateBackground (BackgroundAnimation.OverclockEnd, true, true);
				EnemyManager.Instance.ActiveEnemies.ForEach (x => x.SetOverclockEnd ());
			}
		}
			
		// Deactivate Overclock
		overclockSpeed = 1f;
		_animator.SetBool ("isOverclock", false);
		overclockEffect.Stop ();
		overclockEffectEnd.Play (1f);
		EnemyManager.Instance.ActiveEnemies.ForEach (x => x.SetOverclock (false));
		
		// Background
		BackgroundManager.Instance.AnimateIdleState (BackgroundState.Overclock, false);
		
		// Audio
		XAudioEngine.Instance.FXReverb (0f);
		XAudioEngine.Instance.ChangeMusicPitch (-2f, 1f, true);
		
		// Are we free!?
		isOverclockActive = false;
		// Another shield may still be running; the safety net returns only when neither Overclock
		// nor Hide is active.
		safetyNet.gameObject.SetActive (!isHideActive);
	}
	#endregion

	#region Hide
	/// <summary>
	/// Active the Hide ability - Invincibility against enemies
	/// </summary>
	public void ActivateHide () {
		if (isHideActive) {
			hideTimer = 7f;
		} else {
			StartCoroutine (CR_Hide ());
		}
	}
	
	/// <summary>
	/// Hide effect duration and coroutine.
	/// </summary>
	private IEnumerator CR_Hide () {
		isHideActive = true;
		hideTimer = 7f;
		
		// Animation, effects, and audio
		_animator.SetBool ("isHide", true);
		safetyNet.gameObject.SetActive (false);
		if (rgbGlitchAnimator.gameObject.activeSelf) {
			rgbGlitchAnimator.SetBool ("isHide", true);
		}
		if (chippyGlitchAnimator.gameObject.activeSelf) {
			chippyGlitchAnimator.SetBool ("isHide", true);
		}
		EnemyManager.Instance.ActiveEnemies.ForEach (x => x.SetHide (true));
		XAudioEngine.Instance.FXLowPass (0.7f);
		
		// Background
		BackgroundManager.Instance.AnimateBackground (BackgroundAnimation.HideFragment, true, true);
		BackgroundManager.Instance.AnimateIdleState (BackgroundState.Hide, true);

		bool isEnding = false;
		while (hideTimer > 0f) {
			if (!GameManager.Instance.IsPaused) {
				hideTimer -= Time.deltaTime;
			}
			
			// Animate the back to ending when running out of power
			if (!isEnding && hideTimer < 1f) {
				BackgroundManager.Instance.AnimateBackground (BackgroundAnimation.HideEnd, true, true);
			}
			isEnding = hideTimer < 1f;
			
			yield return null;
		}
		
		// End effects, animation, and audio		
		_animator.SetBool ("isHide", false);
		if (rgbGlitchAnimator.gameObject.activeSelf) {
			rgbGlitchAnimator.SetBool ("isHide", false);
		}
		if (chippyGlitchAnimator.gameObject.activeSelf) {
			chippyGlitchAnimator.SetBool ("isHide", false);
		}
		EnemyManager.Instance.ActiveEnemies.ForEach (x => x.SetHide (false));
		
		// Fade out loop
		hideEffectEnd.Play (1.5f);
		
		// Background
		BackgroundManager.Instance.AnimateIdleState (BackgroundState.Hide, false);
		
		// Audio
		XAudioEngine.Instance.FXLowPass (0f);
		XAudioEngine.Instance.Play ("sfx/player/player_unstealth");
		
		isHideActive = false;
		// Mirrors the Overclock end: the safety net stays off while Overclock still runs.
		safetyNet.gameObject.SetActive (!isOverclockActive);
	}
	#endregion
	
	#region Halt
	public void ActivateHalt () {
		if (isHaltActive) {
			haltTimer = 7f;
		} else {
			StartCoroutine (CR_Halt ());
		}
	}
	
	private IEnumerator CR_Halt () {
		isHaltActive = true;
		haltTimer = 7f;
		
		// Audio
		XAudioEngine.Instance.FXHalt (true);
		
		// FX Animation
		UIManager.Instance.InGame.Corruption.SetHalt (true);
		
		// Background
		BackgroundManager.Instance.AnimateIdleState (BackgroundState.Halt, true);

		// Effect all spawned enemies
		EnemyManager.Instance.ActiveEnemies.ForEach (x => x.SetHalt (true));
	
		while (haltTimer > 0f) {
			if (!GameManager.Instance.IsPaused) {
				haltTimer -= Time.deltaTime;
			}
			yield return null;
		}
		
		// End effects, animation, and audio		
		haltEffectEnd.Play (1.5f);
		
		// Background
		BackgroundManager.Instance.AnimateIdleState (BackgroundState.Halt, false);
		
		UIManager.Instance.InGame.Corruption.SetHalt (false);
		XAudioEngine.Instance.Play ("sfx/frag/frag_halt_end");
		XAudioEngine.Instance.FXHalt (false);

		isHaltActive = false;
		EnemyManager.Instance.ActiveEnemies.ForEach (x => x.SetHalt (false));
	}
	#endregion

	#endregion

	#region Glitches

	/// <summary>
	/// RGB Split glitch visuals - emanates from player
	/// </summary>
	/// <param name="isOn">If set to <c>true</c> is on.</param>
	public void OnRGBGlitch (bool isOn) {
		rgbGlitchAnimator.gameObject.SetActive (isOn);
	}

	/// <summary>
	/// Chippy glitch visuals - covers player
	/// </summary>
	/// <param name="isOn">If set to <c>true</c> is on.</param>
	public void OnChippyGlitch (bool isOn) {
		chippyGlitchAnimator.gameObject.SetActive (isOn);
	}

	/// <summary>
	/// Relocates and holds position for "flicker" pulse
	/// </summary>
	/// <param name="count">True +  False = 2</param>
	private void OnLagGlitchPulse (int count) {
		if (count == 0) {
			// Copies position and velocity into the saved fields by scaling ones, giving plain
			// value copies.
			lagGlitchStartPos = Vector3.one;
			lagGlitchStartPos.Scale (_transform.localPosition);
			lagGlitchStartVelocity = Vector3.one;
			lagGlitchStartVelocity.Scale (velocity);
		} else {
			trail.PlayerMoved ();
			// Restores the world position even though it was saved from localPosition; these match
			// only when the parent adds no offset.
			_transform.position = lagGlitchStartPos;
			velocity = lagGlitchStartVelocity;
			// Rotation with the line of travel
			_transform.localRotation = Quaternion.Euler (0f, 0f, Mathf.Atan2 (velocity.y, velocity.x) * Mathf.Rad2Deg - 90f);
		}
	}

	/// <summary>
	/// Shows red visual ring around player as a warning
	/// </summary>
	/// <param name="isOn">If set to <c>true</c> is on.</param>
	public void OnTimeWarpingGlitch (bool isOn) {
		redRingGlitch.transform.position = _transform.position;
		redRingGlitch.SetActive (isOn);
	}

	/// <summary>
	/// Handles enabling/disabling the Stop Recording glitch
	/// </summary>
	/// <param name="isOn">If set to <c>true</c> is on.</param>
	public void OnTrailGlitch (bool isOn) {
		_animator.SetBool ("isGlitchTrail", isOn);
		if (isOn) {
			// Started and stopped by name so StopCoroutine can find it.
			StartCoroutine ("CR_TrailGlitch");
		} else {
			StopCoroutine ("CR_TrailGlitch");
			// Emission is restored on exit so the trail is not left off by whichever toggle ran
			// last.
			trail.StartEmission ();	// Ensure so there's light at the end of the tunnel (default state is emitting, so we won't reflect that)
		}
	}
	
	private IEnumerator CR_TrailGlitch () {
		bool isTrailEmitting = false;
		
		while (true) {
			yield return new WaitForSeconds (UnityEngine.Random.Range (0.2f, 0.5f));
			
			isTrailEmitting = !isTrailEmitting;
			if (isTrailEmitting) {
				trail.StartEmission ();
			} else {
				trail.StopEmission ();
			}
		}
	}

	/// <summary>
	/// Mirror vertically, called from Invert Colors glitch
	/// </summary>
	public void Bounce () {
		// Mirrors only the vertical part, and nextVelocity is matched so Update does not read this
		// as a pending turn.
		velocity.Scale (new Vector3 (1f, -1f, 1f));
		nextVelocity = velocity;
		// Rotation with the line of travel
		_transform.localRotation = Quaternion.Euler (0f, 0f, Mathf.Atan2 (velocity.y, velocity.x) * Mathf.Rad2Deg - 90f);
	}	

	/// <summary>
	/// Glitched triggered teleport
	/// </summary>
	public void Teleport (Vector3 translation) {
		trail.PlayerMoved ();	// Not 100% necessary here
	}

	/// <summary>
	/// Guitar Hero trigger
	/// </summary>
	private void OnStarPower (bool isOn) {
		trail.SetSonic (isOn);
	}

	/// <summary>
	/// Major visual effect to show the player is going REALLY fast
	/// </summary>
	public void GottaGoFast () {
		// Set before ActivateOverclock so the first frames of the speed curve already use the
		// faster base.
		isGoingFast = true;
		ActivateOverclock ();
		StartCoroutine (CR_GottaGoFast ());
	}

	/// <summary>
	/// GottaGoFast Coroutine. Triggers major visual effects to show GGF jelly
	/// </summary>
	private IEnumerator CR_GottaGoFast () {
		_animator.SetBool ("isSonic", true);
		trail.SetSonic (true);

		// Runs for the whole Overclock this started, including any extensions from repeat pickups.
		while (isOverclockActive) {
			yield return null;
		}

		trail.SetSonic (false);
		_animator.SetBool ("isSonic", false);
		GlitchManager.Instance.StopActiveEvent ();
		isGoingFast = false;
	}
		
	/// <summary>
	/// Invert controls glitch effect
	/// </summary>
	public void InvertControls () {
		if (isControlsInverted) {
			// Not 100% needed since the glitch will almost always expire (outside of BG switch)
			// Best to just extend the duration universally though
			controlInversionTimer = 7f;
		} else {
			StartCoroutine (CR_InvertControls ());
		}
	}

	/// <summary>
	/// Controls invert effect coroutine.
	/// </summary>
	private IEnumerator CR_InvertControls () {
		isControlsInverted = true;
		controlInversionTimer = 7f;
		
		// Animation, effects, and audio
		_animator.SetBool ("isInvertedControls", true);
		controlInversionEffect.Play ();
		
		bool isEnding = false;
		while (controlInversionTimer > 0f) {
			if (!GameManager.Instance.IsPaused) {
				controlInversionTimer -= Time.deltaTime;
			}
			
			// Animate the back to ending when running out of power
			if (!isEnding && controlInversionTimer < 1f) {
				BackgroundManager.Instance.AnimateBackground (BackgroundAnimation.ControlInversionEnd, true, true);
			}
			isEnding = controlInversionTimer < 1f;
			
			// Don't spam triggers
			yield return null;
		}
		
		_animator.SetBool ("isInvertedControls", false);
		controlInversionEffect.Stop ();
		
		isControlsInverted = false;
	}

	/// <summary>
	/// Level 2 fragment effect, allows the player to erase a branch by touching it
	/// Player is invincible during this time
	/// </summary>
	public void ActivateMushroom () {
		StartCoroutine (CR_Mushroom ());
	}
	
	private IEnumerator CR_Mushroom () {
		isProtected = true;
		safetyNet.gameObject.SetActive (false);
		
		// The game is paused while the growth plays; the WaitForSeconds calls still run on scaled
		// time here, so this relies on Pause not touching Time.timeScale.
		GameManager.Instance.Pause ();
		yield return new WaitForSeconds (0.2f);
		_transform.localScale += Vector3.one * 0.3f;
		yield return new WaitForSeconds (0.4f);
		_transform.localScale += Vector3.one * 0.3f;
		yield return new WaitForSeconds (0.4f);
		_transform.localScale += Vector3.one * 0.3f;
		yield return new WaitForSeconds (0.4f);
		GameManager.Instance.Resume ();
		
		// Stays enlarged and protected until CheckIfProtected consumes the protection on a hit.
		while (isProtected) {
			yield return null;
		}
		
		safetyNet.gameObject.SetActive (true);
		GlitchManager.Instance.StopActiveEvent ();
		_transform.localScale = Vector3.one;
	}
	
	public bool CheckIfProtected () {
		if (isProtected) {
			// While Hide runs the protection is kept, so this hit does not consume it and
			// CR_Mushroom keeps waiting.
			if (!IsHideActive) {	// This protects from Hide fragment extended invincibility
				isProtected = false;
			}
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// PUSH! (e.g., Glitch was not rendered correctly by the camera)
	/// </summary>
	public void OutOfBounds () {
		Vector3 translation = Vector3.zero;
		// Wraps to the opposite edge, with colliderCorrection pushing it slightly further in, and
		// points velocity back inward.
		if (_transform.localPosition.x < -WorldManager.WorldSize.x / 2f) {
			translation += new Vector3 (WorldManager.WorldSize.x + colliderCorrection, 0f);
			velocity.x = -Mathf.Abs (velocity.x);
		} else if (_transform.localPosition.x > WorldManager.WorldSize.x / 2f) {
			translation -= new Vector3 (WorldManager.WorldSize.x + colliderCorrection, 0f);
			velocity.x = Mathf.Abs (velocity.x);
		}
		
		if (_transform.localPosition.y < -WorldManager.WorldSize.y / 2f) {
			translation += new Vector3 (0f, WorldManager.WorldSize.y + colliderCorrection);
			velocity.y = -Mathf.Abs (velocity.y);
		} else if (_transform.localPosition.y > WorldManager.WorldSize.y / 2f) {
			translation -= new Vector3 (0f, WorldManager.WorldSize.y + colliderCorrection);
			velocity.y = Mathf.Abs (velocity.y);
		}

		_transform.localPosition += translation;
		// Check if it worked after some time
		StartCoroutine (CR_CheckBounds ());
	}

	private IEnumerator CR_CheckBounds () {
		yield return new WaitForSeconds (0.5f);
		// If the player is still outside the camera frustum half a second later, the push repeats.
		if (!GeometryUtility.TestPlanesAABB (CameraManager.Instance.FrustrumPlanes, _collider.bounds)) {
			OutOfBounds ();
		}
	}

	#endregion

	public void GameOver (bool isAlive) {
		IsDead = true;
		if (isAlive) {
			_animator.SetTrigger ("trigFin");
			BackgroundManager.Instance.AnimateBackground (BackgroundAnimation.TimeOut, true, true);
		} else {
			_animator.SetTrigger ("trigDeath");
			BackgroundManager.Instance.AnimateBackground (BackgroundAnimation.PlayerDeath, true, true);
			// Feedback
			CameraManager.Instance.Shake (1f, true);
			XAudioEngine.Instance.Play ("sfx/player/player_death");
		}

		_collider.enabled = false;
		safetyNet.gameObject.SetActive (false);
		awaitingTurn = 0f;
		// Zeroing nextVelocity too stops Update's turn handling from acting on a pending swipe.
		nextVelocity = velocity = Vector3.zero;

		// Disable all active effects
		Everyplay.TakeThumbnail ();
		for (int i = 0; i < collectEffects.Length; i++) {
			collectEffects[i].Stop ();
		}

		// Taken on both time-out and death.
		LifeManager.Instance.Lives--;
		StartCoroutine (CR_Die ());
	}

	private IEnumerator CR_Die () {
		// The delay lets the end animation and effects play before the object is disabled.
		yield return new WaitForSeconds (0.5f);
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Start position for CR, waiting for the first swipe to start the game
	/// </summary>
	private IEnumerator CR_WaitForFirstSwipe () {
		// The game waits at center with zero velocity; spawning and recording begin only after the
		// first swipe sets nextVelocity.
		while (nextVelocity == Vector3.zero) {
			yield return null;
		}

		_animator.SetTrigger ("trigMove");
		trail.PlayerMoved ();
		GameManager.Instance.CanSpawn = true;
		EveryplayManager.Instance.StartRecording ();
	}

	private IEnumerator CR_BrokenConnection () {
		while (onBrokenConnection) {
			if (!GameManager.Instance.IsPaused) {
				// Corruption builds per frame while on a broken path, so the rate depends on frame
				// rate.
				GameManager.Instance.EditCorruption (0.0008f);
				CameraManager.Instance.Shake (0.09f, true);
			}
			yield return null;
		}
	}
}
