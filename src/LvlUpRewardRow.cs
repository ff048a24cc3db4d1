/*
 * Fills one reward row of the level-up list from a reward type and amount: a switch picks the
 * label key, icon id and colours, then the row widgets are set. Currency rows keep a white icon,
 * ticket rows show the refilled label in place of the amount, and crew-token rows stack a
 * foreground overlay on a background icon tinted from the crew style data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;


public class LvlUpRewardRow : MonoBehaviour {
  /// <summary>
  /// Order here does not set the row order on screen; LevelUpPopup adds rows in its own fixed
  /// order.
  /// </summary>
  public enum RewardTypes {
    HC,
    SC,
    Tickets,
    TrainerTokens,
    LootTokens,
    VanityTokens,
    EnergyTokens,
    BoosterTokens,
  }

  public LocalizedText itemTypeLabel;
  public GameObject refilledLabel;
  public Text amountLabel;
  public Image itemImage;
  public Image itemImageOverlay;

  /// <summary>
  /// Setup this row
  /// </summary>
  /// <param name="type"> RewardType </param>
  /// <param name="amount"> </param>
  public void SetData(RewardTypes type, int amount) {
    // These defaults are what non-crew rows keep: white title and icon and no overlay.
    string itemName = string.Empty;
    Color titleColor = Color.white;
    // Formats with group separators in the installed UI culture, so 12500 becomes "12,500" under
    // an English culture.
    string amountText = amount.ToString("N0", CultureInfo.InstalledUICulture);
    // Fallback icon id, kept only when the type matches no case.
    string imgId = "Default";
    Color color = Color.white;
    string overlayImgId = string.Empty;

    CrewStyleData csd = null;

    bool showRefill = false;
    switch (type) {
      case RewardTypes.HC:
        itemName = "ID_LOOT_HARD_CURRENCY";
        imgId = "HC_SMALL";
        break;
      case RewardTypes.SC:
        itemName = "ID_LOOT_SOFT_CURRENCY";
        imgId = "SC_SMALL";
        break;
      case RewardTypes.Tickets:
        itemName = "ID_LOOT_ENERGY_TICKET";
        imgId = "TICKET_SMALL";
        showRefill = true;
        break;
      case RewardTypes.TrainerTokens:
        itemName = "ID_LOOT_TRAINER_CREW_TOKEN";
        imgId = "CREWTOCKEN_BG_SMALL";
        overlayImgId = "CREWTOCKEN_FG_SMALL";
        // Icon tint and title colour come from the crew style entry for the matching member type.
        csd = CrewStyleDataModel.GetDataByMemberID(CrewMemberType.Trainer);
        color = csd.memberColor;
        titleColor = csd.descriptionColor;
        break;
      case RewardTypes.LootTokens:
        itemName = "ID_LOOT_LOOT_CREW_TOKEN";
        imgId = "CREWTOCKEN_BG_SMALL";
        overlayImgId = "CREWTOCKEN_FG_SMALL";
        csd = CrewStyleDataModel.GetDataByMemberID(CrewMemberType.Loot);
        color = csd.memberColor;
        titleColor = csd.descriptionColor;
        break;
      case RewardTypes.VanityTokens:
        itemName = "ID_LOOT_VANITY_CREW_TOKEN";
        imgId = "CREWTOCKEN_BG_SMALL";
        overlayImgId = "CREWTOCKEN_FG_SMALL";
        csd = CrewStyleDataModel.GetDataByMemberID(CrewMemberType.Vanity);
        color = csd.memberColor;
        titleColor = csd.descriptionColor;
        break;
      case RewardTypes.EnergyTokens:
        itemName = "ID_LOOT_ENERGY_CREW_TOKEN";
        imgId = "CREWTOCKEN_BG_SMALL";
        overlayImgId = "CREWTOCKEN_FG_SMALL";
        csd = CrewStyleDataModel.GetDataByMemberID(CrewMemberType.Energy);
        color = csd.memberColor;
        titleColor = csd.descriptionColor;
        break;
      case RewardTypes.BoosterTokens:
        itemName = "ID_LOOT_BOOSTER_CREW_TOKEN";
        imgId = "CREWTOCKEN_BG_SMALL";
        overlayImgId = "CREWTOCKEN_FG_SMALL";
        csd = CrewStyleDataModel.GetDataByMemberID(CrewMemberType.Boost);
        color = csd.memberColor;
        titleColor = csd.descriptionColor;
        break;
    }

    itemTypeLabel.key = itemName;
    itemTypeLabel.color = titleColor;
    amountLabel.text = amountText;
    itemImage.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, imgId);
    itemImage.SetNativeSize();
    itemImage.color = color;

    // Ticket rows hide the amount and show the refilled label instead; every other row does the
    // reverse.
    refilledLabel.SetActive(showRefill);
    amountLabel.gameObject.SetActive(!showRefill);

    // show overlay if we have id
    if (!string.IsNullOrEmpty(overlayImgId)) {
      itemImageOverlay.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, overlayImgId);
      itemImageOverlay.SetNativeSize();
      itemImageOverlay.gameObject.SetActive(true);
    }
    else {
      // Turning the overlay off here also clears one left by an earlier SetData call with a crew
      // token type.
      itemImageOverlay.gameObject.SetActive(false);
    }
  }
}
