using UnityEngine.UI;

/// <summary>
/// Debug-menu row for a float value: each press steps the value by the row's step, within its
/// limits when min is below max, and tells the row's listener.
/// </summary>
public class FloatRow : DebugListRow
{
    public Text headerLabel;
    public Text valueLabel;

    private DebugRowFloatData m_data;

    public override void SetData(DebugRowDataBase data)
    {
        m_data = data as DebugRowFloatData;
        headerLabel.text = m_data.m_header;
        valueLabel.text = m_data.m_value.ToString();
    }

    public override void UpdateValue()
    {
        m_data.UpdateValue();
        valueLabel.text = m_data.m_value.ToString();
    }

    public void IncreaseValue()
    {
        SetValue(m_data.m_value + m_data.m_step);
    }

    public void DecreaseValue()
    {
        SetValue(m_data.m_value - m_data.m_step);
    }

    void SetValue(float value)
    {
        if (m_data.m_min < m_data.m_max)
        {
            value = UnityEngine.Mathf.Clamp(value, m_data.m_min, m_data.m_max);
        }
        valueLabel.text = value.ToString();
        m_data.m_callback.Invoke(value);
    }
}
