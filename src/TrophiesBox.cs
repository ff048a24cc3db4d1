/*
 * Shows an advancement tier with its win and loss increments, and shortens two top lines so they
 * stay clear of the header text. Init only runs once and UpdateHeader calls it, so the original
 * line sizes are recorded on the first update.
 */
using Backend;
using Backend.Model;
using UnityEngine;
using UnityEngine.UI;

public class TrophiesBox : MonoBehaviour
{
    public Image bg;
    public Image leftTopLine;
    public Image rightTopLine;
    public LocalizedText headerLabel;
    public LocalizedText winsLabel;
    public LocalizedText lossesLabel;

    public Color color;
    public Color headerColor;

    int currTier = -1;

    bool initialized;
    Vector2 lOrgSize;
    Vector2 rOrgSize;

    void Start()
	{
		// A custom tint is applied only when color is not white.
		if(color != Color.white)
		{
			bg.color = color;
			leftTopLine.color = color;
			rightTopLine.color = color;
			headerLabel.color = headerColor;
		}
    }

    public void Init()
    {
        if (initialized) return;
        initialized = true;

        lOrgSize = leftTopLine.rectTransform.sizeDelta;
        rOrgSize = rightTopLine.rectTransform.sizeDelta;
    }

	public void UpdateData()
	{
        TournamentProgressionModel progression = Services.TournamentService.progression;

        headerLabel.SetParam(progression.advancementTier);
		winsLabel.SetParam(progression.winIncrement);
		// The loss increment is shown as a positive number.
		lossesLabel.SetParam(Mathf.Abs(progression.loseIncrement));
		
		UpdateHeader();
    }

	public void SetTier(int tier)
	{
        TournamentProgressionModel progression = Services.TournamentService.progression;
        headerLabel.SetParam(tier);
        // The win increment is 10 plus 2 for each tier above 1, capped by maxAdvancementTier. For
        // tier 3: 10 + 2 × 2 = 14.
        winsLabel.SetParam(10 + (Mathf.Min(tier - 1, progression.maxAdvancementTier) * 2));
		lossesLabel.SetParam(Mathf.Abs(progression.loseIncrement));
		
		UpdateHeader();
	}

	void UpdateHeader()
	{
		Init();
		float size = headerLabel.preferredWidth;
		// Each line is shortened by half the header's width plus 20. A 120-wide header makes each
		// line lose 80.
		leftTopLine.rectTransform.sizeDelta = new Vector2(lOrgSize.x - (size * 0.5f + 20f), lOrgSize.y);
		rightTopLine.rectTransform.sizeDelta = new Vector2(rOrgSize.x - (size * 0.5f + 20f), rOrgSize.y);
	}
}
