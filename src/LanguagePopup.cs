/*
 * Popup that lets the player pick one of six languages and applies the choice. Show preselects the
 * current Localization.language, and every button press goes through SetSelection, which records a
 * canonical language name and highlights only the matching button. Saving loads a translation only
 * when the choice differs from the active language; LocalizationLoaded then commits it on success,
 * calls languageChangedAction and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using GameSparks.Api.Responses;

public class LanguagePopup : ScreenBase
{
    #region Inspector
    [Header("Language Popup")]
    public GameObject       holder;

    public SelectableIconButton enBtn;
    public SelectableIconButton frBtn;
    public SelectableIconButton itBtn;
    public SelectableIconButton deBtn;
    public SelectableIconButton esBtn;
    public SelectableIconButton seBtn;

    public UIButtonBase     okButton;
    #endregion

    /// <summary>
    /// Set by the owning settings panel to refresh its flag icon; invoked after every load attempt,
    /// failed ones included.
    /// </summary>
    [HideInInspector]
    public Action    languageChangedAction;

    /// <summary>
    /// Canonical name such as "French", compared with Localization.language when saving.
    /// </summary>
    private string   selectedLanguage;


	public override void Init()
	{
        base.Init();

		showing = false;
	}

	public override void Show(bool instant = false)
	{
        base.Show(instant);

        okButton.disabled = false;

        Debug.Log("Localization.language " + Localization.language);

        SetSelection(Localization.language);

        holder.SetActive(true);
	}

    public override void Hide (bool instant = false)
    {
        base.Hide (instant);

        holder.SetActive(false);
    }

    public override void OnClose()
    {
        Hide();
    }

    private void SetSelection(string language)
    {
        
        bool englishSelected = false;
        bool frenchSelected = false;
        bool italianSelected = false;
        bool germanSelected = false;
        bool spanishSelected = false;
        bool swedishSelected = false;

		// Accepts full names or two-letter codes in any case; for example "FR" lowers to "fr" and
		// selects French. An unknown value leaves selectedLanguage unchanged and deselects every
		// button.
		switch(language.ToLower())
		{
			case "english":
            case "en":
				selectedLanguage = "English";
				englishSelected = true;
				break;
			case "french":
            case "fr":
				selectedLanguage = "French";
				frenchSelected = true;
				break;
            case "italian":
            case "it":
                selectedLanguage = "Italian";
				italianSelected = true;
				break;
            case "german":
            case "de":
                selectedLanguage = "German";
				germanSelected = true;
				break;
            case "spanish":
            case "es":
                selectedLanguage = "Spanish";
				spanishSelected = true;
				break;
			case "swedish":
            case "se":
                selectedLanguage = "Swedish";
				swedishSelected = true;
				break;
        }


        enBtn.SetSelected(englishSelected);
        frBtn.SetSelected(frenchSelected);
        itBtn.SetSelected(italianSelected);
        deBtn.SetSelected(germanSelected);
        esBtn.SetSelected(spanishSelected);
        seBtn.SetSelected(swedishSelected);
    }
        

    #region UI Button events

    public void OnLanguageChanged(string language)
    {
        SetSelection(language);
    }

    public void OnSaveLanguage()
    {
        // Stays disabled until LocalizationLoaded re-enables it, so the player can't start a
        // second save while one is loading.
        okButton.disabled = true;

        if(selectedLanguage != Localization.language)
        {
            Backend.Services.LocalizationService.LoadTranslation(selectedLanguage, LocalizationLoaded);
        }
        else
        {
            Hide();
        }
    }
    #endregion

    private void LocalizationLoaded(bool success)
    {
        if(success)
        {
            // On failure the previous language stays active, but the popup still notifies its
            // owner and closes.
            Localization.language = selectedLanguage;
        }

        okButton.disabled = false;

        if(languageChangedAction != null)
            languageChangedAction();

        Hide();
    }
}
