/*
 * Popup that lists the current event's entry requirements, track and gameplay conditions, speed
 * setting, and progression and leaderboard goals. Each Show rebuilds all rows from EventsService
 * metadata, resizes the ContentFitter holders, and turns on vertical scrolling only when the
 * content is taller than the viewport. Hide destroys the rows and then invokes closeCallback.
 */
using UnityEngine;
using static Backend.Model.EventsMetaDataModel;
using static Backend.Services;
using UnityEngine.UI;

public class EventInfoPopup : ScreenBase
{
    [Header("Event Info Popup")]
    public GameObject holder;
    public ScrollRect scroller;
    public LocalizedText reqDescription;
    public EventsRequirementBox reqBox;
    public ContentFitter content;
    public ContentFitter reqListHolder;
    public ContentFitter conListHolder;
    public GameObject eventsInfoRowPrefab;
    public GameObject eventsReqRowPrefab;

    [Header("Goals")]
    public LocalizedText progressionGoalsLabel;
    public LocalizedText leaderboardsGoalsLabel;

    [Header("Speed")]
    public GameObject speedHolder;
    public SpeedHolder speedBar;

    [Header("Sprites")]
    public Sprite reqMetIcon;
    public Sprite reqNotMetIcon;
    public Sprite reqAdjustedIcon;

    [HideInInspector]
    public System.Action closeCallback;

    RectTransform scrollerRT;
    /// <summary>
    /// Holds every instantiated requirement and condition row from both holders, so ClearRows can
    /// destroy them together.
    /// </summary>
    System.Collections.Generic.List<GameObject> rows = new System.Collections.Generic.List<GameObject>();

    public override void Init()
    {
        base.Init();
        reqBox.Init();

        scrollerRT = scroller.GetComponent<RectTransform>();

        showing = false;
    }

    public override void Show(bool instant = false)
    {
        holder.SetActive(true);

        base.Show(instant);

        // Resets the scroll view to its top before the rows are rebuilt.
        scroller.normalizedPosition = Vector2.one;
        ClearRows();

        var data = EventsService.MetaData.GetEventById(EventsService.CurrentEventId);

        //add requirements
        int reqCount = data.requirements.Count;
        // Stays true only while every requirement checked so far is met; after the first failure
        // no more are checked, though they still get rows. With no requirements it stays true.
        var metReqsState = true;
        for (int i = 0; i < reqCount; i++)
        {
            RequirementBase req = data.requirements[i];
            if (metReqsState)
            {
                metReqsState = req.IsRequirementMet();
            }
            AddRequirementRow(req.GetLocalizedRequirement(), req.requirementState);
        }
        reqBox.SetRequirementsMet(metReqsState);
        reqDescription.key = reqCount > 0 ? "ID_EVENTS_INFO_REQ_DESC" : "ID_EVENTS_INFO_NO_REQ_DESC";

        // The speed bar stays hidden unless a kickForce setting below carries a KickForce skill
        // value.
        speedHolder.SetActive(false);
        //add conditions
        AddConditionRow(data.trackData.GetArenaString());
        AddConditionRow(data.trackData.GetTierString());
        AddConditionRow(data.trackData.GetLevelString());
        int conditionCount = data.gamePlaySettings.Count;

        for (int i = 0; i < conditionCount; i++)
        {
            // The kickForce setting is shown as the speed bar instead of a text row.
            if (data.gamePlaySettings[i].key == "kickForce")
            {
                UpdateSpeed(data.gamePlaySettings[i]);
            }
            else
            {
                AddConditionRow(data.gamePlaySettings[i].GetInfoDescription());
            }
        }

        // These are resized before the goals and before the outer content, so the content height
        // measured below includes them.
        reqListHolder.UpdateSize();
        conListHolder.UpdateSize();

        //goals
        UpdateGoals(data);

        content.UpdateSize();

        // Example: content 1200 tall in an 800-tall viewport enables scrolling; at 600 it stays
        // disabled.
        scroller.vertical = content.height > scrollerRT.rect.height;
    }

    void UpdateGoals(EventData data)
    {
        var progression = data.progressionRewards;
        // The localized goal name is inserted as the parameter of the goal description string.
        var goalString = Localization.GetLocalizedString("ID_EVENTS_GOAL_" + progression.key.ToString());

        string progGoals = Localization.GetLocalizedString("ID_EVENTS_REWARDS_PROGRESSION_" + progression.descKey + "_DESC", goalString);
        progressionGoalsLabel.SetParam(progGoals, false, true);

		// The event is fetched again by id rather than taken from the parameter; the leaderboard
		// goal is built the same way as the progression goal.
		var lbReward = EventsService.MetaData.GetEventById(EventsService.CurrentEventId).leaderboardRewards;
        var lbGoalStr = Localization.GetLocalizedString("ID_EVENTS_GOAL_" + lbReward.key.ToString());
        string lbGoals = Localization.GetLocalizedString("ID_EVENTS_LEADERBOARD_" + lbReward.descKey + "_DESC", lbGoalStr);
        leaderboardsGoalsLabel.SetParam(lbGoals, false, true);
    }

    void AddRequirementRow(string text, RequirementBase.RequirementState state)
    {
        // Empty or null text adds no row.
        if (!string.IsNullOrEmpty(text))
        {
            GameObject o = Instantiate(eventsReqRowPrefab, reqListHolder.rectTransform, false);
            var content = o.GetComponent<EventsInfoRow>();
            content.SetText(text);
            // States other than these three leave the row's icon unset.
            switch (state)
            {
                case RequirementBase.RequirementState.ReqMet:
                    content.SetIcon(reqMetIcon);
                    break;
                case RequirementBase.RequirementState.ReqAdjusted:
                    content.SetIcon(reqAdjustedIcon);
                    break;
                case RequirementBase.RequirementState.ReqNotMet:
                    content.SetIcon(reqNotMetIcon);
                    break;
            }
            rows.Add(o);
        }
    }

    void AddConditionRow(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            GameObject o = Instantiate(eventsInfoRowPrefab, conListHolder.rectTransform, false);
            var content = o.GetComponent<EventsInfoRow>();
            content.SetText(text);
            rows.Add(o);
        }
    }

    public void UpdateSpeed(GamePlaySettings settingsData)
    {
        int speed = -1;
        // A direct cast, so a kickForce setting that is not SkillSettings throws
        // InvalidCastException.
        var skillSettings = (SkillSettings)settingsData;
        if (skillSettings.skillType == SkillSettings.SkillType.KickForce)
        {
            speed = skillSettings.skillValue;
        }

        // -1 means no KickForce skill was found; any value from 0 up shows the bar.
        if (speed > -1)
        {
            speedHolder.SetActive(true);
            speedBar.SetSpeedLevel(speed);
        }
        else
        {
            speedHolder.SetActive(false);
        }
    }

    void ClearRows()
    {
        for (int i = 0, len = rows.Count; i < len; i++)
        {
            Destroy(rows[i]);
        }
        rows.Clear();

        // Resized after clearing so the holders shrink back while empty.
        reqListHolder.UpdateSize();
        conListHolder.UpdateSize();
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        holder.SetActive(false);
        ClearRows();

        // Invoked only after the rows are cleared.
        if (closeCallback != null)
        {
            closeCallback();
        }
    }

    public override void OnClose()
    {
        Hide();
    }
}
