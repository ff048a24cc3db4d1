using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// SkillBar class.
/// </summary>
public class SkillBar : MonoBehaviour 
{
	// Reference to all overlays for this skill bar.
	public Image[] overlays;
	
	public Color overlayColor = Color.white;
	public Color overlayColor2 = Color.white;

	public Color overlayFadeColor = Color.white;
	public Color overlayFadeColor2 = Color.white;

	// Reference to the canvas group of the SkillBar.
	public CanvasGroup bgCnvsGrp;

	public Sprite overLevelPieceSprite;

	private Tween pulseTween;
	private Sprite orgPieceSprite;

	private void OnDisable()
	{
        KillTweens();
	}

    private void Awake()
    {

    }

	/// <summary>
	/// Will set the SkillBar active and the level to the index if the object has an overlay image.
	/// Used to set the SkillBar to specific level.
	/// </summary>
	public void SetLevel(int level, bool pulsateLastLevel = false)
	{
		// Example: level 13 with 10 pieces: pieces 0-9 are shown, 0-2 use overlayColor2 and the
		// over-level sprite, and piece 2 pulses.
		int overlayLen = overlays.Length;

        // Any previous pulse is stopped first so it cannot keep tinting a piece after a level
        // change.
        KillTweens();

		bgCnvsGrp.alpha = 1.0f;
		
		for (int i=0;i < overlayLen; ++i) 
		{
			if (i < level || i < (level - 10)) 
			{
				Color colorToUse = overlayColor;

				if((level - 10) > 0 && ((level - 1) - 10) >= i)
				{
					colorToUse = overlayColor2;

					// The first piece's original sprite is kept once so pieces can be restored
					// when the level drops back to 10 or below.
					if(orgPieceSprite == null)
						orgPieceSprite = overlays[i].sprite;

					overlays[i].sprite = overLevelPieceSprite;
				}
				else if(orgPieceSprite != null)
				{
					overlays[i].sprite = orgPieceSprite;
				}

				overlays[i].gameObject.SetActive(true);
				overlays[i].color = colorToUse;
			} 
			else 
			{
				overlays[i].gameObject.SetActive(false);
			}
		}

		// For levels 1-10 the pulsing piece is level-1; above 10 it is level-11 on the
		// second-colour layer. Level 0 gives -1 and no pulse.
		int lastLevelIndex = level - 1;
		Color lastColor = overlayColor;

		if (level > 10)
		{
			lastLevelIndex = level - 11;
			lastColor = overlayColor2;
		}

        if (pulsateLastLevel == true && lastLevelIndex >= 0 && lastLevelIndex < overlays.Length)
        {
            overlays[lastLevelIndex].color = overlayFadeColor;
            
            // Infinite yoyo loop; it runs until KillTweens, which SetLevel, Disable and OnDisable
            // all call.
            pulseTween = overlays[lastLevelIndex].DOColor(lastColor, 1.0F).SetLoops(-1, LoopType.Yoyo);
        }
    }

	/// <summary>
	/// Hide the complete SkillBar.
	/// </summary>
	public void Disable()
	{
		int overlayLen = overlays.Length;

		// Dimmed rather than hidden, so the empty bar background stays visible.
		bgCnvsGrp.alpha = 0.3f;

        KillTweens();

        for (int i=0; i < overlayLen; ++i) 
		{
			overlays[i].gameObject.SetActive(false);
		}
	}

	private void KillTweens()
    {
		if(pulseTween != null)
		{
			// Kill(false) leaves the piece at its mid-pulse colour; the next SetLevel sets colours
			// again.
			pulseTween.Kill(false);
		}
	}
}
