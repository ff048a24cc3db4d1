/*
 * Hosts the customization screen. Init sets up the bottom bar and the holder, and Show activates
 * the bar and shows the holder. CamAtCustomization runs the base show, opens the bar's initial
 * panel and raises the tutorial event. In test mode Show calls it directly; otherwise base.Show
 * runs only when CamAtCustomization is called.
 */
using Backend.Model.Inventory;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationScreen : ScreenBase
{
	[Header("Panels")]
	public CustomizationHolder customizationHolder;
    public CustomizationBottomBar bottomBar;

    
    public override void Init()
	{
		base.Init();
        bottomBar.Init();
        customizationHolder.Init();
        showing = false;
    }

    public override void CleanUp()
    {
        base.CleanUp();
        customizationHolder.CleanUp();
    }

    public override void Show( bool instant = false )
	{
        if (UIManager.isTestMode)
        {
            CamAtCustomization();
        }
        bottomBar.gameObject.SetActive(true);
        bottomBar.Init();
        customizationHolder.Show(false);
    }

	public override void Hide( bool instant = false )
	{
		base.Hide(instant);
		customizationHolder.Hide(false);
	}

    public void CamAtCustomization()
    {
        base.Show(false);
        bottomBar.Init();
        // Opens the panel named by initialPanelOpen through the bar's own click handling.
        bottomBar.ClickButton(bottomBar.initialPanelOpen);
        UIEvents.InvokeMenuTutorialEvent(UIEvents.MenuTutorialEventIdentifiers.AtCustomization);
    }

    public void Back()
    {
        // Back navigation is delegated to the bottom bar's selected item.
        bottomBar.SelectedItemBack();
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    public void ShowInfo()
    {
        AnalyticsManager.ScreenVisit("InfoPopup_Customization");
        PopupManager.Show("ID_POPUP_CUSTOMIZATION_HEADER", "ID_POPUP_CUSTOMIZATION_INFO" , PopupManager.PopupTypes.Information, 710);
    }
}
