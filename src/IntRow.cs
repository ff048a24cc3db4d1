/*
 * Shows an integer debug value in a row and lets buttons step it by one. SetData copies the value,
 * header, callback and optional bounds from the data object. Holding a button steps once at once,
 * again after half a second, then every tenth of a second until release. Each step clamps to the
 * bounds when they are valid, then writes the new value to the label and passes it to the
 * callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IntRow : DebugListRow {

    public Text headerLabel;
    public Text valueLabel;

    private DebugRowIntData m_data;
    private int m_value;
    private int m_min;
    private int m_max;
    private UIIntEvent m_callback;
    private bool haveValidMinMax;

    private Coroutine increaseWaiter;
    private Coroutine decreaseWaiter;

    public override void SetData (DebugRowDataBase data) {
        m_data = data as DebugRowIntData;
        m_value = m_data.m_value;
        m_callback = m_data.m_callback;
        // Bounds apply only when min is strictly below max; with min 0 and max 0 the value is
        // never clamped, and m_min and m_max keep whatever they held before.
        haveValidMinMax = m_data.m_min < m_data.m_max;
        if (haveValidMinMax) {
            m_min = m_data.m_min;
            m_max = m_data.m_max;
        }
        headerLabel.text = m_data.m_header;
        valueLabel.text = m_value.ToString ();
    }

    public override void UpdateValue () {
        m_data.UpdateValue ();
        m_value = m_data.m_value;
        valueLabel.text = m_value.ToString ();
    }

    public void IncreaseButtonDown () {
        increaseValue ();
        increaseWaiter = StartCoroutine (IncreaseWaiter (0.5f));
    }

    private IEnumerator IncreaseWaiter (float delay) {
        yield return new WaitForSecondsRealtime (delay);
        // Each wait starts the next 0.1 s wait before stepping and stores its handle, so the
        // button-up handler stops the wait that is still pending.
        increaseWaiter = StartCoroutine (IncreaseWaiter (0.1f));
        increaseValue ();
    }

    public void IncreaseButtonUp () {
        StopCoroutine (increaseWaiter);
    }

    public void increaseValue () {
        m_value++;
        if (haveValidMinMax && m_value > m_max) {
            m_value = m_max;
        }
        InvokeCallback ();
    }

    public void DecreaseButtonDown () {
        decreaseValue ();
        decreaseWaiter = StartCoroutine (DecreaseWaiter (0.5f));
    }

    private IEnumerator DecreaseWaiter (float delay) {
        yield return new WaitForSecondsRealtime (delay);
        decreaseValue ();
        decreaseWaiter = StartCoroutine (DecreaseWaiter (0.1f));
    }

    public void DecreaseButtonUp () {
        StopCoroutine (decreaseWaiter);
    }

    public void decreaseValue () {
        m_value--;
        if (haveValidMinMax && m_value < m_min) {
            m_value = m_min;
        }
        InvokeCallback ();
    }

    private void InvokeCallback () {
        valueLabel.text = m_value.ToString ();
        if (m_callback != null) {
            m_callback.Invoke (m_value);
        }
    }
}
