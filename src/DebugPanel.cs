using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The debug screen: each time it is shown it lists the rows DebugList holds, group by group, one
/// row prefab per row data, with values read fresh from the fields they are bound to. The rows are
/// destroyed again when it hides.
/// </summary>
public class DebugPanel : ScreenBase
{
    [Header("Debug Panel")]
    public RectTransform rowHolder;

    [Header("Row Prefabs")]
    public Text headerRowPrefab;
    public IntRow intRowPrefab;
    public FloatRow floatRowPrefab;
    public ToggleRow toggleRowPrefab;
    public ButtonRow buttonRowPrefab;

    private List<GameObject> rows = new List<GameObject>();

    public override void Show(bool instant = false)
    {
        base.Show(instant);
        BuildRows();
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        ClearRows();
    }

    /// <summary>
    /// Opened from a race, the panel paused it (HUDScreen.ShowDebugPanel); closing it resumes it.
    /// </summary>
    public override void OnClose()
    {
        if (GameManager.GameState == GameManager.State.Paused)
        {
            GameManager.GameState = GameManager.State.Playing;
        }
        base.OnClose();
    }

    public override void CleanUp()
    {
        ClearRows();
        base.CleanUp();
    }

    void BuildRows()
    {
        ClearRows();

        IList<string> groups = DebugList.Groups;
        for (int g = 0; g < groups.Count; g++)
        {
            IList<DebugRowDataBase> groupRows = DebugList.GetRows(groups[g]);
            for (int i = 0; i < groupRows.Count; i++)
            {
                AddRow(groupRows[i]);
            }
        }
    }

    void AddRow(DebugRowDataBase data)
    {
        // Bound fields may have changed since the row was registered.
        data.UpdateValue();

        DebugListRow row = null;

        if (data is DebugRowIntData)
        {
            row = Instantiate(intRowPrefab, rowHolder, false);
        }
        else if (data is DebugRowFloatData)
        {
            row = Instantiate(floatRowPrefab, rowHolder, false);
        }
        else if (data is DebugRowToggleData)
        {
            row = Instantiate(toggleRowPrefab, rowHolder, false);
        }
        else if (data is DebugRowButtonData)
        {
            row = Instantiate(buttonRowPrefab, rowHolder, false);
        }
        else
        {
            Text header = Instantiate(headerRowPrefab, rowHolder, false);
            header.text = data.m_header;
            rows.Add(header.gameObject);
            return;
        }

        row.SetData(data);
        rows.Add(row.gameObject);
    }

    void ClearRows()
    {
        for (int i = 0, len = rows.Count; i < len; i++)
        {
            if (rows[i] != null)
            {
                Destroy(rows[i]);
            }
        }
        rows.Clear();
    }
}
