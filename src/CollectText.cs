/*
 * Shows a text popup that takes a multiplier colour, drifts upward and fades, then hides itself.
 * Show fills it in and activates it, and activation runs OnEnable, which starts the fade.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UILabel))]
public class CollectText : MonoBehaviour
{
    private Transform _transform;
    public float scrollSpeed;
    public float fadeDuration = 2f;

    private UILabel label;
    private UISprite[] background;

    void Awake()
    {
        _transform = transform;
        label = gameObject.GetComponent<UILabel>();
        // Show tints indices 0 and 1, so the children must hold at least two UISprite components.
        background = GetComponentsInChildren<UISprite>();
        label.text = "0000";
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        StartCoroutine(CR_Fade());
    }

    public void Show(string text, Vector3 position, float scale, int colorIndex)
    {
        label.text = text;
        // Indices past the table's end use its last colour.
        label.color = background[1].color = background[0].color = MultiplierWidget.MULTIPLIER_COLORS[Mathf.Min(colorIndex, MultiplierWidget.MULTIPLIER_COLORS.Length - 1)];
        // Incoming position is scaled to world units; the per-frame scroll below uses the
        // same factor.
        _transform.position = position * UIManager.UI_TO_WORLD_SCALE;
        _transform.localScale = Vector3.one * scale;
        gameObject.SetActive(true);
    }

    IEnumerator CR_Fade()
    {
        float speed = 1f / fadeDuration;
        float t = 0f;

        while (t < 1f)
        {
            float alpha = Mathf.Lerp(1f, 0f, t);
            // Alpha follows (1 - t) to the power 0.2, so it stays high until late: at t = 0.9 it
            // is about 0.63.
            label.color = new Color(label.color.r, label.color.g, label.color.b, Mathf.Pow(alpha, 0.2f));
            // Moves a fixed step per loop pass, not scaled by frame time.
            _transform.Translate(new Vector3(0f, scrollSpeed, 0f) * UIManager.UI_TO_WORLD_SCALE);

            if (t > 0.7f)
            {
                // Past 70% the characters are reordered by a random true/false key and an extra
                // frame is yielded. After that point t advances every second frame, so the last
                // stretch takes about twice as long.
                label.text = new string((from s in label.text.ToCharArray()
                                         orderby Random.Range(0, 2) % 2 == 0
                                         select s).ToArray());
                yield return null;
            }

            yield return null;
            t += Time.deltaTime * speed;
        }

        gameObject.SetActive(false);
    }

}
