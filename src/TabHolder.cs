/*
 * Keeps one selected tab across a set of buttons, each used as an ITabButton. Init wires every
 * button's click back to OnClick. OnClick routes through SetSelected, which marks the matching
 * button selected, deselects the rest and passes the id to selectionCallback. Code that calls
 * SetSelected directly gets no callback unless it asks for one.
 */
using UnityEngine;
using UnityEngine.Events;

public class TabHolder : MonoBehaviour
{
    public UIButtonBase[] buttons;
    [HideInInspector]
    public UnityAction<string> selectionCallback;

    /// <summary>
    /// Empty until a selection is made; SetSelected skips all work when asked for this same id
    /// again.
    /// </summary>
    private string currId = string.Empty;

    public string selectedId { get { return currId; } }

    public void Init()
    {
        int amount = buttons.Length;
        for (int i = 0; i < amount; i++)
        {
            ITabButton tabButton = buttons[i] as ITabButton;
            tabButton.ClickCallback = OnClick;
            tabButton.Init();
        }
    }

    public void CleanUp()
    {
        // Clearing the id lets the next SetSelected apply, even for the tab that was selected
        // before.
        currId = string.Empty;
    }

    public void SetSelected(string id, bool invokeCallback = false)
    {
        if (id == currId) return;
        currId = id;
        int amount = buttons.Length;
        for (int i = 0; i < amount; i++)
        {
            ITabButton tabButton = buttons[i] as ITabButton;
            if (tabButton.Id == id)
            {
                tabButton.SetSelected(true);
            }
            else
            {
                tabButton.SetSelected(false);
            }
        }
        if (invokeCallback && selectionCallback != null) selectionCallback(id);
    }

    public void OnClick(string id)
    {
        SetSelected(id, true);
    }

    public void SetHaveNewContent(string id, bool value)
	{
        int amount = buttons.Length;
        for (int i = 0; i < amount; i++)
        {
            ITabButton tabButton = buttons[i] as ITabButton;
            if (tabButton.Id == id)
            {
                (buttons[i] as ITabButton).ButtonBase.haveNewContent = value;
                break;
            }
        }
    }
}
