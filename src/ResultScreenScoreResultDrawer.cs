/*
 * Shows the main result figure. In Career, Events and League this is the finish time, colored and
 * headed by whether the mode has a time limit. In other modes it is a score that counts up from
 * zero. Init subscribes to the new-high-score message and CleanUp unsubscribes. The message sets a
 * flag and shows the banner at once if the drawer is on screen, otherwise Show shows it later.
 * Completion comes from a 0.8 s coroutine in race modes and from the score tween elsewhere.
 */
using System.Collections;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GameSparks.Api.Messages;
using System.Globalization;
using DG.Tweening;
using Backend;

public class ResultScreenScoreResultDrawer : ResultScreenDrawerBase
{
	[Header("Score Drawer")]
	public Text totalScoreValue;
	public GameObject highscoreHolder;
	public CanvasGroup highscoreHolderCG;
	public LocalizedText highscoreLabel;

	[Header("Colors")]
	public Color yellow;
	public Color red;

	[Header("Audio")]
	public AudioClip scoreCountSound = null;

	private bool showing = false;
	private bool showHighScore = false;
	private LocalizedText headerLabel;
	private int scoreTarget;
	private int m_score;
	private Coroutine delayer;
	private Tween scoreTween;
	private Tween highscoreTween;

	public override void Init()
	{
		base.Init();
		// Each Init adds a handler, so every Init needs a matching CleanUp.
		Services.MessageService.newHighScoreEvent += OnNewHighScoreEvent;
		highscoreHolder.SetActive(false);
	}

	public override void CleanUp()
	{
		base.CleanUp();
		Services.MessageService.newHighScoreEvent -= OnNewHighScoreEvent;
	}

	public void SetData(ScoreManager.ResultScoreData data)
	{
		if (headerLabel == null)
		{
			// Assumes the header object carries a LocalizedText; it is looked up once and reused.
			headerLabel = header.GetComponent<LocalizedText>();
		}
		highscoreHolder.SetActive(false);

		Debug.Log("GameManager.CurrentGameMode " + GameManager.CurrentGameMode);

		switch (GameManager.CurrentGameMode)
		{
			case GameManager.GameModes.Career:
			case GameManager.GameModes.Events:
			case GameManager.GameModes.League:
				string timeTag = Localization.GetLocalizedString("ID_TIME_M_S_MS");
				string time = TrackingManager.GetFormatedTime(TrackingManager.CurrentTrackingData.FinishTime,timeTag);
				Debug.Log("TrackingManager.CurrentTrackingData.FinishTime " + TrackingManager.CurrentTrackingData.FinishTime);
				totalScoreValue.text = time;
				// A TimeLimit of 0 or less shows the race time in yellow; otherwise it shows the
				// time remaining in red.
				totalScoreValue.color = GameMode.Current.TimeLimit <= 0 ? yellow : red;
				headerLabel.key = GameMode.Current.TimeLimit <= 0 ? "ID_RS_2_RACE_TIME_HEADER" : "ID_RS_2_TIME_REMAINING_HEADER";
			break;
			default:
				// Score and its target are prepared only for non-race modes; race modes show the
				// formatted time instead.
				Score = 0;
				scoreTarget = data.totalScore;

				totalScoreValue.color = yellow;
				headerLabel.key = "ID_RS_2_SCORE_HEADER";
				break;
		}

	}

	public override void Show()
	{
		base.Show();
		showing = true;
		
		if (skipped)
		{
			return;
		}
		// The banner delay is 0.2 s in race modes and 0.8 s after the score count starts in other
		// modes.
		float delay = 0.8f;

		switch (GameManager.CurrentGameMode)
		{
			case GameManager.GameModes.Career:
			case GameManager.GameModes.Events:
			case GameManager.GameModes.League:
			delayer = StartCoroutine(DelayCompletion(0.8f));
				delay = 0.2f;
				break;
			default:
				Score = 0;
				float time = 0.8f;
				delay = 0.8f;
				// Counts from 0 over 0.8 s after a 0.2 s delay, so the drawer completes at about
				// 1.0 s.
				scoreTween = DOTween.To(()=> Score, x=> Score = x, scoreTarget, time).SetDelay(0.2f).OnComplete(AnimComplete);
				totalScoreValue.color = yellow;
				break;

		}

		// Covers a high-score message that arrived before this drawer was shown.
		if(showHighScore)
		{
			ShowHighscoreBanner(delay);
		}
	}

	public override void Hide()
	{
		base.Hide();
		showing = false;
		showHighScore = false;
	}

	private void OnNewHighScoreEvent(GameSparks.Api.Messages.NewHighScoreMessage msg)
	{
		showHighScore = true;
		// If the drawer is already showing, the banner appears at once with no delay.
		if (showing)
		{
			ShowHighscoreBanner();
		}
	}

	private void ShowHighscoreBanner(float delay = 0f)
	{
		Debug.Log("GameManager.CurrentGameMode " + GameManager.CurrentGameMode);
		// Endless says "new high score"; every other mode says "personal record".
		highscoreLabel.key = GameManager.CurrentGameMode == GameManager.GameModes.Endless ? "ID_RS_2_NEW_HIGHSCORE" : "ID_RS_2_PERSONAL_RECORD";
		highscoreHolderCG.alpha = 0f;
		highscoreHolder.gameObject.SetActive(true);
		highscoreTween = highscoreHolderCG.DOFade(1f, 0.4f).SetDelay(delay);
	}

	private IEnumerator DelayCompletion(float delay = 0.8f)
	{
		yield return new WaitForSeconds(delay);
		ShowComplete();
	}

	public void AnimComplete()
	{
		ShowComplete();

	}

	public override void ShowComplete(bool skipping = false)
	{
		base.ShowComplete(skipping);
		switch (GameManager.CurrentGameMode)
		{
			case GameManager.GameModes.Endless:
			// Only Endless writes the final score here; other modes keep whatever value the count
			// reached.
			Score = scoreTarget;
			break;
		}
		scoreTween = null;
		delayer = null;
		highscoreTween = null;
	}

	public override void Skip()
	{
		if(skipped)
		{
			return;
		}

		gameObject.SetActive(true);
		base.Skip();
		if (scoreTween != null)
		{
			scoreTween.Kill(true);
			scoreTween = null;
		}
		if (highscoreTween != null)
		{
			highscoreTween.Kill(true);
			highscoreTween = null;
		}
		if (delayer != null)
		{
			StopCoroutine(delayer);
			delayer = null;
		}
		// Completes with skipping = true, so the next drawer, already skipped by base.Skip, is not
		// shown again.
		ShowComplete(true);
	}

	private int Score
	{
		get
		{
			return m_score;
		}
		set
		{
			bool isNotSame = m_score != value;
			m_score = value;
			totalScoreValue.text = m_score.ToString("N0", CultureInfo.InstalledUICulture);
			if (isNotSame)
			{
				AudioManager.PlayUIClip(scoreCountSound,1f);
			}
		}
	}
}
