using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;
using GameSparks.Core;

/// <summary>
/// Flag tab of the edit user popup: a button for every flag in the UI's flag collection. Pressing
/// one makes it the player's flag through UserModelMapper.UpdateUserDetails' flag override, the
/// path the account details take for a chosen country flag. The player's current flag is the one
/// button that can't be pressed.
/// </summary>
public class FlagSelectorHolder : ScreenBase
{
    [Header("Flag Selector")]
    public RectTransform flagHolder;
    public Button flagButtonPrefab;

    private List<Button> flagButtons = new List<Button>();
    private List<string> flagIds = new List<string>();

    /// <summary>
    /// Buttons are made on every show, so the current flag is marked.
    /// </summary>
    public override void Show(bool instant = false)
    {
        base.Show(instant);
        BuildFlags();
    }

    /// <summary>
    /// Also hides the tab, so the next opening of the popup shows it afresh.
    /// </summary>
    public override void CleanUp()
    {
        ClearFlags();
        showing = false;
        base.CleanUp();
    }

    void BuildFlags()
    {
        ClearFlags();

        IconData flags = UIManager.instance != null ? UIManager.instance.flags : null;
        if (flags == null || flags.icons == null)
        {
            return;
        }

        for (int i = 0; i < flags.icons.Length; i++)
        {
            IconData.iconInfo info = flags.icons[i];
            // The Default entry is the fallback picture for unknown countries, not a flag.
            if (info == null || string.IsNullOrEmpty(info.imageID) || info.imageID.ToLower() == "default")
            {
                continue;
            }

            Button flagButton = Instantiate(flagButtonPrefab, flagHolder, false);
            Image flagImage = flagButton.GetComponent<Image>();
            if (flagImage != null)
            {
                flagImage.sprite = info.image;
            }

            string id = info.imageID;
            flagButton.onClick.AddListener(() => SelectFlag(id));

            flagButtons.Add(flagButton);
            flagIds.Add(id);
        }

        UpdateSelection();
    }

    void SelectFlag(string id)
    {
        UserModelMapper.UpdateUserDetails(Backend.Services.UserService.User, new GSData(new Dictionary<string, object>()), id);
        UIEvents.InvokeFlagChangedEvent(id);
        UpdateSelection();
    }

    void UpdateSelection()
    {
        string current = Backend.Services.UserService.User.nationality;
        for (int i = 0; i < flagButtons.Count; i++)
        {
            flagButtons[i].interactable = flagIds[i] != current;
        }
    }

    void ClearFlags()
    {
        for (int i = 0; i < flagButtons.Count; i++)
        {
            if (flagButtons[i] != null)
            {
                Destroy(flagButtons[i].gameObject);
            }
        }
        flagButtons.Clear();
        flagIds.Clear();
    }
}
