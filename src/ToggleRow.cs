/*
 * Shows a boolean debug setting as a checkmark row. SetData copies the header, value and callback
 * from a DebugRowToggleData. ToggleValue flips the local copy and reports it to the callback.
 * UpdateValue re-reads the value from the data.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleRow : DebugListRow
{
    public Text headerLabel;
    public GameObject checkmarkImage;

    private DebugRowToggleData m_data;
    private bool m_value;
    private UIBoolEvent m_callback;

    public override void SetData(DebugRowDataBase data)
    {
        // Requires a DebugRowToggleData; any other type yields null here.
        m_data = data as DebugRowToggleData;
        m_callback = m_data.m_callback;
        m_value = m_data.m_value;

        headerLabel.text = m_data.m_header;
        UpdateDisplay();
    }

    public void ToggleValue()
    {
        m_value = !m_value;
        UpdateDisplay();
        InvokeCallback();
    }

    void UpdateDisplay()
    {
        checkmarkImage.SetActive(m_value);
    }

    public override void UpdateValue()
    {
        m_data.UpdateValue();
        m_value = m_data.m_value;
        UpdateDisplay();
    }

    void InvokeCallback()
    {
        if(m_callback != null)
        {
            m_callback.Invoke(m_value);
        }
    }
}
