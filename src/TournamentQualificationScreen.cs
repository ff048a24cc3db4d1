/*
 * Fills the qualification subscreen from a QualificationData object. The info box gets the data
 * first, then either the division badge or the first-time holder is shown. The badge animates from
 * the previous to the current division unless animation is off or the season was forfeited. Init
 * must run before SetData, because it records the starting sizes that the resize uses.
 */
using Backend;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TournamentQualificationScreen : ScreenBase
{
    [Header("Qualification Screen")]
    public SOLRALIOQualificationInfoBox infoBox;
    public RectTransform bigIconHolder;
    public DivisionBadge divisionBadge;
    public GameObject firstTimeEverHolder;

    Vector2 infoBoxStartSize;
    Vector2 iconHolderStartSize;

    public override void Init()
    {
        base.Init();
        infoBox.Init();
        infoBoxStartSize = infoBox.rectTransform.sizeDelta;
        iconHolderStartSize = bigIconHolder.sizeDelta;
    }

    public void SetData(TournamentScreen.TournamentState state, TournamentScreen.QualificationData data)
    {
        infoBox.SetData(state, data);

        if (!data.firstTimeEver)
        {
            if (!data.animateBadge || data.forfittedSeason)
                divisionBadge.SetDivision(data.currDiv);
            else
                divisionBadge.SetDivision(data.prevDiv, data.currDiv);

            firstTimeEverHolder.SetActive(false);
            divisionBadge.gameObject.SetActive(true);
        }
        else
        {
            divisionBadge.gameObject.SetActive(false);
            firstTimeEverHolder.SetActive(true);
        }

        // The icon holder shrinks by however much the info box grew. For example, if the info box
        // went from 200 to 260 tall, the holder loses 60.
        bigIconHolder.sizeDelta = iconHolderStartSize + new Vector2(0, -(infoBox.rectTransform.sizeDelta.y - infoBoxStartSize.y));
    }
}
