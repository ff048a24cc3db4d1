/*
 * Coordinates modal popups through a singleton `instance` that is set in `Init`. The dedicated
 * show methods return early while their popup is already showing. Otherwise they raise a shared
 * open-popup counter, pull `background` to the front, show the popup with the private `Hide` as
 * its close callback, and show this screen. `Hide` decrements the counter, and only when it
 * reaches zero is the screen hidden and the background click catcher turned off. The text-only
 * `Show` overloads and `ShowStorePopup` wrap their arguments in `PopupButtonData` arrays and
 * forward to the generic `Show`, which creates a fresh default popup per call or reuses the
 * level-up or store component.
 */
using System.Collections.Generic;
using Backend;
using Backend.Model;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupManager : ScreenBase
{
    /// <summary>
    /// Moved to the last sibling on each show so it sits above earlier content; while other popups
    /// stay open, `Hide` steps it back one sibling slot instead of hiding the screen.
    /// </summary>
    public Transform background;
    /// <summary>
    /// Turned off in `Init` and whenever the counter reaches zero; only `ShowContinueEndlessPopup`
    /// turns it on, which is the only case where `OnBgClose` does anything.
    /// </summary>
    public GameObject bgMouseCatcher;

    [Header("Popup Types")]
    public LevelUpPopup levelUpPopup;
    public StorePopup storePopup;

    public StreakFailPopup streakFailPopup;

    public UnlockPopup unlockPopup;

    public PushNotificationPopup pushPopup;
    public EditUserPopup editUserPopup;
    public RedeemCodePopup redeemCodePopup;
    public RedeemCodeRewardPopup redeemCodeRewardPopup;
    public TutorialPopup tutorialPopup;
    public ContinueEndlessPopup continueEndlessPopup;
    
    [Header("icons")]
    public Sprite WarningIcon;
    public Sprite InfoIcon;

	/// <summary>
	/// A new copy is instantiated under this manager for each Default, Warning and Information
	/// popup.
	/// </summary>
	[Header("Prefabs")] public GameObject defaultPopupPrefab;

    /// <summary>
    /// Assigned in `Init`; the static show and hide methods dereference it, so calling them before
    /// `Init` throws a `NullReferenceException`.
    /// </summary>
    public static PopupManager instance;

    /// <summary>
    /// Popups currently counted as open. Example: two open popups give 2; closing one leaves 1 and
    /// keeps the screen visible; closing the other brings it to 0 and hides it.
    /// </summary>
    private int currPopupCnt = 0;

    /// <summary>
    /// Selects the branch in the generic `Show`; Warning and Information differ from Default only
    /// by their fallback icon and the button ID stamped on every button.
    /// </summary>
    public enum PopupTypes
    {
        Default,
        Warning,
        Information,
        levelUp,
        Store
    }

    /// <summary>
    /// One popup button; the parameterless constructor keeps the default OK text key and has no
    /// callback.
    /// </summary>
    public class PopupButtonData
    {
        public UnityAction callback = null;
        public UnityAction closeAction = null;

        public bool disabled = false;
        public string text = "ID_POPUP_OK";
        /// <summary>
        /// Empty unless a Warning or Information popup overwrites it with `OVERIDE_ALL_BLOCKERS` on
        /// every button passed in.
        /// </summary>
        public string buttonID = string.Empty;
        public IconData.UiIconCollections iconCollection = IconData.UiIconCollections.Icons;
        public string iconId = string.Empty;

        public PopupButtonData()
        {
        }

        public PopupButtonData(string buttonText)
        {
            text = buttonText;
        }

        public PopupButtonData(string buttonText, UnityAction buttonCallback)
        {
            text = buttonText;
            callback = buttonCallback;
        }
    }

    /// <summary>
    /// Display settings for `DefaultPopup`; `Show` accepts null here, and Warning and Information
    /// create an instance when they need one to carry their icon.
    /// </summary>
    public class PopupOptions
    {
        public Sprite icon = null;
        public string imageId;
        public bool forceVerticalButtonLayout = false;
        public bool showCloseButton = false;
        public UnityAction closeAction = null;

        public PopupOptions()
        {
        }
    }

    /// <summary>
    /// Handed unchanged to `LevelUpPopup.ShowLevelUpPopup`; any field the caller does not set keeps
    /// -1.
    /// </summary>
    public class LevelUpPopupData
    {
        public LootCrateModel.Rarity lootCrateRarity;
        public int lastLevel = -1;
        public int softCurrency = -1;
        public int hardCurrency = -1;
        public int lootTokens = -1;
        public int trainerTokens = -1;
        public int vanityTokens = -1;
        public int energyTokens = -1;
        public int boosterTokens = -1;
        public int liveTickets = -1;
    }

    /// <summary>
    /// `unlockLevel` starts at -1 and `showOkButton` at true; the constructors fill only the text
    /// keys, image, optional sound and callback.
    /// </summary>
    public class UnlockPopupData
    {
        public string headerSid;
        public string messageSid;
        public string imageId;
        public string soundId;
        public int unlockLevel = -1;
        public UnityAction callback;
        public bool showOkButton = true;

        public UnlockPopupData()
        {
        }

        public UnlockPopupData(string headerSid, string messageSid, string imageId, UnityAction callback)
        {
            this.headerSid = headerSid;
            this.messageSid = messageSid;
            this.imageId = imageId;
            this.callback = callback;
        }
        public UnlockPopupData(string headerSid, string messageSid, string imageId, string soundId, UnityAction callback)
        {
            this.headerSid = headerSid;
            this.messageSid = messageSid;
            this.imageId = imageId;
            this.soundId = soundId;
            this.callback = callback;
        }
    }

    /// <summary>
    /// Its `buttonData` is passed to the popup a second time as a separate argument by
    /// `ShowPushNotificationPopup`.
    /// </summary>
    public class PushPopupData
    {
        public string headerSid;
        public string messageSid;
        public string imageId;
        public PopupButtonData[] buttonData;

        public PushPopupData()
        {
        }
        public PushPopupData(string headerSid, string messageSid, string imageId, PopupButtonData[] buttonData)
        {
            this.headerSid = headerSid;
            this.messageSid = messageSid;
            this.imageId = imageId;
            this.buttonData = buttonData;
        }
    }

    /// <summary>
    /// Registers the singleton before the dedicated popups are initialized, then starts with the
    /// click catcher off and the screen marked as not showing.
    /// </summary>
    public override void Init()
    {
        base.Init();
        instance = this;
        
        levelUpPopup.Init();
        streakFailPopup.Init();
        unlockPopup.Init();
        pushPopup.Init();
        editUserPopup.Init();
        redeemCodePopup.Init();
        redeemCodeRewardPopup.Init();
        tutorialPopup.Init();
        continueEndlessPopup.Init();
        
        bgMouseCatcher.SetActive(false);
        showing = false;
    }

    /// <summary>
    /// One button from the parameterless `PopupButtonData`: the default OK text and no callback.
    /// Options and width swap places because the generic overload takes options before width.
    /// </summary>
    public static PopupBase Show(string header, string message, PopupTypes type = PopupTypes.Default, float width = -1,
                                 PopupOptions options = null)
    {
        return Show(header, message,
                    new[]
                    {
                        new PopupButtonData()
                    }, type, options, width);
    }

    /// <summary>
    /// One button with the given text key and no callback.
    /// </summary>
    public static PopupBase Show(string header, string message, string buttonText, PopupTypes type = PopupTypes.Default, float width = -1,
                                 PopupOptions options = null)
    {
        return Show(header, message,
                    new[]
                    {
                        new PopupButtonData(buttonText)
                    }, type, options, width);
    }

    /// <summary>
    /// One button whose callback runs when it is pressed, alongside the manager's own close
    /// handling.
    /// </summary>
    public static PopupBase Show(string header, string message, string buttonText, UnityAction callback,
                                 PopupTypes type = PopupTypes.Default, float width = -1, PopupOptions options = null)
    {
        return Show(header, message,
                    new[]
                    {
                        new PopupButtonData(buttonText, callback)
                    }, type, options, width);
    }

    /// <summary>
    /// Returns without counting if the level-up popup is already open; otherwise the counter rises
    /// before the popup is shown with `Hide` as its close callback, so each close balances exactly
    /// one increment.
    /// </summary>
    public static void ShowLevelUpPopup(LevelUpPopupData data, PopupButtonData[] buttonData)
    {
        if (instance.levelUpPopup.showing)
        {
            return;
        }

        instance.currPopupCnt++;
        instance.background.SetAsLastSibling();

        instance.levelUpPopup.ShowLevelUpPopup(data, buttonData, Hide);
        instance.Show(false);
    }

    public static void ShowStreakFailedPopup(string header, int currStreak, int maxStreak, int cost, UnityAction<bool> watchAdCallback, UnityAction payToPlayAction, UnityAction ignoreAction)
    {
        if (instance.streakFailPopup.showing)
        {
            return;
        }

        instance.currPopupCnt++;
        instance.background.SetAsLastSibling();

        instance.streakFailPopup.ShowStreakPopup(header, currStreak, maxStreak, cost, watchAdCallback, payToPlayAction, ignoreAction, Hide);
        instance.Show(false);
    }

    /// <summary>
    /// Builds a two-button popup through the generic `Show`, with the link button first and the
    /// main button second. Options are always null, and the `storePopup` component is only used
    /// when `type` is Store.
    /// </summary>
    public static PopupBase ShowStorePopup(string header, string message, string buttonText, UnityAction callback, string linkText = null,
        UnityAction linkCallback = null, PopupTypes type = PopupTypes.Default, float width = -1f)
    {
        return Show(header, message,
            new[]
            {
                new PopupButtonData(linkText, linkCallback),
                new PopupButtonData(buttonText, callback)
            }, type, null, width);
    }

    /// <summary>
    /// Convenience form that leaves `soundId` unset, `unlockLevel` at -1 and `showOkButton` true.
    /// </summary>
    public static void ShowUnlockPopup(string headerSid, string messageSid, string imageId, UnityAction callback)
    {
        UnlockPopupData data = new UnlockPopupData();
        data.headerSid = headerSid;
        data.messageSid = messageSid;
        data.imageId = imageId;
        data.callback = callback;
        ShowUnlockPopup(data);
    }

    public static void ShowUnlockPopup(UnlockPopupData data)
    {
        if (instance.unlockPopup.showing)
        {
            return;
        }

        instance.currPopupCnt++;
        instance.background.SetAsLastSibling();

        instance.unlockPopup.ShowUnlockPopup(data, Hide);
        instance.Show(false);
    }

    /// <summary>
    /// Packs the arguments into `PushPopupData`, then uses the same showing check and counter as
    /// the other dedicated popups.
    /// </summary>
    public static void ShowPushNotificationPopup(string headerSid, string messageSid, string imageId, PopupButtonData[] buttonData)
    {
        PushPopupData data = new PushPopupData();
        data.headerSid = headerSid;
        data.messageSid = messageSid;
        data.imageId = imageId;
        data.buttonData = buttonData;
        ShowPushNotificationPopup(data);
    }

    public static void ShowPushNotificationPopup(PushPopupData data)
    {
        if (instance.pushPopup.showing)
        {
            return;
        }

        instance.currPopupCnt++;
        instance.background.SetAsLastSibling();

        instance.pushPopup.ShowPushNotificationPopup(data, data.buttonData, Hide);
        instance.Show(false);
    }

    public static void ShowEditUserPopup()
    {
        if (instance.editUserPopup.showing)
        {
            return;
        }

        instance.currPopupCnt++;
        instance.background.SetAsLastSibling();

        instance.editUserPopup.ShowEditUserPopup(Hide);
        instance.Show(false);
    }

    public static void ShowRedeemCodePopup(UnityAction callback)
    {
        if (instance.redeemCodePopup.showing)
        {
            return;
        }
        
        instance.currPopupCnt++;
        instance.background.SetAsLastSibling();

        instance.redeemCodePopup.ShowRedeemPopup(callback, Hide);
        instance.Show(false);
    }

    public static void ShowRedeemCodeRewardPopup(string description, List<GSData> items)
    {
        if (instance.redeemCodeRewardPopup.showing)
        {
            return;
        }
        
        instance.currPopupCnt++;
        instance.background.SetAsLastSibling();

        instance.redeemCodeRewardPopup.ShowRedeemRewardPopup(description, items, Hide);
        instance.Show(false);
    }
    
    /// <summary>
    /// Unlike most dedicated popups, the screen is shown before the popup itself; the tutorial
    /// receives both the caller's callback and `Hide`.
    /// </summary>
    public static void ShowTutorialPopup(TutorialPopup.TutorialPopupTypes type, UnityAction callback, bool fromCodex = false)
    {
        if (instance.tutorialPopup.showing)
        {
            return;
        }
        instance.currPopupCnt++;
        instance.background.SetAsLastSibling();
        instance.Show(false); 
        instance.tutorialPopup.ShowTutorialPopup(type, callback, Hide, fromCodex);
    }

    /// <summary>
    /// Calls the popup's own `Hide` directly; this method does not change `currPopupCnt` itself.
    /// </summary>
    public static void HideTutorialPopup()
    {
        if (!instance.tutorialPopup.showing)
        {
            return;
        }
            instance.tutorialPopup.Hide();
    }
    
    /// <summary>
    /// The screen is shown before the popup, and `bgMouseCatcher` is enabled afterwards so a
    /// background click can reach the popup through `OnBgClose`; `cancelAction` is passed
    /// separately from `Hide`.
    /// </summary>
    public static void ShowContinueEndlessPopup(float countDownTime, PopupButtonData[] buttonData, UnityAction cancelAction)
    {
        if (instance.continueEndlessPopup.showing)
        {
            return;
        }
        instance.currPopupCnt++;
        instance.background.SetAsLastSibling();
        instance.Show(false);
        instance.continueEndlessPopup.ShowContinuePopup(countDownTime, buttonData, cancelAction, Hide);
		instance.bgMouseCatcher.SetActive(true);
    }

    //---Generic
    public static PopupBase Show(string header, string message, PopupButtonData[] buttonData,
                                 PopupTypes type = PopupTypes.Default, PopupOptions options = null, float width = -1f)
    {
        // After the switch the counter rises and the screen shows for every type; the popup used
        // is returned so callers can keep a reference to it.
        PopupBase popup = null;

        instance.background.SetAsLastSibling();

        switch (type)
        {
            case PopupTypes.Default:
            {
                // A new `DefaultPopup` instance on every call; a width of zero or less, including
                // the -1 default, keeps the prefab width.
                popup = instance.GetDefaultPrefab();

                if (width > 0)
                {
                    popup.SetWidth(width);
                }

                ((DefaultPopup) popup).ShowDefaultPopup(header, message, buttonData, options, Hide);

                break;
            }
            case PopupTypes.Warning:
            {
                // Adds the warning icon only when the caller gave none, creating options if null.
                options = UpdateOptionsIcon(instance.WarningIcon, options);
                popup = instance.GetDefaultPrefab();

                    if (width > 0)
                {
                    popup.SetWidth(width);
                }

                    // The caller's `PopupButtonData` objects are modified in place, so reusing
                    // them elsewhere keeps this ID.
                    instance.UpdateButtonIdOnData("OVERIDE_ALL_BLOCKERS", buttonData);
                
                ((DefaultPopup) popup).ShowDefaultPopup(header, message, buttonData, options, Hide);

                break;
            }
            case PopupTypes.Information:
            {
                options = UpdateOptionsIcon(instance.InfoIcon, options);
                popup = instance.GetDefaultPrefab();

                    if (width > 0)
                {
                    popup.SetWidth(width);
                }

                    instance.UpdateButtonIdOnData("OVERIDE_ALL_BLOCKERS", buttonData);
				
				((DefaultPopup) popup).ShowDefaultPopup(header, message, buttonData, options, Hide);

                break;
            }

            // Reuses the single `levelUpPopup` through the base `Show`, so header, message and
            // options are ignored, and no showing check is made on this path.
            case PopupTypes.levelUp:
            {
                popup = instance.levelUpPopup;

                if (width > 0)
                {
                    popup.SetWidth(width);
                }

                popup.Show(buttonData, Hide, false);

                break;
            }

            // Reuses the single `storePopup`; header and message go to it as text keys.
            case PopupTypes.Store:
            {
                popup = instance.storePopup;

                if (width > 0)
                {
                    popup.SetWidth(width);
                }

                ((StorePopup) popup).ShowStorePopup(header, message, buttonData, Hide);

                break;
            }
        }

        instance.currPopupCnt++;
        instance.Show(false);
        return popup;
    }

    /// <summary>
    /// Close callback handed to every popup. Example: with a count of 2, closing one leaves 1 and
    /// moves the background back one sibling slot; closing the last drops it to 0, hides this
    /// screen and turns the click catcher off. A call at 0 goes to -1 and is clamped back to 0.
    /// </summary>
    private static void Hide()
    {
        instance.currPopupCnt--;
        if (instance.currPopupCnt <= 0)
        {
            instance.currPopupCnt = 0;
            instance.Hide(true);
            instance.bgMouseCatcher.SetActive(false);
        }
        else
        {
            instance.background.SetSiblingIndex(instance.background.GetSiblingIndex() - 1);
        }
    }

    /// <summary>
    /// Forwards a background click only while the continue-endless popup is showing; otherwise it
    /// does nothing.
    /// </summary>
    public void OnBgClose()
    {
		if (continueEndlessPopup.showing) {
			continueEndlessPopup.OnClose();
		}
    }
	
    /// <summary>
    /// Mutates and returns the caller's options, so an icon the caller already set always wins over
    /// the fallback.
    /// </summary>
    private static PopupOptions UpdateOptionsIcon(Sprite icon, PopupOptions orgOptions)
    {
        if (orgOptions == null)
        {
            orgOptions = new PopupOptions();
        }

        if (orgOptions.icon == null)
        {
            orgOptions.icon = icon;
        }

        return orgOptions;
    }

    /// <summary>
    /// Instantiates under this manager's transform without keeping world position and initializes
    /// before use; the prefab must carry a `DefaultPopup` component.
    /// </summary>
    private DefaultPopup GetDefaultPrefab()
    {
        var go = Instantiate(defaultPopupPrefab, transform, false);
        var popup = go.GetComponent<DefaultPopup>();
        popup.Init();
        return popup;
    }
    
    /// <summary>
    /// A null or empty id leaves the data untouched; otherwise every entry's `buttonID` is
    /// overwritten.
    /// </summary>
    private void UpdateButtonIdOnData(string id, PopupButtonData[] data)
    {
        if (string.IsNullOrEmpty(id))
        {
            return;
        }

        for (int i = 0; i < data.Length; i++)
        {
            data[i].buttonID = id;
        }
    }
}
