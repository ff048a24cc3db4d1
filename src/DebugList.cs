using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The rows of the debug panel, kept as data by group in the order they were added, so objects
/// can register rows before the panel exists. Adding a row whose header and kind already exist in
/// the group replaces that row in place; objects that register again when they are recreated
/// (a new ball, a reloaded scene) therefore do not pile up copies bound to dead objects.
/// </summary>
public static class DebugList
{
    /// <summary>
    /// Group for rows added without one.
    /// </summary>
    const string DEFAULT_GROUP = "Default";

    static List<string> groupOrder = new List<string>();
    static Dictionary<string, List<DebugRowDataBase>> groups = new Dictionary<string, List<DebugRowDataBase>>();

    /// <summary>
    /// Group names in the order their first row was added.
    /// </summary>
    internal static IList<string> Groups
    {
        get { return groupOrder.AsReadOnly(); }
    }

    internal static IList<DebugRowDataBase> GetRows(string group)
    {
        List<DebugRowDataBase> rows;
        if (groups.TryGetValue(group, out rows))
        {
            return rows.AsReadOnly();
        }
        return new List<DebugRowDataBase>().AsReadOnly();
    }

    public static void AddHeaderRow(string header, string group)
    {
        group = GroupName(group);
        Add(new DebugRowDataBase { m_header = header, m_group = group });
    }

    public static void AddToggleRow(FieldInfo field, object target, string group)
    {
        if (!CheckField(field, typeof(bool)))
        {
            return;
        }
        Add(new DebugRowToggleData(field, target, GroupName(group)));
    }

    public static void AddIntRow(FieldInfo field, object target, string group, int min, int max)
    {
        if (!CheckField(field, typeof(int)))
        {
            return;
        }
        Add(new DebugRowIntData(field, target, GroupName(group), min, max));
    }

    public static void AddIntRow(string name, UnityAction<int> onChanged, int value, int min, int max)
    {
        Add(new DebugRowIntData(name, onChanged, DEFAULT_GROUP, value, min, max));
    }

    public static void AddFloatRow(FieldInfo field, object target, string group, float step, float min, float max)
    {
        if (!CheckField(field, typeof(float)))
        {
            return;
        }
        Add(new DebugRowFloatData(field, target, GroupName(group), step, min, max));
    }

    public static void AddFloatRow(string name, UnityAction<float> onChanged, float value, float step, float min, float max)
    {
        Add(new DebugRowFloatData(name, onChanged, DEFAULT_GROUP, value, step, min, max));
    }

    public static void AddButtonRow(string name, UnityAction action, string group, string buttonText)
    {
        Add(new DebugRowButtonData(name, action, GroupName(group), buttonText));
    }

    static string GroupName(string group)
    {
        return string.IsNullOrEmpty(group) ? DEFAULT_GROUP : group;
    }

    /// <summary>
    /// A null field (a property name that was not found) or one of another type is logged and
    /// gets no row.
    /// </summary>
    static bool CheckField(FieldInfo field, System.Type type)
    {
        if (field == null)
        {
            Debug.LogWarning("DebugList :: field not found, no row added");
            return false;
        }

        if (field.FieldType != type)
        {
            Debug.LogWarning("DebugList :: field " + field.Name + " is " + field.FieldType.Name + ", not " + type.Name + ", no row added");
            return false;
        }

        return true;
    }

    static void Add(DebugRowDataBase data)
    {
        List<DebugRowDataBase> rows;
        if (!groups.TryGetValue(data.m_group, out rows))
        {
            rows = new List<DebugRowDataBase>();
            groups.Add(data.m_group, rows);
            groupOrder.Add(data.m_group);
        }

        int index = rows.FindIndex(r => r.m_header == data.m_header && r.GetType() == data.GetType());
        if (index >= 0)
        {
            rows[index] = data;
        }
        else
        {
            rows.Add(data);
        }
    }
}
