using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of menu buttons by their buttonID, so code that does not hold a reference can flash,
/// flag or hide a button. UIButtonBase registers itself in Awake when its buttonID is set.
/// Several buttons may share one id; the setters then change all of them.
/// </summary>
public static class UiButtonHelper
{
    static Dictionary<string, List<UIButtonBase>> buttons = new Dictionary<string, List<UIButtonBase>>();

    public static void RegisterButton(string id, UIButtonBase button)
    {
        if (string.IsNullOrEmpty(id) || button == null)
        {
            return;
        }

        List<UIButtonBase> list = GetButtons(id, true);
        if (!list.Contains(button))
        {
            list.Add(button);
        }
    }

    /// <summary>
    /// The first live button registered under the id, or null (with a warning) when there is
    /// none.
    /// </summary>
    public static UIButtonBase GetRegisteredButton(string id)
    {
        List<UIButtonBase> list = GetButtons(id, false);
        if (list != null && list.Count > 0)
        {
            return list[0];
        }

        Debug.LogWarning("UiButtonHelper :: GetRegisteredButton :: no button registered with id : " + id);
        return null;
    }

    public static void SetButtonIsFlashing(string id, bool flashing)
    {
        ForEachButton(id, button => button.Flashing = flashing);
    }

    public static void SetButtonGoActive(string id, bool active)
    {
        ForEachButton(id, button => button.gameObject.SetActive(active));
    }

    public static void SetButtonHaveNewContent(string id, bool haveNewContent)
    {
        ForEachButton(id, button => button.haveNewContent = haveNewContent);
    }

    /// <summary>
    /// Applies the change to every live button under the id; an unknown id changes nothing.
    /// </summary>
    static void ForEachButton(string id, System.Action<UIButtonBase> change)
    {
        List<UIButtonBase> list = GetButtons(id, false);
        if (list == null)
        {
            return;
        }

        for (int i = 0; i < list.Count; i++)
        {
            change(list[i]);
        }
    }

    /// <summary>
    /// The buttons under an id with destroyed ones dropped (a scene change destroys them), or null
    /// when the id is unknown and create is false.
    /// </summary>
    static List<UIButtonBase> GetButtons(string id, bool create)
    {
        if (id == null)
        {
            return null;
        }

        List<UIButtonBase> list;
        if (!buttons.TryGetValue(id, out list))
        {
            if (!create)
            {
                return null;
            }

            list = new List<UIButtonBase>();
            buttons.Add(id, list);
        }

        list.RemoveAll(b => b == null);
        return list;
    }
}
