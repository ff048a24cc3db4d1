/*
 * Forwards its parameterless methods to LootCrateController's pop, charge and reset steps, and
 * sends the LootCrateAtPosition menu tutorial event. CamReseted resets the controller and then
 * shows it.
 */
using UnityEngine;
using UnityEngine.Events;

public class LootCrateAnimationContoller : MonoBehaviour
{
    public LootCrateController lootCrateController;

    void PopAnimationComplete()
    {
        lootCrateController.PopAnimationComplete();
    }

    void ChargeAnimationComplete()
    {
        lootCrateController.ChargeAnimationComplete();
    }

    void CamReseted()
    {
        lootCrateController.Reset();
        lootCrateController.Show(true);
    }

    void AtPosition()
    {
        UIEvents.InvokeMenuTutorialEvent( UIEvents.MenuTutorialEventIdentifiers.LootCrateAtPosition );
    }
}
