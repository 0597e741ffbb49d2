// Stand-in for NGUI (Tasharen's UI toolkit for Unity): scrolling (UIScrollView, UIDragScrollView, UICenterOnChild, SpringPanel).
using UnityEngine;

/// <summary>
/// Moves a clipped panel's content: the panel's transform moves by a delta and its clipOffset by minus the
/// delta, so the visible region stays put while the children slide. Drags feed momentum, which LateUpdate
/// spends with dampening.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool smoothDragStart = true;
	public bool iOSDragEmulation = true;
	public float momentumAmount = 35f;
	public float dampenStrength = 9f;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public UICenterOnChild centerOnChild;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Plane mPlane;
	protected Vector3 mLastPos;
	protected bool mPressed;
	protected Vector3 mMomentum = Vector3.zero;
	protected float mScroll;
	protected Bounds mBounds;
	protected bool mCalculatedBounds;
	protected bool mShouldMove;
	protected int mDragID = -10;
	protected Vector2 mDragStartOffset = Vector2.zero;
	protected bool mDragStarted;

	public UIPanel panel { get { return mPanel; } }

	/// <summary>Setting it also lets the view move again.</summary>
	public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; mShouldMove = true; } }

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || movement == Movement.Custom && customMovement.x != 0f; }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || movement == Movement.Custom && customMovement.y != 0f; }
	}

	/// <summary>The child widgets' bounds in the view's own space, worked out again after each press.</summary>
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
			}
			return mBounds;
		}
	}

	/// <summary>Free views always move; clipped ones when the content is larger than the region or lies outside it.</summary>
	protected virtual bool shouldMove
	{
		get
		{
			if (!restrictWithinPanel || mPanel.clipping == UIDrawCall.Clipping.None) return true;
			Bounds b = bounds;
			Vector4 r = mPanel.finalClipRegion;
			return canMoveHorizontally && b.size.x > r.z + 0.5f || canMoveVertically && b.size.y > r.w + 0.5f
				|| mPanel.CalculateConstrainOffset(b.min, b.max).sqrMagnitude > 0.25f;
		}
	}

	protected virtual void Awake()
	{
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
		if (centerOnChild == null) centerOnChild = GetComponent<UICenterOnChild>();
	}

	public virtual void Press(bool pressed)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		if (!pressed && mDragID == UICamera.currentTouchID) mDragID = -10;
		mCalculatedBounds = false;
		mShouldMove = shouldMove;
		if (!mShouldMove) return;
		mPressed = pressed;
		if (pressed)
		{
			mMomentum = Vector3.zero;
			mScroll = 0f;
			DisableSpring();
			mLastPos = UICamera.lastWorldPosition;
			mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
			mDragStarted = false;
			mDragStartOffset = Vector2.zero;
			return;
		}
		if (centerOnChild != null) centerOnChild.Recenter();
		else if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
			RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
		if (mDragStarted && onDragFinished != null) onDragFinished();
	}

	public virtual void Drag()
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || !mShouldMove) return;
		if (mDragID == -10) mDragID = UICamera.currentTouchID;
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		if (!mDragStarted)
		{
			// With smoothDragStart the touch's travel so far is skipped, so the content does not jump.
			mDragStarted = true;
			mDragStartOffset = smoothDragStart ? UICamera.currentTouch.totalDelta : Vector2.zero;
			if (onDragStarted != null) onDragStarted();
		}
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos - mDragStartOffset);
		float dist;
		if (!mPlane.Raycast(ray, out dist)) return;
		Vector3 currentPos = ray.GetPoint(dist);
		Vector3 offset = mTrans.InverseTransformDirection(currentPos - mLastPos);
		mLastPos = currentPos;
		if (movement == Movement.Horizontal) offset = new Vector3(offset.x, 0f, 0f);
		else if (movement == Movement.Vertical) offset = new Vector3(0f, offset.y, 0f);
		else if (movement == Movement.Unrestricted) offset.z = 0f;
		else offset = Vector3.Scale(offset, new Vector3(customMovement.x, customMovement.y, 0f));
		offset = mTrans.TransformDirection(offset);
		mMomentum = dragEffect == DragEffect.None ? Vector3.zero : Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
		MoveAbsolute(offset);
		if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None && dragEffect != DragEffect.MomentumAndSpring)
			RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
	}

	/// <summary>Spends the momentum once released; when it is gone (and no spring runs) the view stops and says so.</summary>
	protected virtual void LateUpdate()
	{
		float delta = RealTime.deltaTime;
		if (!mShouldMove) return;
		if (mPressed)
		{
			NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
			return;
		}
		mScroll = 0f;
		if (mMomentum.magnitude > 0.0001f)
		{
			MoveAbsolute(NGUIMath.SpringDampen(ref mMomentum, dampenStrength, delta));
			if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
			{
				if (NGUITools.GetActive(centerOnChild)) centerOnChild.Recenter();
				else RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
			}
			if (onMomentumMove != null) onMomentumMove();
			return;
		}
		mMomentum = Vector3.zero;
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null && sp.enabled) return;
		mShouldMove = false;
		if (onStoppedMoving != null) onStoppedMoving();
	}

	/// <summary>Moves the content by a delta in the view's own space.</summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		mTrans.localPosition += relative;
		Vector2 co = mPanel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		mPanel.clipOffset = co;
	}

	/// <summary>Moves the content by a delta in world space.</summary>
	public void MoveAbsolute(Vector3 absolute)
	{
		MoveRelative(mTrans.InverseTransformPoint(absolute) - mTrans.InverseTransformPoint(Vector3.zero));
	}

	/// <summary>Brings content that lies outside the clip region back into it, at once or by spring; true if it had to.</summary>
	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		Bounds b = bounds;
		Vector3 constraint = mPanel.CalculateConstrainOffset(b.min, b.max);
		if (!horizontal) constraint.x = 0f;
		if (!vertical) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;
		if (!instant && dragEffect == DragEffect.MomentumAndSpring)
		{
			SpringPanel.Begin(mPanel.gameObject, mTrans.localPosition + constraint, 13f);
			return true;
		}
		MoveRelative(constraint);
		mMomentum = Vector3.zero;
		mScroll = 0f;
		return true;
	}

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}
}

