using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Level up popup. its shows what you got? it fires after popupmanger calls checklevel
/// and the level has been increased. When this popup is closed it will add tickets, sc and hc to top bar.
/// </summary>
public class LevelUpPopup : PopupBase {
  [Header("Content")]
  public CanvasGroup popupGroup;
  public LocalizedText lootCrateTypeText;
  public Image lootImage;
  public RectTransform rewardList;
  public LevelUpPupBar bar;

  [Header("Audio")]
  public AudioClip levelUp;

  [Header("Prefabs")]
  public GameObject rewardRowPrefab;
  

  /// <summary>
  /// Kept until Hide, where they are added to the top bar.
  /// </summary>
  int newHC;  // stored for later when pop is hided
  int newSC;
  int newTickets;

  List<GameObject> rows = new List<GameObject>();  // store all spawned rows

  #region Show/Hide

  /// <summary>
  /// Register all elements and update bar
  /// </summary>
  public override void Init() {
    base.Init();
    popupGroup.alpha = 0;
    bar.Init();
    // ClearList resets the height to this value, so the rows added later never stack onto it.
    orgHeight = rectTransform.sizeDelta.y;
  }

  /// <summary>
  /// Spawned rows are destroyed and the height restored whenever the popup is disabled.
  /// </summary>
  void OnDisable() {
    ClearList();
  }

  /// <summary>
  /// Fill the content with info and animate
  /// </summary>
  public void ShowLevelUpPopup(PopupManager.LevelUpPopupData data, PopupManager.PopupButtonData[] buttons, UnityAction closeAction = null) {
    // Rows from the previous showing are removed before new ones are added.
    ClearList();
    base.Show(buttons, closeAction);
    // Content stays invisible until the bar calls LevelUpAnimDone.
    popupGroup.alpha = 0;
    string crateName = data.lootCrateRarity.ToString();
    // A rarity named Rare gives the key ID_CREW_LOOT_RARE_HEADER.
    lootCrateTypeText.key = "ID_CREW_LOOT_" + data.lootCrateRarity.ToString().ToUpper() + "_HEADER";
    lootImage.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_" + crateName + "_BIG");
    lootImage.SetNativeSize();
    // Add one by one with different sprite and color and text
    AddRow(LvlUpRewardRow.RewardTypes.TrainerTokens, data.trainerTokens);
    AddRow(LvlUpRewardRow.RewardTypes.LootTokens, data.lootTokens);
    AddRow(LvlUpRewardRow.RewardTypes.BoosterTokens, data.boosterTokens);
    AddRow(LvlUpRewardRow.RewardTypes.EnergyTokens, data.energyTokens);
    AddRow(LvlUpRewardRow.RewardTypes.VanityTokens, data.vanityTokens);

    //
    // Here we cheat :)
    // Adding HC and SC does not affect balance, its just graphical representation of currency.
    //
    newHC = data.hardCurrency;
    AddRow(LvlUpRewardRow.RewardTypes.HC, newHC);     // updated when pop is closed
    newSC = data.softCurrency;
    AddRow(LvlUpRewardRow.RewardTypes.SC, newSC);   // updated when pop is closed
    newTickets = data.liveTickets;                
    AddRow(LvlUpRewardRow.RewardTypes.Tickets, newTickets);

    // Height is read after the rows are added, so the bar's end position includes the grown popup.
    bar.Show(data.lastLevel, rectTransform.sizeDelta.y);
    AudioManager.PlayUIClip(levelUp);
  }

  void AddRow(LvlUpRewardRow.RewardTypes type, int amount) {
    // Zero or negative amounts add no row and no height.
    if (amount <= 0) {
      // no new data, skip row
      return;
    }
    GameObject go = (GameObject)Instantiate(rewardRowPrefab, rewardList, false);
    LvlUpRewardRow rewardRow = go.GetComponent<LvlUpRewardRow>();
    rewardRow.SetData(type, amount);
    Vector2 v = rectTransform.sizeDelta;
    // Each row grows the popup by 60, e.g. three rows add 180 to the original height.
    v.y = v.y + 60f;
    rectTransform.sizeDelta = v;

    rows.Add(go);
  }
    
  void ClearList() {
    int len = rows.Count;
    for(int i = 0; i < len; i++) {
      Destroy(rows[i]);
    }
    rows.Clear();

    Vector2 v = rectTransform.sizeDelta;
    v.y = orgHeight;
    rectTransform.sizeDelta = v;
  }

  /// <summary>
  /// Popupbar anim done. can now fade in
  /// </summary>
  public void LevelUpAnimDone() {
    popupGroup.DOFade(1, 0.4f)
      .OnComplete(ValuesShowing)
      .SetDelay(0.4f)
    ;
  }

  public override void Hide() {
    // The top bar is updated only here, after base.Hide has restored the size and run the close
    // action.
    base.Hide();
    MenuTopBarScreen screen = UIManager.instance.topBarScreen;

    // update topbar wih new numbers
    if(newTickets > 0) {
			screen.ticketOverlay.AddTicket(newTickets, 0, null);
    }
		// HC and SC use delays 1 and 2 so they count up one after the other.
		screen.currencyOverlay.AddHardCurrency(newHC, 1f);
		screen.currencyOverlay.AddSoftCurrency(newSC, 2f);
  }

  void ValuesShowing() {

  }

  #endregion
}
