/*
 * Extends NGUI's UIScrollView with custom movement that locks each drag to one axis. Awake forces
 * Movement.Custom and keeps a copy of the inspector customMovement as the base. When the touch's
 * total delta passes 20 on its dominant axis, Drag zeroes the other axis of customMovement. When
 * the drag finishes, EvaluatePanelPosition rebuilds customMovement from the base and the lock
 * clears. EvaluatePanelPosition also runs on every press and release. It zeroes an axis when the
 * clip offset is more than half a screen from the origin on the other axis, so a panel scrolled
 * far one way moves only that way.
 */
using UnityEngine;

public class UIXScrollView : UIScrollView
{
	const float minSwipeDist = 20f;

	bool isLocked;

	/// <summary>
	/// Copy of the inspector axes; EvaluatePanelPosition restores any zeroed axis of customMovement
	/// from it.
	/// </summary>
	Vector2 baseCustomMovement;

	protected override void Awake()
	{
		base.Awake();

		movement = Movement.Custom;

		// Vector2 is a struct, so this keeps an independent copy that later changes to
		// customMovement leave alone.
		baseCustomMovement = new Vector2(customMovement.x, customMovement.y);

		isLocked = false;
	}

	void Start()
	{
		// Drag-finish notifications clear the axis lock and re-evaluate the allowed axes.
		onDragFinished += OnDragFinished;
	}

	public override void Drag ()
	{
		// Don't execute logic when using controller as drag scheme
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
			return;


		// Lock scrolling to one axis at a time based on the initial swipe direction
		if (!isLocked)
		{
			// Determine direction of swipe
			if (Mathf.Abs(UICamera.currentTouch.totalDelta.x) > Mathf.Abs(UICamera.currentTouch.totalDelta.y)
				&& Mathf.Abs(UICamera.currentTouch.totalDelta.x) > minSwipeDist)
			{
				// Lock to horizontal
				customMovement.y = 0f;
				// Example: a total delta of (35, 10) has |35| > |10| and 35 > 20, so it locks
				// horizontal. A delta of (15, 5) passes neither test, so the view stays unlocked
				// and moves on both axes until a later frame decides.
				isLocked = true;
			}
			else if (Mathf.Abs(UICamera.currentTouch.totalDelta.y) > Mathf.Abs(UICamera.currentTouch.totalDelta.x) 
				&& Mathf.Abs(UICamera.currentTouch.totalDelta.y) > minSwipeDist)
			{
				// Lock to vertical
				customMovement.x = 0f;
				isLocked = true;
			}
		}


		// If the scroll view is disabled, nothing to drag
		if (enabled && NGUITools.GetActive(gameObject) && mShouldMove)
		{
			// -10 marks no owning touch; the first touch that drags claims the drag.
			if (mDragID == -10) mDragID = UICamera.currentTouchID;
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
			
			if (smoothDragStart && !mDragStarted)
			{
				mDragStarted = true;
				// The delta gathered before the drag began is stored and subtracted from the touch
				// position below, so the content does not jump by that amount.
				mDragStartOffset = UICamera.currentTouch.totalDelta;
				if (onDragStarted != null) onDragStarted();
			}

			Ray ray = smoothDragStart ?
				(UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos - mDragStartOffset)) :
				(UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos));

			float dist = 0f;
			
