/*
 * Copies a horizontal strip of the screen into a texture and shows it on a UI element at a random
 * grid row for duration seconds. Begin places the element and starts a coroutine that reads the
 * strip in six slices, one per frame at end of frame, and shows the texture only after all of them
 * are read.
 */
using UnityEngine;
using System.Collections;

public class ScreenGrabGlitch : Glitch {
    [SerializeField] 
    private float duration;

    private float lifetime;

    [SerializeField]
    private UITexture uiTexture;

    Texture2D screenGrab;

    protected override void Awake() {
        Type = GlitchType.ScreenGrab;
        // Strip buffer of full screen width and a fifth of screen height, without mipmaps.
        screenGrab = new Texture2D(Screen.width, Screen.height / 5, TextureFormat.RGB24, false);
        base.Awake();
    }

    void Start() {
        uiTexture.width = (int)(uiTexture.width * UIManager.Instance.RelativeAspect.x);
    }

    void Update() {
        lifetime += Time.deltaTime;
        if (lifetime > duration) {
            End();
        }
    }

    public override void Begin() {
        // Center column of the grid and a random row from 1 to GridHeight - 3, since integer Range
        // excludes its upper bound.
        Vector2 position = new Vector2(WorldManager.Instance.CenterNode.Index.x, UnityEngine.Random.Range(1, WorldManager.Instance.GridHeight - 2));
        uiTexture.cachedTransform.localPosition = WorldManager.Instance.GridToPosition(position);
        base.Begin();
        lifetime = 0f;

        StartCoroutine(CR_CaptureScreenGrab());
    }

    public override void End() {
        uiTexture.cachedGameObject.SetActive(false);
        base.End();
    }

    IEnumerator CR_CaptureScreenGrab() {
        int yheight = (int)Camera.main.WorldToScreenPoint(uiTexture.cachedTransform.localPosition).y;

        int slices = 6;
        for (int i = 0; i < slices; i++) {
            yield return new WaitForEndOfFrame();
            // Slice bounds come from integer division, and each width is the difference of
            // neighbouring bounds, so the six slices tile the width: 1000 px gives bounds 0, 166,
            // 333, 500, 666, 833 and 1000.
            screenGrab.ReadPixels(new Rect(
                i * Screen.width / slices,
                yheight,
                (i + 1) * Screen.width / slices - i * Screen.width / slices,
                screenGrab.height), i * screenGrab.width / slices, 0);
        }
        screenGrab.Apply();

        uiTexture.cachedGameObject.SetActive(true);
        uiTexture.mainTexture = screenGrab;
    }
}
