/*
 * Shows the career pod as unlocked, with its mouseCatcher and outer ring active, once the player's
 * level reaches the career unlock level or the player is legacy; otherwise it shows the lock and
 * the required level.
 */
using UnityEngine;
using UnityEngine.UI;
using static Backend.Services;

public class CareerPod : MonoBehaviour {
    public GameObject LockedHolder;
    public Text unlockLevelLabel;
    public GameObject mouseCatcher;
    public GameObject outerRing;

    void OnEnable() {
        if (UserService.User.stats.level >= UserService.User.tutorialModel.careerUnlockLevel || UserService.User.tutorialModel.isLegacyPlayer) {
            LockedHolder.SetActive(false);
            mouseCatcher.SetActive(true);
            outerRing.SetActive(true);
        } else {
            LockedHolder.SetActive(true);
            mouseCatcher.SetActive(false);
            outerRing.SetActive(false);
            unlockLevelLabel.text = UserService.User.tutorialModel.careerUnlockLevel.ToString();
        }
    }

    
}