/// <summary>Passes the presses and drags its object gets on to a scroll view (none: they go nowhere).</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled && NGUITools.GetActive(gameObject)) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled && NGUITools.GetActive(gameObject)) scrollView.Drag();
	}
}

/// <summary>
/// Centres the scroll view it belongs to on one of this object's children: CenterOn springs the view so that
/// child sits at the panel's centre, raising onCenter at once and onFinished when the move ends.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public float nextPageThreshold = 0f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable()
	{
		FindScrollView();
	}

	UIScrollView FindScrollView()
	{
		if (mScrollView == null)
		{
			mScrollView = GetComponentInParent<UIScrollView>();
			if (mScrollView != null) mScrollView.centerOnChild = this;
		}
		return mScrollView;
	}

	/// <summary>Centres on the active child nearest to the panel's centre.</summary>
	public void Recenter()
	{
		UIScrollView sv = FindScrollView();
		if (sv == null || sv.panel == null) return;
		Vector2 centre = PanelCentre(sv.panel);
		Transform closest = null;
		float best = float.MaxValue;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeInHierarchy) continue;
			float d = ((Vector2)t.position - centre).sqrMagnitude;
			if (d < best) { best = d; closest = t; }
		}
		if (closest != null) CenterOn(closest);
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = FindScrollView();
		if (sv == null || sv.panel == null || target == null) return;
		Transform pt = sv.panel.transform;
		Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(PanelCentre(sv.panel));
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		mCenteredObject = target.gameObject;
		SpringPanel.Begin(pt.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
		if (onCenter != null) onCenter(mCenteredObject);
		// The spring does the moving now; the view stops once it is done.
		sv.currentMomentum = Vector3.zero;
	}

	/// <summary>The world position of the clip region's centre (the panel's origin at rest when it does not clip).</summary>
	static Vector3 PanelCentre(UIPanel p)
	{
		Vector4 r = p.finalClipRegion;
		return p.transform.TransformPoint(new Vector3(r.x, r.y, 0f));
	}
}

/// <summary>Springs a panel to a local position, moving its clipOffset the opposite way, then calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		transform.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset -= (Vector2)(after - before);
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
