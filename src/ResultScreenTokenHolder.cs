/*
 * Shows a crew-token reward on the results screen and animates its count from zero to the final
 * amount. SetData resolves the token type to a crew member, tints the images and stores the final
 * label key and amount. StartAnimation then waits, fades the label in, tweens the count and
 * triggers the Animator. SkipAnim stops this sequence and jumps straight to the final state. When
 * the Animator calls AnimEnded, the stored completion callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using Backend.Service;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreenTokenHolder : MonoBehaviour {
    public Image[]      colorizableImages;
    public LocalizedText tokenLabel;
    public Text         tokenAmountLabel;
    public CanvasGroup  labelHolder;
    public Animator     anim;

    public float        animTime = 1;

    private int         currTokens;
    private string finalTokenSid            = string.Empty;
    private int finalTokenAmount;

    private Coroutine   animWaiter;
    private Tween       tokenTween;
    private Tween       labelHolderTween;

    private System.Action completeCallback;

    /// <summary>
    /// Writing this property also updates the amount text, so the DOTween tween below shows the
    /// count rising.
    /// </summary>
    public int tokens {
        get { return currTokens; }
        set { currTokens = value;
            tokenAmountLabel.text = currTokens.ToString ();
        }
    }

    public void SetData (int tokenAmount, int finalTokenAmount, string tokenType) {
        
        CrewMemberType member = CrewService.GetMemberFromID(tokenType);

        // An unknown token type leaves the holder's state unchanged.
        if (member != CrewMemberType.None) {
            tokens = 0;
            CrewStyleData style = CrewStyleDataModel.GetDataByMemberID(member);

            tokenLabel.key = "ID_LOOT_TOKEN";
            // The final key is built from the uppercased member name, giving
            // "ID_LOOT_<MEMBER>_CREW_TOKEN"; it replaces the generic key on reveal or skip.
            finalTokenSid = "ID_LOOT_" + member.ToString().ToUpper() + "_CREW_TOKEN";

            this.finalTokenAmount = finalTokenAmount;
            
            for (int i = 0, length = colorizableImages.Length; i < length; i++)
            {
                colorizableImages[i].color = style.memberColor;
            }
        }
    }

    public void StartAnimation (float delay, float animTime, System.Action completeCallback) {
        Debug.Log("Token holder is active : " + gameObject.activeInHierarchy);

        labelHolder.alpha = 0;
        // The object is activated before StartCoroutine, which cannot run a coroutine on an
        // inactive GameObject.
        SetActive(true);
        anim.SetTrigger("Reset");
        this.completeCallback = completeCallback;

        // The coroutine handle is kept so SkipAnim can stop it.
        animWaiter = StartCoroutine(DelayAnim(delay, animTime));
    }

    public void SkipAnim () {
        if (animWaiter != null) {
            StopCoroutine (animWaiter);
        }

        if (tokenTween != null) {
            // Kill(false) stops the tweens where they are without jumping to their end values; the
            // final values are set directly below.
            tokenTween.Kill(false);
        }

        if (labelHolderTween != null) {
            labelHolderTween.Kill(false);
        }

        if(gameObject.activeInHierarchy)
        {
            // The End trigger is set only while the object is active in the hierarchy.
            anim.SetTrigger ("End");
        }

        // Sets the final state directly. SkipAnim does not call completeCallback itself; the
        // callback runs only through AnimEnded.
        tokenLabel.key = finalTokenSid;
        tokens = finalTokenAmount;
        labelHolder.alpha = 1;
    }

    IEnumerator DelayAnim (float delay, float animTime) {
        yield return new WaitForSeconds (delay);

        labelHolderTween = labelHolder.DOFade (1, 0.2f);
        // Tweens the count from its current value (0 after SetData) to finalTokenAmount over the
        // animTime passed in, not the animTime field.
        tokenTween = DOTween.To (() => this.tokens, x => this.tokens = x, finalTokenAmount, animTime);
        anim.SetTrigger ("Reveal");
    }

	/// <summary>
	/// Swaps the label from the generic key to the member-specific final key.
	/// </summary>
	public void RevealToken () {
        tokenLabel.key = finalTokenSid;
    }

    /// <summary>
    /// Runs the callback stored by StartAnimation, if there is one.
    /// </summary>
    public void AnimEnded () {
		if (completeCallback != null) {
			completeCallback ();
		}
    }

    public void SetActive (bool value) {
        gameObject.SetActive (value);
    }
}
