using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using frame8.Logic.Misc.Other.Extensions;

/// <summary>
/// Shows loading progress.
/// </summary>
public class LoadingScreen : ScreenBase {

    public GameObject progressBar;
    public Image progressFill;

    private bool showProgress = false;
    public bool disableProgressbar = true;

    /// <summary>
    /// Enable/disable progress bar. Will refuse to enable progress bar if <see cref="disableProgressbar"/> 
    /// is true.
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public void ShowProgress (bool show) {
        // disableProgressbar overrides every request, so the bar stays hidden even while
        // SetProgress reports progress.
        if ( disableProgressbar ) {
            show = false;
        }
        showProgress = show;
        progressBar.SetActive( showProgress );
    }

    /// <summary>
    /// Sets the progress.
    /// </summary>
    /// <param name="progress">a value from 0 to 1.</param>
    public void SetProgress (float progress) {
        // Any positive progress shows the bar on its own. A progress of 0 sets the fill without
        // showing it.
        if ( !showProgress && progress > 0 ) {
            ShowProgress( true );
        }
        progressFill.fillAmount = progress;
    }
}