			// The ray hits the plane built at press time; the offset is the world-space move since
			// the last hit point.
			if (mPlane.Raycast(ray, out dist))
			{
				Vector3 currentPos = ray.GetPoint(dist);
				Vector3 offset = currentPos - mLastPos;
				mLastPos = currentPos;

				if (offset.x != 0f || offset.y != 0f || offset.z != 0f)
				{
					// Awake sets movement to Custom, so the final branch applies and a zeroed
					// customMovement axis cancels motion along that local axis.
					offset = mTrans.InverseTransformDirection(offset);

					if (movement == Movement.Horizontal)
					{
						offset.y = 0f;
						offset.z = 0f;
					}
					else if (movement == Movement.Vertical)
					{
						offset.x = 0f;
						offset.z = 0f;
					}
					else if (movement == Movement.Unrestricted)
					{
						offset.z = 0f;
					}
					else
					{
						offset.Scale(customMovement);
					}
					
					offset = mTrans.TransformDirection(offset);
				}

				// Adjust the momentum
				if (dragEffect == DragEffect.None)
				{
					mMomentum = Vector3.zero;
				}
				else
				{
					// Momentum moves 67% of the way toward itself plus a scaled offset. For
					// example, momentum 0, offset 10 and momentumAmount 35 give a target of 3.5
					// and a result of about 2.35.
					mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
				}
				
				// Move the scroll view
				if (!iOSDragEmulation || dragEffect != DragEffect.MomentumAndSpring)
				{
					MoveAbsolute(offset);
				}
				else
				{
					// With iOS-style emulation, content pushed more than 1 unit past its bounds
					// drags at half speed and loses half its momentum.
					Vector3 constraint = mPanel.CalculateConstrainOffset(bounds.min, bounds.max);

					if (constraint.magnitude > 1f)
					{
						MoveAbsolute(offset * 0.5f);
						mMomentum *= 0.5f;
					}
					else
					{
						MoveAbsolute(offset);
					}
				}
				
				// Restrict the contents to be within the scroll view's bounds
				if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None && dragEffect != DragEffect.MomentumAndSpring)
				{
					// Hard restriction applies only when no spring effect will pull the content
					// back.
					RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
				}
			}
		}

	}

	public override void Press (bool pressed)
	{
		// Don't execute logic when using controller as drag scheme
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
			return;

		// Clearing these lets the first Drag call after the press capture a fresh start offset.
		if (smoothDragStart && pressed)
		{
			mDragStarted = false;
			mDragStartOffset = Vector2.zero;
		}

		// Runs before the enabled check, on both press and release, so the allowed axes follow the
		// current panel position.
		EvaluatePanelPosition();

		if (enabled && NGUITools.GetActive(gameObject))
		{
			// Releasing with the owning touch frees the drag for the next touch.
			if (!pressed && mDragID == UICamera.currentTouchID) mDragID = -10;
			mCalculatedBounds = false;
			mShouldMove = shouldMove;
			// When shouldMove is false, the rest of the press handling is skipped.
			if (!mShouldMove) return;
			mPressed = pressed;

			if (pressed)
			{
				// Remove all momentum on press
				mMomentum = Vector3.zero;
				mScroll = 0f;
				
				// Disable the spring movement
				DisableSpring();
				
				// Remember the hit position
				mLastPos = UICamera.lastWorldPosition;
				
				// Create the plane to drag along
				mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
				
				// Ensure that we're working with whole numbers, keeping everything pixel-perfect
				Vector2 co = mPanel.clipOffset;
				// Clip offset and local position are rounded together so content stays
				// pixel-aligned.
				co.x = Mathf.Round(co.x);
				co.y = Mathf.Round(co.y);
				mPanel.clipOffset = co;
				
				Vector3 v = mTrans.localPosition;
				v.x = Mathf.Round(v.x);
				v.y = Mathf.Round(v.y);
				mTrans.localPosition = v;
				
				if (!smoothDragStart)
				{
					mDragStarted = true;
					mDragStartOffset = Vector2.zero;
					if (onDragStarted != null) onDragStarted();
				}
			}
			else if (centerOnChild)
			{
				// This path also raises onDragFinished after recentering, so the axis lock clears
				// here too.
				centerOnChild.Recenter();
				onDragFinished.Invoke();
			}
			else
			{
				if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
					RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
			
				// Only a drag that actually started raises onDragFinished and resets the lock.
				if (mDragStarted && onDragFinished != null)
					onDragFinished();
				
				if (!mShouldMove && onStoppedMoving != null)
					onStoppedMoving();
			}
		}
	}

	protected override void LateUpdate ()
	{
		if (!Application.isPlaying) return;
		float delta = RealTime.deltaTime;

		if (!mShouldMove) return;

		// If dragging, don't do anything!
		if (!mPressed)
		{
			// Apply momentum
			if (mMomentum.magnitude > 0.0001f || mScroll != 0f)
			{
				if (movement == Movement.Horizontal)
				{
					mMomentum -= mTrans.TransformDirection(new Vector3(mScroll * 0.05f, 0f, 0f));
				}
				else if (movement == Movement.Vertical)
				{
					mMomentum -= mTrans.TransformDirection(new Vector3(0f, mScroll * 0.05f, 0f));
				}
				else if (movement == Movement.Unrestricted)
				{
					mMomentum -= mTrans.TransformDirection(new Vector3(mScroll * 0.05f, mScroll * 0.05f, 0f));
				}
				else
				{
					// With Custom movement the scroll wheel pushes both axes scaled by
					// customMovement, e.g. mScroll 2 with (1, 0) subtracts (0.1, 0), so a zeroed
					// axis gets no wheel momentum.
					mMomentum -= mTrans.TransformDirection(new Vector3(mScroll * customMovement.x * 0.05f, mScroll * customMovement.y * 0.05f, 0f));
				}

				// The wheel input decays toward zero with strength 20 each frame.
				mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);
				
				Vector3 offset = NGUIMath.SpringDampen(ref mMomentum, dampenStrength, delta);
				MoveAbsolute(offset);
				
				if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
				{
					if (NGUITools.GetActive(centerOnChild))
					{
						// With a page threshold set, momentum is dropped outright; without one,
						// the child is recentered every frame.
						if (centerOnChild.nextPageThreshold != 0f)
						{
							mMomentum = Vector3.zero;
							mScroll = 0f;
						}
						else
						{
							centerOnChild.Recenter();
						}
					}
					else
					{
						RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
					}
				}

				if (onMomentumMove != null) onMomentumMove();
			}
			else
			{
				mScroll = 0f;
				mMomentum = Vector3.zero;
				SpringPanel sp = GetComponent<SpringPanel>();
				// While an enabled SpringPanel is still moving the content, stopping is postponed
				// and this branch runs again next frame.
				if (sp != null && sp.enabled) return;
				mShouldMove = false;
				if (onStoppedMoving != null) onStoppedMoving();
			}
		}
		else
		{
			mScroll = 0f;

			// Dampen the momentum
			NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
		}
	}

	public override void MoveRelative (Vector3 relative)
	{
		// The transform moves by relative and the clip offset by its negative, so the clipped area
		// stays fixed on screen while the content shifts. Only x and y of the clip offset change.
		mTrans.localPosition += relative;
		Vector2 co = mPanel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		mPanel.clipOffset = co;
	}

	void OnDragFinished()
	{
		EvaluatePanelPosition();

		isLocked = false;
	}

	void EvaluatePanelPosition()
	{
		Vector2 value = new Vector2(baseCustomMovement.x, baseCustomMovement.y);

		// Example: with a screen width of 1080 and clipOffset.x of -600, 600 > 540, so only
		// horizontal movement is allowed. The x test runs first; when neither test passes, both
		// base axes are restored.
		if (Mathf.Abs(mPanel.clipOffset.x) > UIManager.Instance.ScreenSize.x / 2f)
		{
			value.y = 0f;
		}
		else if (Mathf.Abs(mPanel.clipOffset.y) > UIManager.Instance.ScreenSize.y / 2f)
		{
			value.x = 0f;
		}

		customMovement = value;
	}
}
