using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Tests.Support
{
    /// <summary>The player's taps on the game's buttons, as the event system delivers them.</summary>
    public static class Taps
    {
        /// <summary>
        /// Clicks a popup button: its click listeners run unless it is disabled. Its active state is not asked:
        /// a blank button prefab wires the button's icon to the button's own image, and a popup hides the icon
        /// of a button without one.
        /// </summary>
        public static void Click(PopupButton button)
        {
            if (button.button.IsInteractable())
            {
                button.button.onClick.Invoke();
            }
        }

        /// <summary>The buttons a popup shows now, in order.</summary>
        public static List<PopupButton> PopupButtons(PopupBase popup)
        {
            var buttons = new List<PopupButton>(popup.m_buttonLayout.GetComponentsInChildren<PopupButton>(true));
            buttons.RemoveAll(b => popup.m_buttonLayout.buttonCache.Contains(b));
            return buttons;
        }

        /// <summary>Clicks a button (by its place) of the default popup that shows the message.</summary>
        public static void PressPopupButton(string messageKey, int index)
        {
            DefaultPopup popup = Object.FindObjectsOfType<DefaultPopup>().Single(p => p.m_message.key == messageKey);
            Click(PopupButtons(popup)[index]);
        }
    }
}
