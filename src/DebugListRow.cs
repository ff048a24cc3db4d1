/// <summary>
/// Base of the debug panel's rows (ButtonRow, IntRow, ToggleRow): the panel gives each row its
/// data once, and asks rows that show a value to read it again.
/// </summary>
public abstract class DebugListRow : UIRowBase
{
    public abstract void SetData(DebugRowDataBase data);

    /// <summary>
    /// Reloads the shown value from the row's data; rows without a value do nothing.
    /// </summary>
    public virtual void UpdateValue()
    {
    }
}
