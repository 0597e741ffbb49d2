/*
 * Runs the main camera as a scene singleton and lays a random shake offset over whatever position
 * FocusOn or Reset sets. Awake records start positions and the orthographic size, and computes pan
 * limits when clamping is on. The current shake offset is held in movement: the coroutine swaps it
 * each frame and FocusOn adds it back, so shake and focus combine. The UI camera is shaken
 * separately, from its own start position.
 */
using UnityEngine;
using System.Collections;

public class CameraManager : MonoBehaviour
{
    private static CameraManager instance = null;
    public static CameraManager Instance
    {
        get
        {
            return instance;
        }
    }

    public bool IsShaking { get; private set; }
    private const float SHAKE_DECAY = 0.025f;

    private Transform _transform;
    private Camera mainCam;
    private Vector3 mainCamStartPos;
    private Camera uiCam;
    private Vector3 uiCamStartPos;

    private float shakeIntensity;

    private Vector3 movement;

    [Range(0.01f, 1)]
    public float MinZoom;

    [Range(1, 10)]
    public float MaxZoom;

    private float startSize;

    public bool ClampMovement;
    private float maxPosX;
    private float maxPosY;

    public float MaxMoveSpeed;
    public float MaxZoomSpeed;

    public Plane[] FrustrumPlanes { get; private set; }

    private void Awake()
    {
        if (instance != null
        && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        _transform = GetComponent<Transform>();

        mainCam = GetComponent<Camera>();
        mainCamStartPos = mainCam.transform.position;

        uiCam = UICamera.mainCamera;
        uiCamStartPos = uiCam.transform.position;

        startSize = mainCam.orthographicSize;

        // Computed once here and not refreshed by FocusOn, so the planes describe the camera as it
        // was in Awake.
        FrustrumPlanes = GeometryUtility.CalculateFrustumPlanes(mainCam);

        if (ClampMovement)
        {
            // These are the pan limits at MaxZoom: startSize 5, MaxZoom 2 and aspect 1.5 give
            // maxPosX 3.75 and maxPosY 2.5.
            maxPosX = startSize * (1f/MaxZoom) * mainCam.aspect;
            maxPosY = startSize * (1f/MaxZoom);
        }

        IsShaking = false;
    }

    public void Shake(float intensity, bool includeUI = true)
    {
        // A new request only raises the intensity. It never starts a second coroutine while one is
        // running.
        shakeIntensity = Mathf.Max(shakeIntensity, intensity);

        if (!IsShaking)
        {
            IsShaking = true;

            StartCoroutine(CR_Shake(includeUI));
        }
    }

    private IEnumerator CR_Shake(bool includeUI)
    {
        while(shakeIntensity > 0)
        {
            // The offset is swapped on the current position, so a focused camera stays where it is.
            Vector3 lastMovement = movement;
            // Intensity 0.1 gives an offset of up to 10 units in x and y. A decay of 0.025 per
            // frame ends the shake after about four frames.
            movement = Random.insideUnitCircle * shakeIntensity * 100f;

            _transform.position += movement - lastMovement;
            // The UI camera gets a hundredth of the offset, set from its start position rather
            // than added.
            if(includeUI) 
                uiCam.transform.position = uiCamStartPos + (movement * 0.01f);

            shakeIntensity -= SHAKE_DECAY;

            yield return null;
        }

        shakeIntensity = 0;

        // Only the last offset is removed, because each frame already took back the one before it.
        _transform.position -= movement;
        movement = Vector3.zero;

        uiCam.transform.position = uiCamStartPos;

        IsShaking = false;
    }

    public void FocusOn(Vector3 targetPosition, float zoom)
    {
        zoom = Mathf.Clamp(zoom, MinZoom, MaxZoom);

        // The step grows as the camera zooms in: at half the start size it moves twice
        // MaxMoveSpeed per call.
        Vector3 newPosition = Vector3.MoveTowards(
            _transform.position, targetPosition,
            MaxMoveSpeed * (startSize/mainCam.orthographicSize));

        if (ClampMovement)
        {
            // The allowed range grows with zoom above 1. At zoom 1 or below the camera is held at
            // 0, and at zoom 2 it reaches maxPosX.
            newPosition.x = Mathf.Clamp(newPosition.x,
                -(Mathf.Max(0,zoom-1) * maxPosX),
                (Mathf.Max(0,zoom-1) * maxPosX));
            newPosition.y = Mathf.Clamp(newPosition.y,
                -(Mathf.Max(0,zoom-1) * maxPosY),
                (Mathf.Max(0,zoom-1) * maxPosY));
        }

        newPosition.z = mainCamStartPos.z;

        _transform.position = newPosition + movement;
        // A zoom of exactly 1 snaps to the start size at once. Any other zoom eases toward its
        // target size by MaxZoomSpeed per call.
        if (zoom != 1)
        {
            mainCam.orthographicSize = Mathf.MoveTowards(
                mainCam.orthographicSize,
                Mathf.Clamp(startSize * (1f / zoom), startSize * (1f / MaxZoom), startSize * (1f / MinZoom)),
                MaxZoomSpeed);
        }
        else
        {
            mainCam.orthographicSize = Mathf.Clamp(startSize * (1f / zoom), startSize * (1f / MaxZoom), startSize * (1f / MinZoom));
        }
    }

    public void Reset()
    {
        // A running shake goes on from the start position.
        movement = Vector3.zero;
        // The orthographic size is left as it is; only the positions go back.
        _transform.position = mainCamStartPos;
        uiCam.transform.position = uiCamStartPos;
    }
}
