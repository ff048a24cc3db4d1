/*
 * Level loading screen that groups seven holders for the header, players, ghosts, power-up store,
 * background and tips. It forwards Init, CleanUp, Show and Hide to each holder in the same order,
 * and Show also plays the load-level sound once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelLoadingScreen : ScreenBase
{
    [Header("Level Loading Screen")]
    public LSHeaderHolder headerHolder;
    public LSPlayerHolder playerHolder;
    public LSPlayerHolder OtherPlayerHolder;
    public LSGhostsHolder ghostHolder;
    public LSPowerUpStoreHolder powerUpStoreHolder;
    public LSBgHolder bgHolder;
    public LSTipsHolder tipHolder;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip loadLevel;

    public override void Init()
    {
        base.Init();

        headerHolder.Init();
        playerHolder.Init();
        OtherPlayerHolder.Init();
        ghostHolder.Init();
        powerUpStoreHolder.Init();
        bgHolder.Init();
        tipHolder.Init();

        showing = false;
    }

    public override void CleanUp()
    {
        base.CleanUp();

        headerHolder.CleanUp();
        playerHolder.CleanUp();
        OtherPlayerHolder.CleanUp();
        ghostHolder.CleanUp();
        powerUpStoreHolder.CleanUp();
        bgHolder.CleanUp();
        tipHolder.CleanUp();
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);

        PlaySFX(loadLevel);

        // Children are shown with their default argument, so instant affects only this screen's
        // own base Show; a child such as the ghost holder may still decline to appear.
        headerHolder.Show();
        playerHolder.Show();
        OtherPlayerHolder.Show();
        ghostHolder.Show();
        powerUpStoreHolder.Show();
        bgHolder.Show();
        tipHolder.Show();
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        // As with Show, children hide with their default argument whatever instant is.
        headerHolder.Hide();
        playerHolder.Hide();
        OtherPlayerHolder.Hide();
        ghostHolder.Hide();
        powerUpStoreHolder.Hide();
        bgHolder.Hide();
        tipHolder.Hide();
    }

    public void PlaySFX(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }
}
