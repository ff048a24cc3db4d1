using System.Reflection;
using UnityEngine.Events;

/// <summary>
/// Data of one debug panel row, kept by DebugList until the panel shows it. A plain
/// DebugRowDataBase is a header row.
/// </summary>
public class DebugRowDataBase
{
    public string m_header;
    public string m_group;

    /// <summary>
    /// Re-reads the value the row stands for; rows without a value have nothing to read.
    /// </summary>
    public virtual void UpdateValue()
    {
    }
}

/// <summary>
/// Int row bound either to a field (the callback writes the field and UpdateValue reads it back)
/// or to a callback alone (UpdateValue keeps the last value sent). Limits apply only when
/// m_min is below m_max.
/// </summary>
public class DebugRowIntData : DebugRowDataBase
{
    public int m_value;
    public int m_min;
    public int m_max;
    public UIIntEvent m_callback = new UIIntEvent();

    private FieldInfo m_field;
    private object m_target;

    public DebugRowIntData(string header, UnityAction<int> onChanged, string group, int value, int min, int max)
    {
        m_header = header;
        m_group = group;
        m_value = value;
        m_min = min;
        m_max = max;
        m_callback.AddListener(v => m_value = v);
        if (onChanged != null)
        {
            m_callback.AddListener(onChanged);
        }
    }

    public DebugRowIntData(FieldInfo field, object target, string group, int min, int max)
        : this(field.Name, null, group, (int)field.GetValue(target), min, max)
    {
        m_field = field;
        m_target = target;
        m_callback.AddListener(v => m_field.SetValue(m_target, v));
    }

    public override void UpdateValue()
    {
        if (m_field != null)
        {
            m_value = (int)m_field.GetValue(m_target);
        }
    }
}

/// <summary>
/// Float row, bound like DebugRowIntData; m_step is how much one press changes the value.
/// </summary>
public class DebugRowFloatData : DebugRowDataBase
{
    public float m_value;
    public float m_step;
    public float m_min;
    public float m_max;
    public UIFloatEvent m_callback = new UIFloatEvent();

    private FieldInfo m_field;
    private object m_target;

    public DebugRowFloatData(string header, UnityAction<float> onChanged, string group, float value, float step, float min, float max)
    {
        m_header = header;
        m_group = group;
        m_value = value;
        m_step = step;
        m_min = min;
        m_max = max;
        m_callback.AddListener(v => m_value = v);
        if (onChanged != null)
        {
            m_callback.AddListener(onChanged);
        }
    }

    public DebugRowFloatData(FieldInfo field, object target, string group, float step, float min, float max)
        : this(field.Name, null, group, (float)field.GetValue(target), step, min, max)
    {
        m_field = field;
        m_target = target;
        m_callback.AddListener(v => m_field.SetValue(m_target, v));
    }

    public override void UpdateValue()
    {
        if (m_field != null)
        {
            m_value = (float)m_field.GetValue(m_target);
        }
    }
}

/// <summary>
/// Toggle row bound to a bool field: the callback writes the field, UpdateValue reads it back.
/// </summary>
public class DebugRowToggleData : DebugRowDataBase
{
    public bool m_value;
    public UIBoolEvent m_callback = new UIBoolEvent();

    private FieldInfo m_field;
    private object m_target;

    public DebugRowToggleData(FieldInfo field, object target, string group)
    {
        m_header = field.Name;
        m_group = group;
        m_field = field;
        m_target = target;
        m_value = (bool)field.GetValue(target);
        m_callback.AddListener(v =>
        {
            m_value = v;
            m_field.SetValue(m_target, v);
        });
    }

    public override void UpdateValue()
    {
        m_value = (bool)m_field.GetValue(m_target);
    }
}

/// <summary>
/// Button row: pressing the row's button invokes m_callback.
/// </summary>
public class DebugRowButtonData : DebugRowDataBase
{
    public string m_buttonText;
    public UIButtonEvent m_callback = new UIButtonEvent();

    public DebugRowButtonData(string header, UnityAction action, string group, string buttonText)
    {
        m_header = header;
        m_group = group;
        m_buttonText = buttonText;
        if (action != null)
        {
            m_callback.AddListener(action);
        }
    }
}
