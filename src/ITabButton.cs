using UnityEngine.Events;

/// <summary>
/// A button that TabHolder can drive as one tab of a group: it reports clicks with its id and
/// shows whether it is the selected tab.
/// </summary>
public interface ITabButton
{
    string Id { get; }

    /// <summary>
    /// The button itself, for the state every button has (new-content marker).
    /// </summary>
    UIButtonBase ButtonBase { get; }

    /// <summary>
    /// Called with Id when the tab is clicked.
    /// </summary>
    UnityAction<string> ClickCallback { get; set; }

    void Init();

    void SetSelected(bool selected);
}
