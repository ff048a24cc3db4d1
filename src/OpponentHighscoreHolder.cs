/*
 * Shows a card with the next opponent score to beat during a run and how many points remain.
 * SetData resets the state and starts walking the opponent list through ShowNext. SetScore
 * receives the player's running score and slides the card in once a picture is ready and the gap
 * is under 1,000,000. When the gap reaches zero, it flashes the card, slides it out and calls
 * ShowNext from the tween's completion. The profile picture loads asynchronously through the
 * Facebook Graph API when the user is authenticated and has an id; otherwise the default sprite is
 * used.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using DG.Tweening;
using static Backend.Services;
using System.Globalization;
using GameSparks.Core;
using GameSparks.Api.Messages;

public class OpponentHighscoreHolder : ScreenBase
{
    public class OpponentData
    {
        public string name;
        public string fbId = string.Empty;
        public int score;
        public bool isSelf;

        public OpponentData() { }

        /// <summary>
        /// Each key is read only if present. A missing name stays null, a missing score stays 0 (so
        /// ShowNext skips that opponent), and a missing id becomes empty.
        /// </summary>
        public OpponentData(GSData data)
        {
            if (data.ContainsKey("displayName"))
            {
                name = data.GetString("displayName");
            }
            if (data.ContainsKey("faceBookId"))
            {
                fbId = data.GetString("faceBookId");
            }
            else
            {
                fbId = string.Empty;
            }
            if (data.ContainsKey("score"))
            {
                score = data.GetInt("score").Value;
            }

            if (data.ContainsKey("isSelf"))
            {
                isSelf = data.GetBoolean("isSelf").Value;
            }
        }
    }

    public RectTransform holder;
    public LocalizedText headerLabel;
    public Image profileImage;
    public Text scoreLabel;
    public Image flashOverlay;

    /// <summary>
    /// This is true from the moment an opponent is beaten until ShowNext sets up the next one.
    /// During that time SetScore only stores the score.
    /// </summary>
    bool hidingOpponent;
    bool showingHolder;
    int currentScore;

    Sprite defaultSprite;

    OpponentData[] data;
    /// <summary>
    /// Starting at -1 makes the first ShowNext select index 0.
    /// </summary>
    int currIdx = -1;
    int opponentScore;
    bool pictureLoaded;

    Tween moveTween;
    Tween flashTween;

    public override void Init()
    {
        base.Init();
        defaultSprite = profileImage.sprite;
        // Parks the card off screen at x=140 with no tween.
        SetHolderShowing(false, 0f, true);
        flashOverlay.gameObject.SetActive(false);
    }

    public void SetData(OpponentData[] data)
    {
        currentScore = 0;
        SetHolderShowing(false, 0f, true);
        flashOverlay.gameObject.SetActive(false);
        KillTweens();
        currIdx = -1;
        pictureLoaded = false;
        this.data = data;
        // ShowNext reads data.Length, so data must not be null.
        ShowNext();
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        currentScore = 0;
        SetHolderShowing(false, 0f, true);
    }

    public void SetScore(int score)
    {
        currentScore = score;
        if (hidingOpponent)
        {
            return;
        }
        if (!showingHolder)
        {
            // The card appears only once pictureLoaded is true and the gap check in
            // UpdateHolderShowing passes.
            UpdateHolderShowing();
        }
        else
        {
            // For example, opponent 5000 and score 5200 give a diff of -200. The opponent is
            // treated as beaten, and the label clamps to 0.
            int diff = opponentScore - currentScore;
            if (diff <= 0)
            {
                hidingOpponent = true;
                FlashCard();
                // The 0.3 second delay lets the flash fade before the card slides out, and the
                // slide's completion calls ShowNext.
                SetHolderShowing(false, 0.3f, false, ShowNext);
            }
            UpdateValueLabel();
        }
    }

    void UpdateHolderShowing()
    {
        if(!pictureLoaded || showingHolder)
        {
            return;
        }

        // For example, an opponent at 1,500,000 stays hidden until the score passes 500,000,
        // because only then is the gap under one million.
        if (opponentScore - currentScore < 1000000)
        {
            SetHolderShowing(true);
        }
    }

    void ShowNext()
    {
        currIdx++;
        if (currIdx >= data.Length)
        {
            return;
        }
        OpponentData d = data[currIdx];

        // Opponents already beaten or with no score are skipped without loading a picture, and
        // the next one is taken at once.
        if(d.score < currentScore || d.score <= 0)
        {
            ShowNext();
            return;
        }
        hidingOpponent = false;
        // Silent mode resets the sprite without setting pictureLoaded.
        SetDefaultImage(true);
        opponentScore = d.score;

        UpdatePicture(d.fbId);

        if (d.isSelf)
        {
            headerLabel.key = "ID_ENDLESS_OPPONENT_HIGHSCORE";
        }
        else
        {
            headerLabel.key = "ID_ENDLESS_OPPONENT_FRIEND";
        }
    }

    void UpdatePicture(string fbId)
    {
        if (AuthService.HasFacebookAuthentication && !string.IsNullOrEmpty(fbId))
        {
            FB.API("https://graph.facebook.com/" + fbId + "/picture?type=normal", HttpMethod.GET, ((result) =>
            {
                if (string.IsNullOrEmpty(result.Error))
                {
                    // Builds a sprite covering the whole texture, with a centred pivot and 100
                    // pixels per unit.
                    profileImage.sprite = UnityEngine.Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(0.5f, 0.5f), 100.0f);
                    pictureLoaded = true;
                }
                else
                {
                    Debug.LogError("Error loading facebook profile picture for : " + fbId + " :: error : " + result.Error + " is null or empty : " + string.IsNullOrEmpty(result.Error));
                    // The non-silent fallback marks the picture as loaded, so the card can still
                    // appear after an error.
                    SetDefaultImage();
                }
            }
            ));
        }
        else
        {
            SetDefaultImage();
        }
    }

    void SetDefaultImage(bool silent = false)
    {
        profileImage.sprite = defaultSprite;
        if (!silent)
        {
            pictureLoaded = true;
        }
    }

    void UpdateValueLabel()
    {
        // Formats with "N0" in the installed UI culture: thousands separators and no decimals, so
        // 12345 becomes "12,345" in en-US.
        scoreLabel.text = Mathf.Max(opponentScore - currentScore, 0).ToString("N0", CultureInfo.InstalledUICulture); ;
    }

    void SetHolderShowing(bool showing, float delay = 0f, bool instant = false, System.Action completeCallback = null)
    {
        // x=0 is the on-screen position and x=140 is the parked position.
        Vector2 endPos = new Vector2(showing ? 0 : 140, 0f);
        // showingHolder changes immediately, before any slide tween finishes.
        showingHolder = showing;
        if(instant)
        {
            holder.anchoredPosition = endPos;
        }
        else
        {
            moveTween = holder.DOAnchorPos(endPos, 0.4f).SetDelay(delay);
            if(completeCallback != null)
            {
                moveTween.OnComplete(()=> { completeCallback(); });
            }
        }
    }

    void FlashCard()
    {
        flashOverlay.gameObject.SetActive(true);
        flashOverlay.color = ColorUtil.GetWhite(0.8f);
        // Starts the overlay at 80% white, fades it out over 0.3 seconds, then deactivates it.
        flashTween = flashOverlay.DOFade(0f, 0.3f).SetEase(Ease.InQuad).OnComplete(()=> { flashOverlay.gameObject.SetActive(false);});
    }

    void KillTweens()
    {
        // Kill(false) does not complete the tween, so a pending OnComplete such as ShowNext is not
        // invoked.
        if(flashTween != null)
        {
            flashTween.Kill(false);
        }
        if(moveTween != null)
        {
            moveTween.Kill(false);
        }
    }
}
