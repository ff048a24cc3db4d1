/*
 * Registers rows on a debug panel by looking up public fields through reflection and passing their
 * FieldInfo and owner object to DebugList. Int, bool and float fields get typed rows, while fields
 * of any other type are skipped. CopyValues copies public field values between two objects whose
 * field names match.
 */
using UnityEngine;
using System.Reflection;
using UnityEngine.Events;

public class DebugTools : MonoBehaviour
{
    
    public static void AddPropertiesToDebugPanel<T>(T obj, string group = null)
    {
        // Uses the runtime type, so a derived object registers its own public fields as well as
        // the inherited ones.
        System.Type type = obj.GetType();
        FieldInfo[] fInfo = type.GetFields(BindingFlags.Public | BindingFlags.Instance);

        // When no group is given, the rows are grouped under the type name, the same text used for
        // the header.
        if (string.IsNullOrEmpty(group))
        {
            group = type.Name;
        }
        
        AddHeaderToDebugPanel(type.Name, group);
        
        foreach (FieldInfo info in fInfo)
        {
            AddRow(info, obj, group);
        }
    }

    public static void AddPropertyToDebugPanel<T>(T obj, string propertyName, string group = null)
    {
        // These overloads resolve the field on the static type T, and GetField returns null for a
        // name that is not a public field.
        System.Type type = typeof(T);
        FieldInfo fieldInfo = type.GetField(propertyName);

        // Unlike AddPropertiesToDebugPanel, a null group is passed through to DebugList unchanged.
        AddRow(fieldInfo, obj, group);
    }

    public static void AddPropertyToDebugPanel<T>(T obj, string propertyName, int min, int max, string group = null)
    {
        System.Type type = typeof(T);
        FieldInfo fieldInfo = type.GetField(propertyName);

        AddIntRow(fieldInfo, obj, min, max, group);
    }

    public static void AddPropertyToDebugPanel<T>(T obj, string propertyName, float step, float min, float max, string group = null)
    {
        System.Type type = typeof(T);
        FieldInfo fieldInfo = type.GetField(propertyName);

        AddFloatRow(fieldInfo, obj, step, min, max, group);
    }

    public static void AddButtonToDebugPanel(string name, UnityAction action, string group = null, string buttonText = "")
    {
        DebugList.AddButtonRow(name, action, group, buttonText);
    }

    public static void AddHeaderToDebugPanel(string header, string group = null)
    {
        DebugList.AddHeaderRow(header, group);
    }

    private static void AddRow(FieldInfo fieldInfo, object obj, string group = null)
    {        

        // Dispatches on the exact field type. Ints get a 0..0 range, floats get step 0.1 with a
        // 0..0 range, and every other type adds no row.
        if (fieldInfo.FieldType == typeof(int))
        {
            AddIntRow(fieldInfo, obj, 0, 0, group);
        }

        if (fieldInfo.FieldType == typeof(bool))
        {

            DebugList.AddToggleRow(fieldInfo, obj, group);
        }

        if (fieldInfo.FieldType == typeof(float))
        {
            AddFloatRow(fieldInfo, obj, 0.1f, 0, 0, group);
        }

    }

    private static void AddIntRow(FieldInfo fieldInfo, object obj, int min, int max, string group = null)
    {
        DebugList.AddIntRow(fieldInfo, obj, group, min, max);
    }

    private static void AddFloatRow(FieldInfo fieldInfo, object obj, float step, float min, float max, string group = null)
    {
        DebugList.AddFloatRow(fieldInfo, obj, group, step, min, max);
    }


    /// <summary>
    /// Only public fields are matched, by name. SetValue throws if same-named fields have types
    /// that cannot be assigned to each other.
    /// </summary>
    public static void CopyValues<T>(T from, T to)
    {
        var fromType = from.GetType();
        var toType = to.GetType();
        var fields = fromType.GetFields();
        foreach (var field in fields)
        {
            var toField = toType.GetField(field.Name);
            if (toField != null)
            {
                toField.SetValue(to, field.GetValue(from));
            }
        }
    }
}
