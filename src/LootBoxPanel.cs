/*
 * Runs the loot box panel: Init hides it, and each Show reinitialises every ShopItemLoot in the
 * loot array before displaying the panel.
 */
using UnityEngine;


public class LootBoxPanel : ScreenBase
{
    public ShopItemLoot[] loot;

    public override void Init()
    {
        base.Init();

        Hide();
    }

    public void Show()
    {
        for( int i = 0; i < loot.Length; i++ )
        {
            loot[i].Init();
        }

        base.Show(false);
    }
}
