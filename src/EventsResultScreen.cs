/*
 * Result panel shown for events mode, built on ScreenBase; each time it opens, its button holder
 * is switched back on.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EventsResultScreen : ScreenBase
{
    [Header("Events Result Screen")]
    public GameObject buttonHolder;

    #region Overridden Methods

    public override void Init()
    {
        base.Init();
        // Starts as not showing, so ResultScreen.OnBackToMenu opens this panel first when an ended
        // event is left.
        showing = false;
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);
        buttonHolder.SetActive(true);
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
    }

    #endregion
}
