/*
 * Floats a pooled score text upward. Trigger reparents it to the HUD and sets its text and
 * starting world position. Update moves it up by moveDistance over duration, converting to UI
 * coordinates every frame so it follows the world point. It fades by the curve and returns itself
 * to the pool when finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreNumber : MonoBehaviour
{
    public RectTransform rectTransform;
    public CanvasGroup canvasGroup;
    public Text label;

    public AnimationCurve fadeCurve;

    public float duration = 0.5f;
    public float moveDistance = 0.5f;
    bool animate;
    float time;

    Vector3 worldPosition;

    public void Trigger(string text, Vector3 position)
    {
        rectTransform.SetParent(UIManager.HUDScreen.transform);
        rectTransform.localScale = Vector3.one;
        worldPosition = position;
        canvasGroup.alpha = 1f;
        label.text = text;
        time = 0f;
        animate = true;
    }

    void Update()
    {
        if (animate)
        {
            time += Time.deltaTime;
            // For example, with duration 0.5, after 0.25 seconds p is 0.5 and the text is halfway
            // up.
            float p = Mathf.Clamp01(time / duration);

            Vector3 pos = Vector3.Lerp(worldPosition, worldPosition + (Vector3.up * moveDistance), p);
            // The curve is evaluated in reverse, so its value at 1 gives the starting alpha and
            // its value at 0 gives the final alpha.
            canvasGroup.alpha = fadeCurve.Evaluate(1f - p);
            rectTransform.anchoredPosition = UIManager.WorldToUI(pos);

            if (time >= duration)
            {
                Destroy();
            }
        }
    }

    public void Destroy()
    {
        animate = false;
        ObjectPool.Return(this.gameObject);
    }
}
