/*
 * A bottom-bar tab for one item type. When enabled, it registers with its CustomizationBottomBar,
 * disables itself if the player owns no items of that type, and updates a new-content marker. Its
 * selected state turns a looping pulse on the selection image on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Backend.Model.Inventory;
using Models.Customization;

public class CustomizationBarButton : MonoBehaviour
{
    public InventoryItem.ItemTypes type;
    public Image selection;
    public CustomizationBottomBar bottomBar;
    public Image iconImage;
    public bool m_selected;
    public UIButtonBase button;
    public GameObject newContentIcon;

    private Tweener fadeTween;
    private Color bgStartColor;

    public void OnEnable()
    {
        // The starting colour is stored so KillTweens can restore it after a pulse.
        bgStartColor = selection.color;
        bottomBar.RegisterButton(this);

        // The button whose icon sprite is named CollectionPoints skips the inventory check and the
        // marker refresh.
        if (iconImage.sprite.name != "CollectionPoints")
        {
            var items = Backend.Services.StoreService.inventory.FindAll(x => x.type == type);
            button.disabled = items.Count == 0;
            RefreshNewContentIcon();
        }

        if (selected)
        {
            selection.gameObject.SetActive(true);
            KillTweens();
            fadeTween = selection.DOFade(0.5f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }
        else
        {
            selection.gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        KillTweens();
    }

    public void OnClick()
    {
        bottomBar.ClickButton(this);
    }

    public void Init()
    {

    }

    public bool selected
    {
        get
        {
            return m_selected;
        }
        set
        {
            m_selected = value;
            if (m_selected)
            {
                selection.gameObject.SetActive(true);
                KillTweens();
                // The pulse fades the selection image between its current alpha and 0.5 every 0.8
                // seconds and loops until it is killed.
                fadeTween = selection.DOFade(0.5f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            }
            else
            {
                selection.gameObject.SetActive(false);
                KillTweens();
            }
        }
    }

    public void RefreshNewContentIcon()
    {
        if (newContentIcon != null)
        {
            // The marker is shown when any category of this button's type has new content.
            newContentIcon.SetActive(ItemCategoriesData.data.FindAll(
			            oFind => oFind.itemType == type && oFind.haveNewContent == true
			        ).Count > 0);
        }
    }

    private void KillTweens()
    {
        if (fadeTween != null)
            TweenExtensions.Kill(fadeTween, false);
        fadeTween = null;
        // Restoring the colour makes the next pulse start from the original alpha, not from
        // wherever the last fade stopped.
        selection.color = bgStartColor;
    }
}
