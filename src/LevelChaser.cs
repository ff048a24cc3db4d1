/*
 * Moves the chasing laser upward at a speed derived from the endless difficulty. It stays at most
 * a set distance behind the player and reports a hit once it passes the player. It follows level
 * events to reset, reveal or reposition the laser. It also follows level offset events so it
 * shifts with the chunks, and recomputes its speed on each difficulty event.
 */
using static Backend.Services;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A laser
/// </summary>
public class LevelChaser : MonoBehaviour
{
    public GameObject laser;
    public float Speed
    {
        get { return speed; }
        set
        {
            speed = value;
            Debug.Log("LevelChaser.Speed = " + speed);
        }
    }

    public float DifficultyRating
    {
        // Raw ratio of difficulty level to maximum; callers clamp it to 0..1 before use.
        get { return (float) GameMode.Current.DifficultyLevel / (float) Settings.maxDifficultyLevel; }
    }

    EndlessModeSettings Settings
    {
        get
        {
            if (settings == null)
            {
                settings = GameMode.Current.Settings as EndlessModeSettings;
            }

            return settings;
        }
    }

    Vector3 laserStartPosition;
    EndlessModeSettings settings;
    float speed = 0.1f;

    void Start()
    {
        laserStartPosition = transform.position;

        Debug.Log("LevelChaser DifficultyRating: " + DifficultyRating);
        SetSpeed(Mathf.Clamp01(DifficultyRating));
    }

    void OnEnable()
    {
        GameEvents.levelEvent += OnLevelEvent;
        LevelEvents.offsetEvent += OnOffsetEvent;
        LevelEvents.difficultyEvent += OnDifficultyEvent;
    }

    void OnDisable()
    {
        GameEvents.levelEvent -= OnLevelEvent;
        LevelEvents.offsetEvent -= OnOffsetEvent;
        LevelEvents.difficultyEvent -= OnDifficultyEvent;
    }

    void OnDifficultyEvent(int difficulty)
    {
        Debug.Log("LevelChaser DifficultyRating: " + DifficultyRating);
        SetSpeed(Mathf.Clamp01(DifficultyRating));
    }

    void OnOffsetEvent(Vector3 offset)
    {
        OffsetPosition(offset);
    }

    void OnLevelEvent(GameEvents.LevelEventType type)
    {
        switch (type)
        {
            case GameEvents.LevelEventType.Activated:
            case GameEvents.LevelEventType.Restart:
                transform.position = laserStartPosition;

                Vector3 v = laser.transform.localPosition;
                // The laser is hidden and parked 5 units below its parent until the Intro event
                // animates it back to 0.
                v.y = -5;

                laser.SetActive(false);
                laser.transform.localPosition = v;
                break;

            case GameEvents.LevelEventType.Intro:
                // After a 1.5 s delay the laser rises to local y 0 over 1.5 s, becoming active as
                // the tween starts.
                laser.transform.DOLocalMoveY(0, 1.5f).SetDelay(1.5f).SetEase(Ease.OutBack).OnStart(() =>
                {
                    laser.SetActive(true);
                });
                break;

            case GameEvents.LevelEventType.Continue:
                ResetLaser();
                break;
        }
    }

    void Update()
    {
        // While paused, the time scale is left as it is.
        if (GameManager.IsPaused)
        {
            return;
        }

        if (GameManager.GameState != GameManager.State.Playing || GameMode.Current.State != GameMode.GameModeState.Running)
        {
            // Outside active play, the slow motion set below is cancelled.
            Time.timeScale = 1f;
            return;
        }

        transform.position += Vector3.up * Speed * Time.deltaTime;

        float playerPosition = GameManager.Player.CurrentVerticalPosition;

        //Keeps the chaser on the max distance
        if (transform.position.y < playerPosition - Settings.maxChaserDistance)
        {
            Vector3 v = transform.position;
            // When more than maxChaserDistance behind, the chaser is pulled toward that line at
            // chaserReboundSpeed, and it never sits more than 100 units below the line.
            v.y = Mathf.Lerp(v.y, playerPosition - Settings.maxChaserDistance, Settings.chaserReboundSpeed * Time.deltaTime);

            if (v.y < playerPosition - (Settings.maxChaserDistance + 100)) //Floor is floor, can't sink down.
            {
                v.y = playerPosition - (Settings.maxChaserDistance + 100);
            }

            SetPosition(v);
        }

        // Passing the player counts as a hit; within 2 units below the player, time runs at 0.2.
        if (transform.position.y > playerPosition)
        {
            OnHitPlayer();
        }
        else if (transform.position.y > playerPosition - 2)
        {
            Time.timeScale = 0.2f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    void ResetLaser()
    {
        Vector3 v = transform.position;
        v.y = GameManager.Player.CurrentVerticalPosition - Settings.maxChaserDistance;
        SetPosition(v);
    }

    void OnHitPlayer()
    {
        GameManager.Player.OnHitChaser(this);

        // Before the endless tutorial is complete, the chaser also asks the current mode to finish
        // the race.
        if (!UserService.User.tutorialModel.endlessTutorial)
        {
            GameMode.Current.RaceFinish();
        }
    }

    void SetSpeed(float rating)
    {
        if (Settings != null)
        {
            float startSpeed = Settings.minChaserSpeed; //Ie on the floor level ie min
            float endSpeed = Settings.maxChaserSpeed; // On ceiling level ie max
            // With the defaults 0.5 and 10 and a linear curve, rating 0.3 gives 0.5 + 9.5 × 0.3 =
            // 3.35; the clamp keeps curves that overshoot 0..1 within the range.
            Speed = Mathf.Clamp(startSpeed + (endSpeed - startSpeed) * Settings.chaserSpeedCurve.Evaluate(rating), startSpeed, endSpeed);
        }
        else
        {
            // Without endless settings the chaser barely moves.
            Speed = 0.01f;
        }
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    public void OffsetPosition(Vector3 offset)
    {
        SetPosition(transform.position + offset);
    }
}
