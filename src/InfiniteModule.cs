/*
 * Shows a final score, counting up from zero against the saved best for the current game mode.
 * Show activates the panel and reads that best. The count-up coroutine fills the progress bars and
 * announces a new record at most once. It then shakes the camera, spawns experience particles and
 * plays the position tween. Reset undoes this only if Show ran.
 */
using UnityEngine;
using System.Collections;

public class InfiniteModule : MonoBehaviour
{
    [SerializeField]
    private UIProgressBar[] progressBars = new UIProgressBar[4];
    [SerializeField]
    private UILabel scoreText;
    [SerializeField]
    private UILabel recordText;

    private Transform _transform;
    private TweenScale _tweenScale;
    private TweenPosition _tweenPosition;
    private float oldHighscore;
    private float currentScore;
    private bool isRecordBroken;
    private bool isActive;

    void Awake()
    {
        _transform = GetComponent<Transform>();
        _tweenPosition = GetComponent<TweenPosition>();
        _tweenScale = GetComponent<TweenScale>();

        scoreText.text = "0";
        isActive = false;
        isRecordBroken = false;
    }

    public void Show(float _currentScore, float _oldHighscore = 0)
    {
        gameObject.SetActive(true);
        isActive = true;
        currentScore = _currentScore;
        oldHighscore = Core.Instance.SaveManager.GetHighscore(GameManager.Instance.CurrentRound.GameMode);
        recordText.text = "YOUR_BEST::" + oldHighscore.ToString("n0");
        StartCoroutine(CR_UpdateScore(currentScore));
    }

    private IEnumerator CR_UpdateScore(float score)
    {
        yield return new WaitForSeconds(0.2f);

        int tempScore = 0;
        float scale = 1f;
        // The count lasts score / 150000 seconds, so 300000 takes 2 s. A score of 0 gives infinite
        // speed and ends the loop after one frame.
        float animSpeed = 150000 / score;
        float t = 0f;

        while (t < 1f)
        {
            if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
            {
                // Each new touch skips 35% of the count.
                t += 0.35f;
            }

            tempScore = (int)Mathf.Lerp(0f, score, t);
            scoreText.text = tempScore.ToString("n0");

            scale += 0.001f;
            // Grows 0.001 per frame up to 1.3, which it reaches after 300 frames.
            _transform.localScale = Vector3.one * Mathf.Min(scale, 1.3f);

            if (tempScore > oldHighscore && !isRecordBroken)
            {
                isRecordBroken = true;
                ShowNewRecord();
            }

            // A first play has no best (0), so it divides by 1 to keep the bars from NaN.
            progressBars[0].value = progressBars[2].value = Mathf.Min(1f, tempScore / Mathf.Max(1f, oldHighscore));
            // Each of these bars wraps five times per best score: a best of 1000 and a count of
            // 300 give 1.5 % 1 = 0.5.
            progressBars[1].value = progressBars[3].value = (tempScore * 5f / Mathf.Max(1f, oldHighscore)) % 1f;

            yield return null;
            t += Time.deltaTime * animSpeed;
        }

        scoreText.text = score.ToString("n0");
        CameraManager.Instance.Shake(score / 1000000, true);
        // For example 300000 spawns 200 particles.
        ExpManager.Instance.InstantiateExpParticles(_transform.localPosition, (int)score / 1500);

        yield return new WaitForSeconds(0.2f);

        _tweenPosition.PlayForward();
    }

    private void ShowNewRecord()
    {
        _tweenScale.PlayForward();
        recordText.text = "NEW RECORD";
        CameraManager.Instance.Shake(0.8f, true);
        XAudioEngine.Instance.Play("sfx/ui/ui_newHighscore");
    }

    public void Reset()
    {
        if(!isActive)
        {
            return;
        }

        _tweenScale.ResetToBeginning();
        _tweenPosition.ResetToBeginning();
        scoreText.text = "0";
        // Cleared so the next Show can announce a record again.
        isRecordBroken = false;
        isActive = false;
        gameObject.SetActive(false);
    }
}
