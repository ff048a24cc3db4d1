/*
 * Shows a tutorial popup whose image and header are picked by type from the inspector-set data
 * array. Init maps each type name to its array index once. ShowTutorialPopup instantiates the
 * image and shows one of two buttons. Outside the codex, the continue button stays disabled until
 * the type's buttonDelay has passed; from the codex, the OK button shows right away. Hide destroys
 * the image and stops the delay. After hiding it runs the close action and then the callback. An
 * unknown type runs both right away and never shows the popup.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialPopup : PopupBase
{

    [System.Serializable]
    public class TutorialPopupData
    {
        public TutorialPopupTypes type = default(TutorialPopupTypes);
        public string headerSid;
        public GameObject imagePrefab = null;
        public float buttonDelay = 1f;
    }

    public enum TutorialPopupTypes
    {
        Charging,
        Teleporting
    }

    [Header("Tutorial Popup")]
    public LocalizedText header;
    public RectTransform imageHolder;
    public TextButton continueButton;
    public GameObject buttonGlower = null;
    public TextButton okButton;

    public TutorialPopupData[] data;

    private bool initialized = false;
    /// <summary>
    /// Keys are type names, so two data entries with the same type make Dictionary.Add throw during
    /// Init.
    /// </summary>
    private Dictionary<string, int> tutorialDataMap = new Dictionary<string, int>();
    private UnityAction closeAction;
    private UnityAction callback;
    private GameObject image;
    private Coroutine buttonDelayer;

    public override void Init()
    {
        base.Init();
        // base.Init still runs on every call, but the map is built only once.
        if (initialized)
        {
            return;
        }
        initialized = true;
        for (int i = 0, il = data.Length; i < il; ++i)
        {
            tutorialDataMap.Add(data[i].type.ToString(), i);
        }
    }

    public void ShowTutorialPopup(TutorialPopupTypes type, UnityAction callback, UnityAction closeAction, bool fromCodex = false)
    {
        if (tutorialDataMap.ContainsKey(type.ToString()))
        {
            this.closeAction = closeAction;
            this.callback = callback;

            TutorialPopupData tempData = data[tutorialDataMap[type.ToString()]];
            
            // A new image instance on each show, parented to imageHolder; Hide destroys it.
            image = Instantiate(tempData.imagePrefab, imageHolder);
            header.key = tempData.headerSid;
            // Moves the popup to the end of its parent's children so it draws above its siblings.
            transform.SetAsLastSibling();
            
            gameObject.SetActive(true);
            isShowing = true;

            if (!fromCodex)
            {
                okButton.gameObject.SetActive(false);
                continueButton.gameObject.SetActive(true);
                continueButton.disabled = true;
                buttonGlower.SetActive(false);
                // After buttonDelay seconds, e.g. the default 1 s, the continue button is enabled
                // and its glow turns on.
                buttonDelayer = StartCoroutine(EnableButton(tempData.buttonDelay));
            }
            else
            {
                okButton.gameObject.SetActive(true);
                continueButton.gameObject.SetActive(false);
            }
        }
        else
        {
            Debug.LogWarning("Couldn't find tutorial data with type : " + type.ToString());
            // Same order as Hide: close action first, then the callback.
            if (closeAction != null)
            {
                closeAction();
            }
            if (callback != null)
            {
                callback();
            }
        }

        
    }

    private IEnumerator EnableButton(float delay) 
    {
        yield return new WaitForSeconds(delay);
        continueButton.disabled = false;
        buttonGlower.SetActive(true);
    }

    public override void Hide()
    {
        // The callbacks run only after base.Hide, so the popup is already hidden when they run.
        UnityAction closing = closeAction;
        UnityAction done = callback;
        if (image != null)
        {
            Destroy(image);
        }
        if (buttonDelayer != null)
        {
            StopCoroutine(buttonDelayer);
        }
        buttonDelayer = null;

        base.Hide();

        if (closing != null)
        {
            closing();
        }
        if (done != null)
        {
            done();
        }
    }

    public void OnContinue()
    {
        Hide();
    }

}
