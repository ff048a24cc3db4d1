/*
 * Fills a tournament qualification popup with localized header, description and reward labels,
 * chosen from the tournament state and the player's previous and current division, and then
 * resizes the popup to fit the text. Init must run first, while the layout is still at its
 * authored size, because it records the box, header and description baselines that UpdateSize
 * measures growth against. SetData picks keys and parameters for the state, looks up the reward
 * tier the player's previous rank fell in, fills the loot and currency reward widgets, and ends by
 * calling UpdateSize.
 */
using Backend;
using static Backend.Model.TournamentDivisionModel;
using static Backend.Services;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SOLRALIOQualificationInfoBox : MonoBehaviour
{
    public LocalizedText header;
    public LocalizedText description;
    public LocalizedText rewardsLabel;
    public LocalizedText qualificationToDivLabel;
    public SOLRALIOLootCrateReward lootReward;
    public SOLRALIOCurrencyReward scReward;
    public SOLRALIOCurrencyReward hcReward;
    public SOLRALIODivisionReward divisionRevard;

    private RectTransform m_rectTransform;
    /// <summary>
    /// Baselines recorded by Init. UpdateSize adds text growth on top of these, so they must
    /// describe the unexpanded layout.
    /// </summary>
    private Vector2 boxStartSize;
    private float headerStartHeight;
    private float descriptionStartHeight;
    private Vector2 descriptionStartPos;

    /// <summary>
    /// Calling this after a resize would record the enlarged sizes as baselines, so later boxes
    /// would keep the extra height.
    /// </summary>
    public void Init() 
    {
        boxStartSize = rectTransform.sizeDelta;
        headerStartHeight = header.rectTransform.rect.height;
        descriptionStartHeight = description.rectTransform.rect.height;
        descriptionStartPos = description.rectTransform.anchoredPosition;
    }

    public void SetData(TournamentScreen.TournamentState state, TournamentScreen.QualificationData data)
    {
        switch(state)
        {
            case TournamentScreen.TournamentState.NeverStarted:
                header.key = "ID_SOLRALIO_QUALIFY_FIRST_TIME_HEADER";
                description.ClearParams();
                description.key = "ID_SOLRALIO_QUALIFY_FIRST_TIME_DESCRIPTION";
                rewardsLabel.silentKey = "ID_SOLRALIO_DIV_TOP_REWARDS";
                rewardsLabel.ClearParams();
                // The division name key is built from the index, so currDiv 2 gives
                // ID_SOLRALIO_DIVISION_2. The qualification label below uses the same key with the
                // _LC suffix.
                rewardsLabel.AddParam("ID_SOLRALIO_DIVISION_" + data.currDiv, true, true);
                qualificationToDivLabel.ClearParams();
                qualificationToDivLabel.AddParam("ID_SOLRALIO_DIVISION_" + data.currDiv + "_LC", true, true);
                divisionRevard.SetDivision(4, true);
            break;
            case TournamentScreen.TournamentState.QualifyForNextSeason:
                string headerKey = string.Empty;
                string desc = string.Empty;
                // A forfeited season skips the rank-based description and the tier lookup, and
                // shows the current division's top rewards instead.
                if(!data.forfittedSeason)
                {
                    description.ClearParams();
                    // Division 0 is tested first, so it takes precedence even when prevDiv is also
                    // 0 and the stay branch would otherwise match. The three comparisons after it
                    // cover every remaining case.
                    if(data.currDiv == 0)
                    {
                        headerKey = "ID_SOLRALIO_QUALIFY_DIV_0_HEADER";
                        desc = "ID_SOLRALIO_QUALIFY_DIV_0_DESCRIPTION";
                        // prevPos is zero-based, and adding 1 gives the displayed rank, so prevPos
                        // 0 shows as position 1.
                        description.AddParam(data.prevPos + 1, false);
                        description.AddParam(data.prevMemberCnt, false);
                        divisionRevard.SetDivision(data.currDiv, true);
                    }
                    else if(data.currDiv < data.prevDiv)
                    {
                        headerKey = "ID_SOLRALIO_QUALIFY_ADVANCE_HEADER";
                        desc = "ID_SOLRALIO_QUALIFY_ADVANCE_DESCRIPTION";
                        description.AddParam(data.prevPos + 1, false);
                        description.AddParam(data.prevMemberCnt, false);
                        description.AddParam("ID_SOLRALIO_DIVISION_" + data.currDiv + "_LC", true, false);
                        divisionRevard.SetDivision(data.currDiv, true);
                    }
                    else if(data.currDiv == data.prevDiv)
                    {
                        headerKey = "ID_SOLRALIO_QUALIFY_STAY_HEADER";
                        desc = "ID_SOLRALIO_QUALIFY_STAY_DESCRIPTION";
                        description.AddParam(data.prevPos + 1, false);
                        description.AddParam(data.prevMemberCnt, false);
                        description.AddParam("ID_SOLRALIO_DIVISION_" + data.currDiv + "_LC", true, false);
                        // Only the stay outcome hides the division reward. Advancing and dropping
                        // show it, with the second argument true for an advance and false for a
                        // drop.
                        divisionRevard.SetActive(false);
                    }
                    else if(data.currDiv > data.prevDiv)
                    {
                        headerKey = "ID_SOLRALIO_QUALIFY_DROP_HEADER";
                        desc = "ID_SOLRALIO_QUALIFY_DROP_DESCRIPTION";
                        description.AddParam(data.prevPos + 1, false);
                        description.AddParam(data.prevMemberCnt, false);
                        description.AddParam("ID_SOLRALIO_DIVISION_" + data.currDiv + "_LC", true, false);
                        divisionRevard.SetDivision(data.currDiv, false);
                    }

                    // The reward tier is looked up in the previous division, using the rank the
                    // player finished at there.
                    int divIndex = data.prevDiv;
                    DivisionItem currDivision = TournamentService.divisions.GetDivision(divIndex);
                    int prevTierIdx = currDivision.GetTierIdxFromRank(data.prevPos + 1);
                    int prevTierStartRank = 0;
                    int prevTierEndRank = 0;
                    // A negative index means the rank fell in no tier. Both bounds then stay 0, so
                    // the single-position key below is used with rank 0.
                    if(prevTierIdx >= 0) 
                    {
                        DivisionTierItem tier = currDivision.tiers[prevTierIdx];
                        prevTierStartRank = tier.startRank;
                        prevTierEndRank = tier.endRank;
                    }

                    Debug.Log("prevDiv : " + divIndex + " :: prev pos : " + data.prevPos + " :: prevTier.startRank : " + prevTierStartRank + " :: prevTier.endRank : " + prevTierEndRank);

                    // A tier spanning ranks 4 to 10 gives the plural key with parameters 4 and 10.
                    // A one-rank tier such as 1 to 1 gives the singular key with just 1.
                    if(prevTierStartRank != prevTierEndRank)
                    {
                        rewardsLabel.silentKey = "ID_SOLRALIO_DIV_POSITION_REWARDS";
                        rewardsLabel.ClearParams();
                        rewardsLabel.AddParam(prevTierStartRank, false);
                        rewardsLabel.AddParam(prevTierEndRank, true);
                    }
                    else
                    {
                        rewardsLabel.silentKey = "ID_SOLRALIO_DIV_POSITION_REWARD";
                        rewardsLabel.ClearParams();
                        rewardsLabel.AddParam(prevTierEndRank, true);
                    }
                }
                else
                {
                    Debug.Log("Forfitted Season");
                    headerKey = "ID_SOLRALIO_QUALIFY_MISSED_HEADER";
                    description.ClearParams();
                    desc = "ID_SOLRALIO_QUALIFY_MISSED_DESCRIPTION";
                    description.AddParam("ID_SOLRALIO_DIVISION_" + data.currDiv + "_LC", true, false);
                    rewardsLabel.silentKey = "ID_SOLRALIO_DIV_TOP_REWARDS";
                    rewardsLabel.ClearParams();
                    rewardsLabel.AddParam("ID_SOLRALIO_DIVISION_" + data.currDiv, true, true);
                }

                this.header.key = headerKey;
                description.key = desc;
                qualificationToDivLabel.ClearParams();
                qualificationToDivLabel.AddParam("ID_SOLRALIO_DIVISION_" + data.currDiv + "_LC", true, true);
            break;
            case TournamentScreen.TournamentState.WaitingForQualification:
                
            break;
            case TournamentScreen.TournamentState.InSeason:
                Debug.LogWarning("We should not have gotten here....");
            break;
        }

        // Reward widgets are filled for every state, including the states whose case sets no text.
        // A null or empty crate name hides the loot widget; otherwise the widget shows the crate's
        // rarity and quantity.
        if(string.IsNullOrEmpty(data.lootCrate))
        {
            lootReward.SetActive(false);
        }
        else
        {
            lootReward.SetLootCrateRarity(data.lootCrate, data.lootCrateQuantity);
        }

        scReward.SetAmount(data.sc);
        hcReward.SetAmount(data.hc);

        UpdateSize();
    }

    /// <summary>
    /// Grows the header and description to their preferred heights, then moves the description and
    /// resizes the box by how far each text differs from its Init baseline.
    /// </summary>
    private void UpdateSize()
    {
        Debug.Log("header.preferredHeight " + header.preferredHeight);
        Debug.Log("description.preferredHeight " + description.preferredHeight);

        header.UpdateToPreferedHeight();
        float delta1 = header.preferredHeight - headerStartHeight;

        description.UpdateToPreferedHeight();
        float delta2 = description.preferredHeight - descriptionStartHeight;

        // Example: a header going from 40 to 60 gives delta1 20, and a description going from 100
        // to 90 gives delta2 -10. The box then grows by 10, and the description moves down by 20.
        // The clamp keeps the box from shrinking below its authored height.
        float delta = Mathf.Max(delta1 + delta2, 0f);
        // The description shifts by the header's change alone, downward for a positive delta1. Its
        // own growth only enlarges the box.
        description.rectTransform.anchoredPosition = descriptionStartPos + new Vector2(0f, -delta1);
        rectTransform.sizeDelta = new Vector2(boxStartSize.x, boxStartSize.y + delta);
    }

    #region Getters setters

    /// <summary>
    /// The RectTransform is fetched on first access and cached after that. Init reads through this
    /// property, so the component must be present before Init runs.
    /// </summary>
    public RectTransform rectTransform 
    {
        get 
        {
            if(m_rectTransform == null)
            {
                m_rectTransform = GetComponent<RectTransform>();
            }

            return m_rectTransform;
        }
    }
    #endregion
}
