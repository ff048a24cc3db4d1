/*
 * Shows score callouts. Init maps each ScoreData's type name to its array index and subscribes to
 * level events, and CleanUp unsubscribes. The Activated and Restart events clear the current
 * callout. The type-based TriggerCallOut looks up its data through the map and does nothing for
 * unmapped types. The text-based overload shows free text moved vertically from the recorded start
 * position.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ScoreDisplay : ScreenBase
{
    public CalloutHolder calloutHolder;
    public ScoreData[] scoreData;

    Dictionary<string, int> scoreTypeMap = new Dictionary<string, int>();
    RectTransform calloutRt;
    Vector2 calloutStartPosition;
    int m_score;
    int chainCnt;

    public override void Init()
    {
        calloutHolder.Init();
        calloutRt = calloutHolder.GetComponent<RectTransform>();
        calloutStartPosition = calloutRt.anchoredPosition;

        for(int i = 0, len = scoreData.Length; i < len; i++)
        {
            if(scoreData[i] != null)
            {
                // Dictionary.Add throws on a duplicate key, so each score type may appear only
                // once in scoreData.
                scoreTypeMap.Add(scoreData[i].type.ToString(), i);
            }
            else
            {
                Debug.LogWarning("No score data?");
            }
        }

        GameEvents.levelEvent += new GameEvents.LevelEventHandler(OnlevelEvent);
    }

    public override void CleanUp()
    {
        base.CleanUp();

        // Removing a new delegate instance still works, because delegates compare equal when their
        // target and method match.
        GameEvents.levelEvent -= new GameEvents.LevelEventHandler(OnlevelEvent);
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
    }

    void OnlevelEvent(GameEvents.LevelEventType type)
    {
        // Only Activated and Restart clear the callout; the other level events leave it as it is.
        bool clearMessage = false;
        switch (type)
        {
            case GameEvents.LevelEventType.Activated:
                clearMessage = true;
                break;
            case GameEvents.LevelEventType.Countdown:
                break;
            case GameEvents.LevelEventType.Start:
                break;
            case GameEvents.LevelEventType.Restart:
                clearMessage = true;
                break;
            case GameEvents.LevelEventType.Checkpoint:
                break;
            case GameEvents.LevelEventType.Complete:
                break;
        }

        if (clearMessage)
        {
            calloutHolder.ClearMessage();
        }
    }

    public void TriggerCallOut(ScoreManager.ScoreType type)
    {
        string decoded = type.ToString();
        if(scoreTypeMap.ContainsKey(decoded))
        {
            int idx = scoreTypeMap[decoded];
            calloutHolder.ShowMessage(scoreData[idx]);
        }
    }

    public void TriggerCallOut(string text, Color color, float yOffset = 0f)
    {
        calloutHolder.ShowMessage(text,color);
        // The offset is measured from the start position, not added to the last one. For example,
        // yOffset 50 places the callout 50 above its start. The type-based overload does not move
        // it.
        calloutRt.anchoredPosition = new Vector2(calloutStartPosition.x, calloutStartPosition.y + yOffset);
    }
}
