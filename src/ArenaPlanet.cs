/*
 * Shows an arena's localized name and, when clicked, hands the stored arena id back through the
 * callback given to SetData.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Backend.Model;
using static Backend.Services;

public class ArenaPlanet : MonoBehaviour {
    public LocalizedText label;

    private string arenaID;
    private UnityAction<string> callback;

    public void SetData(string id, UnityAction<string> callback) {
        arenaID = id;
        this.callback = callback;

        // The label key wraps the id, so for id "X" the key becomes "ID_X_NAME".
        label.key = "ID_" + arenaID + "_NAME";
    }
    public void OnClick() {
        // Until SetData supplies a callback, a click does nothing.
        if(callback != null) {
            callback(arenaID);
        }
    }
}
