/*
 * Shows the number of loot crates as "xN". It also fires an Animator trigger named after the first
 * crate's rarity, or "NoCrates" when the count is zero. While the screen is shown, the label
 * refreshes whenever the bottom bar becomes visible, and loading is signalled through the
 * "Loading" trigger.
 */
using UnityEngine;
using UnityEngine.UI;
using static Backend.Services;

public class LootCrateIngameScreen : ScreenBase {
    [Header("Loot Crate Ingame Screen")]
    public Text label;
    public Animator anim;

	// Use this for initialization
	void Start ()
    {
        UpdateLabel();
        showing = false;
	}

    public override void Show(bool instant = false)
    {
        // Removing the handler before adding it means repeated Show calls still leave only one
        // subscription.
        UIEvents.bottomBarVisiblity -= OnBottomBarVisibilityChanged;
        UIEvents.bottomBarVisiblity += OnBottomBarVisibilityChanged;
        base.Show(instant);
    }

    public override void Hide(bool instant = false)
    {
        UIEvents.bottomBarVisiblity -= OnBottomBarVisibilityChanged;
        anim.SetTrigger("None");
    }

    public void OnLootCratesLoading()
    {
        anim.SetTrigger("Loading");
    }

    public void OnLootCratesLoaded() {
        UpdateLabel();
    }

    void OnBottomBarVisibilityChanged(bool visible)
    {
        if(visible)
        {
            UpdateLabel();
        }
    }

    public void UpdateLabel()
    {
        label.text = "x" + LootService.crateCount;

        if(LootService.crateCount > 0)
        {
            // The trigger name is the rarity enum's string, so the Animator needs a trigger for
            // each rarity value.
            anim.SetTrigger(LootService.GetCrates()[0].rarity.ToString());
        }
        else
        {
            anim.SetTrigger("NoCrates");
        }
    }
}
