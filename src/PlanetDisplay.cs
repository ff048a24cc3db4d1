/*
 * Draws one arena's planet marker on the UI. Init binds the marker to an arena index and a
 * selection callback, and sets the lock, coming-soon and new-content indicators from
 * CareerService. SetData then scales, tints and positions it from a PlanetRotator.PlanetPos, and
 * hides it when the scale is 0 or less. OnSelect runs the callback only when the arena is unlocked
 * and the display sits at full scale. PlayUnlockAnimation shows the lock, runs its animation
 * through PlanetLockHolder and blocks UI input until completion hides the lock again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Backend.Model;
using static Backend.Services;

public class PlanetDisplay : MonoBehaviour {

    public RectTransform planetMarkerHolder;
    public Image arenaMarker, markerNewContentIcon, planetNewContentIcon;
    public CanvasGroup planetRings;
    public RectTransform planetRingsTransform;
    public Image planetRim, planetGlow;
    public RectTransform lockHolder;
    public PlanetLockHolder lockHolderHandler;
    public RectTransform commingSoonHolder;
    public Text levelLabel;
    public CanvasGroup cnvsGroup;

    public AnimationCurve selectionCurve;

    RectTransform m_rectTransform;
    public RectTransform rectTransform {
        get {
            if (m_rectTransform == null) {
                m_rectTransform = GetComponent<RectTransform>();
            }
            return m_rectTransform;
        }
    }


    /// <summary>
    /// Captured once from layout. SetData multiplies it by the scale, so a marker at (0, 80) sits
    /// at (0, 40) at scale 0.5.
    /// </summary>
    Vector2 markerStartPos;

    string arenaSC;

    int index;

    UnityAction<int> callback;

    bool clickValid;

    bool unLocked;

    /// <summary>
    /// The original glow colour, so each SetData derives the glow alpha from it rather than from an
    /// already faded colour.
    /// </summary>
    Color glowStartColor;

    bool initialized;

    #region Util

    public void Init(int index, UnityAction<int> callback) {
        // Only the first Init captures layout and colour. Later calls, such as those from
        // UpdateData, refresh only the arena data.
        if (!initialized) {
            markerStartPos = planetMarkerHolder.anchoredPosition;

            glowStartColor = planetGlow.color;

            planetRim.gameObject.SetActive(false);
        }

        initialized = true;

        this.index = index;
        this.callback = callback;

        CareerModel.Arena arena = CareerService.GetArenaByIndex(index);

        // An index with no arena shows as coming soon, with no lock and no new-content icons.
        if (arena != null) {
            CareerProgressionModel.Arena arenaProgression = CareerService.GetArenaProgression(arena.id);
            arenaSC = arena.id;

            // The lock shows whenever the arena has no progression record yet.
            lockHolder.gameObject.SetActive(arenaProgression == null);
            levelLabel.text = arena.levelRequired.ToString();

            bool arenaHaveTrail = HighlightTrailService.ArenaHaveTrail(arena.id);
            commingSoonHolder.gameObject.SetActive(false);
            markerNewContentIcon.gameObject.SetActive(arenaHaveTrail);
            planetNewContentIcon.gameObject.SetActive(arenaHaveTrail);
        } else {
            commingSoonHolder.gameObject.SetActive(true);
            lockHolder.gameObject.SetActive(false);
            markerNewContentIcon.gameObject.SetActive(false);
            planetNewContentIcon.gameObject.SetActive(false);
        }
    }

    public void UpdateData() {
        Init(index, callback);
    }

    public void SetData(PlanetRotator.PlanetPos posData = null) {
        // Without posData, the marker's current scale is reused, so the display is re-tinted in
        // place without moving.
        float scale = posData == null ? arenaMarker.rectTransform.localScale.x : posData.scale;

        if (scale > 0) {

            Vector3 targetScale = new Vector3(scale, scale, 1f);
            // Alpha follows scale directly; a planet at scale 0.6 is drawn at 60% opacity.
            cnvsGroup.alpha = scale;

            Color scaleColor = ColorUtil.GetWhite(selectionCurve.Evaluate(scale));

            if (posData != null && posData.rimMaterial)
                posData.rimMaterial.SetColor("_TintColor", scaleColor);

            planetRim.color = scaleColor;
            // Locked and coming-soon planets get the same tint at half its alpha.
            arenaMarker.color = (!lockHolder.gameObject.activeSelf && !commingSoonHolder.gameObject.activeSelf) ? scaleColor : ColorUtil.UpdateAlphaOnColor(scaleColor, scaleColor.a * 0.5f);

            if (markerNewContentIcon.gameObject.activeSelf)
                markerNewContentIcon.color = scaleColor;

            if (planetNewContentIcon.gameObject.activeSelf) {
                Color inverseColor = scaleColor;
                // The planet icon takes the inverse of the tint's alpha; a tint alpha of 0.8 gives
                // the icon 0.2.
                inverseColor.a = 1f - inverseColor.a;
                planetNewContentIcon.color = inverseColor;
            }

            // Rings and glow appear only for available arenas and follow the tint's alpha and the
            // scale.
            if (!lockHolder.gameObject.activeSelf && !commingSoonHolder.gameObject.activeSelf) {
                planetRings.gameObject.SetActive(true);
                planetRings.alpha = scaleColor.a;
                planetRingsTransform.localScale = targetScale;

                planetGlow.gameObject.SetActive(true);
                planetGlow.color = ColorUtil.UpdateAlphaOnColor(glowStartColor, scaleColor.a);
            } else {
                planetRings.gameObject.SetActive(false);
                planetGlow.gameObject.SetActive(false);
            }

            gameObject.SetActive(true);
            
            // Without posData, the position is left where it was.
            if(posData != null)
                rectTransform.anchoredPosition = UIManager.WorldToUI(posData.position);

            planetMarkerHolder.anchoredPosition = (markerStartPos * scale);
            arenaMarker.rectTransform.localScale = targetScale;
            planetRim.rectTransform.localScale = targetScale;
            lockHolder.localScale = targetScale;
            commingSoonHolder.localScale = targetScale;
        } else {
            gameObject.SetActive(false);
        }

        // Recomputed on every call, even when the display is hidden. Clicks need a scale of
        // exactly 1, so a shrunk or tweening planet ignores them.
        unLocked = !lockHolder.gameObject.activeSelf;
        clickValid = scale == 1;
    }

    public void OnSelect() {
        if (unLocked && clickValid) {
            // Plays the default button sound, then passes the index stored by Init to the
            // callback.
            if (index >= -1 && callback != null) {
                AudioManager.PlayUIClip(UIButtonBase.ButtonSounds.DefaultButton.ToString(), 1f);
                callback(index);
            }
        }
    }

    public string GetArenaId() {
        return arenaSC;
    }

    public void PlayUnlockAnimation() {
        // The lock is made visible again before animating. The input blocker set here is released
        // only in UnlockAnimComplete.
        lockHolder.gameObject.SetActive(true);

        lockHolderHandler.PlayUnlockAnimation(UnlockAnimComplete);
        UIManager.SetInputBlocker("ArenaUnlocking", true);
    }

    void UnlockAnimComplete() {
        lockHolder.gameObject.SetActive(false);

        UIManager.SetInputBlocker("ArenaUnlocking", false);
    }

    #endregion
}
