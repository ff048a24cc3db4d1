/*
 * Renders Everyplay video thumbnails into a UI Image on this object. Init sizes a target texture
 * from the RectTransform and the screen aspect, hands it to Everyplay and subscribes to race,
 * score and recording events. CleanUp must later remove each of those handlers. During a race, the
 * third counted score event asks Everyplay for a thumbnail. Whenever a thumbnail is ready or a
 * recording stops, UpdateSprite copies the target texture into a fresh Texture2D and Sprite for
 * the Image.
 */
using System.Collections;
using System.Collections.Generic;
using Backend.Service;
using UnityEngine;
using UnityEngine.UI;

public class EveryPlayThumbnailImage : MonoBehaviour {

    private int thumbnailWidth = 128;
    private int thumbnailHeight = 128;

    private Texture2D myThumbnailTexture;
    private Sprite myThumbnailSprite;

    private Image myImage;
    private bool thumbnailReady = false;

    private int scoreAddedCount;
    private bool thumbnailTaken = false;

    public void Init(){
        #pragma warning disable 0618
        RectTransform rectTransform = GetComponent<RectTransform>();
        thumbnailWidth = (int)rectTransform.sizeDelta.x;
        thumbnailHeight = (int) rectTransform.sizeDelta.y;
        myImage = GetComponent<Image>();

        // The height follows the screen's aspect ratio: with width 128 on a 1080 x 1920 screen,
        // the ratio is 1.777… and the height is round(227.5) = 228.
        float titleRatio = (float)Screen.height / (float)Screen.width;
        thumbnailHeight = Mathf.RoundToInt(thumbnailWidth * titleRatio);

        // The RectTransform receives the values in (thumbnailHeight, thumbnailWidth) order.
        rectTransform.sizeDelta = new Vector2( thumbnailHeight, thumbnailWidth );
        #pragma warning restore 0618

        myThumbnailTexture = new Texture2D(thumbnailWidth, thumbnailHeight, TextureFormat.RGBA32, false);
        myThumbnailTexture.wrapMode = TextureWrapMode.Clamp;
        // Everyplay writes thumbnails into this texture, and UpdateSprite always reads from it,
        // not from the texture passed to ThumbNailReady.
        Everyplay.SetThumbnailTargetTexture(myThumbnailTexture);

        UIEvents.takeEveryPlayThumbnail += OnTakeThumbnail;

        UIEvents.scoreAdded += OnScoreAdded;
        RaceService.raceStartedEvent += OnRaceStarted;

        Everyplay.ThumbnailTextureReady += ThumbNailReady;
        Everyplay.RecordingStarted += RecordingStarted;
        Everyplay.RecordingStopped += RecordingStopped;
    }

    /// <summary>
    /// Removes the handlers that Init added. The UIEvents, RaceService and Everyplay events are
    /// static-style hooks, so otherwise they would keep calling into this component.
    /// </summary>
    public void CleanUp() {
        Everyplay.ThumbnailTextureReady -= ThumbNailReady;
        Everyplay.RecordingStarted -= RecordingStarted;
        Everyplay.RecordingStopped -= RecordingStopped;
        
        UIEvents.takeEveryPlayThumbnail -= OnTakeThumbnail;
        UIEvents.scoreAdded -= OnScoreAdded;
        RaceService.raceStartedEvent -= OnRaceStarted;
    }

    void OnRaceStarted(bool success, GameData.SessionData session)
    {
        // A successful race start resets the counter and the one-shot flag, so each race can take
        // one automatic thumbnail.
        if (success)
        {
            scoreAddedCount = 0;
            thumbnailTaken = false;
        }
    }

    void OnScoreAdded(ScoreManager.ScoreType type, int additionalScore, int totalScore)
    {
        // Start-shot scores are not counted, and once a thumbnail has been requested this race,
        // later scores are ignored.
        if (type == ScoreManager.ScoreType.StartShot || type == ScoreManager.ScoreType.PerfectStartShot || thumbnailTaken)
            return;

        scoreAddedCount++;

        // Example: StartShot, then scores A, B, C; the count reaches 3 at C, which starts the
        // request and sets thumbnailTaken.
        if (scoreAddedCount >= 3)
        {
            // Runs through GameManager's coroutine host rather than this component, and waits 0.05
            // seconds before calling Everyplay.
            GameManager.Coroutine(TakeThumbnail());
            thumbnailTaken = true;
        }
    }

    void RecordingStarted() {
        // Clears the previous thumbnail from the Image when a new recording begins; UpdateSprite
        // fills it again later.
        myImage.sprite = null;
    }

    #region ES3 thumbnail

    void ThumbNailReady(Texture2D texture, bool portrait) {
        // Only a non-null texture triggers a refresh; the sprite is still built from
        // myThumbnailTexture.
        if (texture != null) {
            UpdateSprite();
        }
    }
 
    void RecordingStopped() {
        UpdateSprite();
    }

    IEnumerator TakeThumbnail()
    {
        yield return new WaitForSeconds(0.05f);
        Everyplay.TakeThumbnail();
    }
    
    #endregion
 
    /// <summary>
    /// Public entry, also bound to UIEvents.takeEveryPlayThumbnail, that requests a thumbnail at
    /// once with no delay or per-race limit.
    /// </summary>
    public void OnTakeThumbnail() {
        Everyplay.TakeThumbnail();
    }

    void UpdateSprite() {
        Debug.Log("EveryPlayThumbnailImage :: UpdateSprite :: 1");
        // Copies the Everyplay target texture through a render texture, so each call creates a new
        // Texture2D and Sprite and destroys the previous ones.
        if (myThumbnailSprite != null) {
            Destroy(myThumbnailSprite.texture);
            Destroy(myThumbnailSprite);
        }
        // The sprite rect equals the copied texture's size, because the copy takes the target
        // texture's width and height, and those were created from thumbnailWidth and
        // thumbnailHeight.
        myThumbnailSprite = Sprite.Create(EveryplayThumbnailToRenderTexture(myThumbnailTexture), new Rect(0f, 0f, thumbnailWidth, thumbnailHeight), Vector2.zero);
        myImage.sprite = myThumbnailSprite;
        Debug.Log("EveryPlayThumbnailImage :: UpdateSprite :: 2 :: myThumbnailTexture : " + (myThumbnailTexture != null));
    }
    
	public Texture2D EveryplayThumbnailToRenderTexture(Texture2D texture) {
        RenderTexture rt = null;
        if (texture != null) {
            // 32-bit ARGB with no depth buffer; the Blit copies the Everyplay texture into
            // GPU-side memory that can be read back.
            rt = new RenderTexture(texture.width, texture.height, 0, RenderTextureFormat.ARGB32);
            Graphics.Blit(texture, rt);
        }    
        
        // ReadPixels reads from the active render texture, so rt must be active before the read
        // and is reset to null afterward.
        RenderTexture.active = rt;
        var t = new Texture2D(rt.width, rt.height);
        t.ReadPixels(new Rect(0f, 0f, rt.width, rt.height), 0, 0);
        // Apply uploads the pixels just read, so the new texture can be drawn.
        t.Apply();
        RenderTexture.active = null;
        // The temporary render texture is freed here. The returned Texture2D belongs to the
        // caller, and UpdateSprite destroys it through sprite.texture on the next refresh.
        rt.Release();
        Destroy(rt);
		return t;
	}

}
