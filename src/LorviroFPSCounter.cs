using System.Collections;
using UnityEngine;using UnityEngine.UI;

/// <summary>
/// Debug overlay that shows current, lowest and average frame rate, with an arrow that is green and
/// upright when the rate held or rose and red and flipped when it fell.
/// </summary>
public class LorviroFPSCounter : MonoBehaviour
{
    public RectTransform arrowHolder;
    public Image arrowImage;
    public GameObject fpsResetButton;

    public float frequency = 0.5f;
    public int nbDecimal = 1;
    public float lowestValueInterval = 5;

    string sFPS = string.Empty;

    float lowest = 1000.0f;
    string sLowest = string.Empty;
    float accum;
    int frames;

    float lastFps;

    private float avgSum;
    private int frameCnt;
    private float avgValue;

    private Text label;

    private float lowestLastTime;
    private bool lastTimeUpdated;

    private Coroutine fpsUpdater;

    private bool showDebugLabel = true;

    void Awake()
    {
        label = GetComponent<Text>();
    }

    void OnDestroy()
    {
    }

    private void UpdateVisibility(bool debugEnabled)
    {
        showDebugLabel = debugEnabled;
        if (showDebugLabel)
        {
            label.text = string.Empty;
            label.enabled = true;
            arrowHolder.gameObject.SetActive(true);
            fpsResetButton.SetActive(true);
        }
        else
        {
            label.text = string.Empty;
            label.enabled = false;
            arrowHolder.gameObject.SetActive(false);
            fpsResetButton.SetActive(false);
        }
    }

    void OnEnable()
    {
        fpsUpdater = StartCoroutine(UpdateFPS());
    }

    void OnDisable()
    {
        StopCoroutine(fpsUpdater);
    }

    private IEnumerator UpdateFPS()
    {
        accum = 0;
        while (UnityEngine.Application.isPlaying)
        {
            // This is the mean of the per-frame rates Update collected since the last pass. For
            // example, 30 frames summing to 1800 give 60. An empty window divides by 1 and yields
            // 0.
            float fps = accum / ((frames <= 0) ? 1 : frames);
            sFPS = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));
            bool hitLow = false;
            // The fps > 0 check keeps an empty window's 0 from becoming the lowest.
            if (fps < lowest && fps > 0f)
            {
                hitLow = true;
                lowest = fps;
                sLowest = sFPS;
            }

            // This resets the low once per arming. lastTimeUpdated stays true until ResetFps
            // clears it.
            if (!lastTimeUpdated && (Time.time - lowestLastTime) > lowestValueInterval)
            {
                lastTimeUpdated = true;
                lowest = 1000.0f;
            }

            if (!float.IsNaN(fps))
            {
                frameCnt++;
                avgSum += fps;
                avgValue = avgSum / frameCnt;
            }

            // Green at 30 and above, yellow above 15, red at 15 or below.
            string color = (fps >= 30) ? "00ff00" : ((fps > 15) ? "ffff00" : "ff0000");

            accum = 0;
            frames = 0;

            if (showDebugLabel)
            {
                label.text = "<color=#" + color + ">FPS: " + sFPS + "</color> / <color=#" + (hitLow ? "ff0000" : "00ff00") + "> LOW: " + sLowest + "</color> / <color=#0000ff>AVG: " + avgValue.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10)) + "</color>";

                // Places the arrow left of the text. For example, a preferred width of 295 gives x
                // = 1 - 300/600 = 0.5.
                Vector2 temp = new Vector2(1f - ((label.preferredWidth + 5f) / 600f), .5f);

                // Despite the name, this is true when fps rose or stayed equal, so a steady rate
                // shows green.
                bool fpsLower = lastFps <= fps;

                arrowImage.color = (fpsLower) ? Color.green : Color.red;

                arrowHolder.anchorMax = temp;
                arrowHolder.anchorMin = temp;

                arrowHolder.localScale = (fpsLower) ? Vector3.one : new Vector3(1f, -1f, 1f);

                // This is only updated while the label is shown, so after re-enabling, the
                // comparison uses the last displayed value.
                lastFps = fps;
            }

            // Real time, so the refresh interval holds when Time.timeScale is 0 or slowed.
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + frequency)
            {
                yield return null;
            }
        }
    }

    void Update()
    {
        // Unscaled, so pausing or slowing game time does not distort the reading.
        accum += 1f / Time.unscaledDeltaTime;
        frames++;
    }

    /// <summary>
    /// Re-arms the one-time low reset and clears the running average.
    /// </summary>
    public void ResetFps()
    {
        lastTimeUpdated = false;
        ResetAverageFPS();
        Debug.Log("Reset FPS");
    }

    public void ResetAverageFPS()
    {
        frameCnt = 0;
        avgSum = 0;
        avgValue = 0;
    }

    public float GetAverageFPS()
    {
        return avgValue;
    }
}
