/*
 * Stores a replay as a list of ticks. Each tick maps input names to InputData and property names
 * to PropertyData. AddInput and AddProperty append entries, merging into the last written entry
 * when its tick matches. They skip a new entry when the value equals the last written one, which
 * for inputs applies only to unpressed buttons. GetInputs and GetProperty read through a shared
 * cursor that moves forward at most one entry per call, so playback must request recorded ticks in
 * increasing order. Setting Data, Clear and the constructor all reset both cursors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// --------------------------------------------------------------
// --------------------------------------------------------------

[Serializable]
public class Recording {

    [Serializable]
    public class TickData {
        /// <summary>
        /// Each tick holds at most one value per name; a second write for the same name and tick
        /// replaces the first.
        /// </summary>
        public long tick; // This tick
        public Dictionary<string, InputData> inputs = new Dictionary<string, InputData>(); // Inputs
        public Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>(); // Properties

        public TickData(long tick) {
            this.tick = tick;
        }
    }

    [Serializable]
    public class PropertyData {
        public string name;
        public string property;
        /// <summary>
        /// Equals and the copy constructor use only name and property, so position takes no part in
        /// either.
        /// </summary>
        public DVector3 position;
        public PropertyData(string name, string property) {
            this.name = name;
            this.property = property;
        }

        public PropertyData(PropertyData propertyData) {
            this.name = propertyData.name;
            this.property = propertyData.property;
        }

        public override bool Equals(object obj) {
            PropertyData p = obj as PropertyData;
            return Equals(p);
        }

        public bool Equals(PropertyData other) {
            if (other == null)
                return false;

            if (this.name != other.name)
                return false;

            if (this.property != other.property)
                return false;

            return true;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    [Serializable] public class InputData {

        public enum Type {
            Axis, // Can be both Axis or Button
            Button,
            Key,
            Mouse,
        }

        public string inputName;
        public Type inputType;
        public float xPos;
        public float yPos;
        public bool buttonState;
        public float axisValue;
        public int mouseButton = -1;

        public InputData() {
            this.inputName = string.Empty;
            this.inputType = Type.Button;
            this.mouseButton = -1;
            this.buttonState = false;
            this.axisValue = 0.0f;
            this.xPos = 0;
            this.yPos = 0;
        }

        public InputData(InputData inputData) {
            this.inputName = inputData.inputName;
            this.inputType = inputData.inputType;
            this.mouseButton = inputData.mouseButton;
            this.buttonState = inputData.buttonState;
            this.axisValue = inputData.axisValue;
            this.xPos = inputData.xPos;
            this.yPos = inputData.yPos;
        }

        public override bool Equals(object obj) {
            InputData p = obj as InputData;
            return Equals(p);
        }

        /// <summary>
        /// Name, type, mouse button and coordinates must match. Then axisValue is compared for Axis
        /// entries and buttonState for all other types. Two Button entries that differ only in
        /// axisValue therefore count as equal.
        /// </summary>
        public bool Equals(InputData other) {
            if (other == null) return false;
            if (inputName != other.inputName || inputType != other.inputType || mouseButton != other.mouseButton || xPos != other.xPos || yPos != other.yPos) return false;
            if (inputType == Type.Axis) {
                return axisValue == other.axisValue;
            } else {
                return this.buttonState == other.buttonState;
            }
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    // Getters and Setters
    float m_version;
    /// <summary>
    /// Taken from Defines.recordingVersion when the recording is constructed.
    /// </summary>
    public float Version { get { return m_version; } }

    int m_updatePerSecond;
    List<TickData> m_data;
    /// <summary>
    /// Assigning new data resets both cursors, so reading and writing start again from index 0.
    /// </summary>
    public List<TickData> Data { get { return m_data; } set { m_data = value; Reset(); } }

    public Backend.Model.SkillModel skills;
    public int Length {
        get {
            if (m_data == null) return 0;
            return m_data.Count;
        }
    }

    public void Clear() {
        Debug.Log("Clear recording");
        if (m_data != null) m_data.Clear();
        Reset();
    }

    // Init recording to begin recording (fresh)
    public Recording(int updatesPerSecond) {
        Debug.Log("Setup new recording");
        m_updatePerSecond = updatesPerSecond;
        m_version = Defines.recordingVersion;
        m_data = new List<TickData>();
        // On the fresh empty list, this only resets the cursors and logs.
        Clear();
    }




    public MIMPlayerSettings settings;
    
    // Writing info
    [NonSerialized] int m_lastWrittenIndex;
    /// <summary>
    /// These hold the tick of the last successful write for each kind, and the last tick returned
    /// by a read.
    /// </summary>
    public long LastWrittenInput { get { return m_lastWrittenInput; } }
    public long LastWrittenProperty { get { return m_lastWrittenProperty; } }
    [NonSerialized] long m_lastWrittenInput;
    [NonSerialized] long m_lastWrittenProperty;

    // Reading info
    [NonSerialized] int m_lastReadIndex;
    public int LastReadIndex { get { return m_lastReadIndex; } }
    public long LastReadInput { get { return m_lastReadInput; } }
    public long LastReadProperty { get { return m_lastReadProperty; } }
    [NonSerialized] long m_lastReadInput;
    [NonSerialized] long m_lastReadProperty;

    /// <summary>
    /// Resets only the cursors; recorded ticks stay in place.
    /// </summary>
    public void Reset() {
        m_lastWrittenIndex = 0;
        m_lastWrittenInput = 0;
        m_lastWrittenProperty = 0;

        m_lastReadIndex = 0;
        m_lastReadInput = 0;
        m_lastReadProperty = 0;
    }

    // --------------------------------------------------------------
    // --------------------------------------------------------------
    // Add info
    // --------------------------------------------------------------
    // --------------------------------------------------------------
    public bool AddInput(long tick, InputData inputData) {
        if (m_data == null || inputData == null) return false;

        // If same tick as previous, add input to that tick. Otherwise create a "new" tick.
        if (m_lastWrittenIndex < m_data.Count && m_data.Count > 0) {
            if (m_data[m_lastWrittenIndex].tick == tick) {
                if (m_data[m_lastWrittenIndex].inputs.ContainsKey(inputData.inputName)) {
                    // Stores a copy, so later changes to the caller's object do not alter the
                    // recording.
                    m_data[m_lastWrittenIndex].inputs[inputData.inputName] = new InputData(inputData);
                    m_lastWrittenInput = tick;
                    return true;
                } else {
                    m_data[m_lastWrittenIndex].inputs.Add(inputData.inputName, new InputData(inputData));
                    m_lastWrittenInput = tick;
                    return true;
                }
            } else if (m_data[m_lastWrittenIndex].inputs.TryGetValue(inputData.inputName, out InputData prevdata)) {
                if (prevdata.Equals(inputData) && inputData.buttonState == false) {
                    // Ignore rewriting the same unpressed button
                    return false;
                }
            }
        }
        
        // A new entry holds only this input, even if other inputs were held unchanged.
        TickData tickData = new TickData(tick);
        tickData.inputs.Add(inputData.inputName, new InputData(inputData));
        m_data.Add(tickData);
        m_lastWrittenIndex = m_data.Count - 1;
        m_lastWrittenInput = tick;
        return true;
    }

    public bool AddProperty(long tick, PropertyData propertyData) {
        if (m_data == null || propertyData == null) return false;

        // If same tick as previous, add property to that tick. Otherwise create a "new" tick.
        if (m_lastWrittenIndex < m_data.Count && m_data.Count > 0) {
            if (m_data[m_lastWrittenIndex].tick == tick) {
                if (m_data[m_lastWrittenIndex].properties.ContainsKey(propertyData.name)) {
                    m_data[m_lastWrittenIndex].properties[propertyData.name] = new PropertyData(propertyData);
                    m_lastWrittenProperty = tick;
                    return true;
                } else {
                    m_data[m_lastWrittenIndex].properties.Add(propertyData.name, new PropertyData(propertyData));
                    m_lastWrittenProperty = tick;
                    return true;
                }
            } else if (m_data[m_lastWrittenIndex].properties.TryGetValue(propertyData.name, out PropertyData prevdata)) {
                // Unlike inputs, any property equal to the last written value is skipped.
                if (prevdata.Equals(propertyData)) {
                    return false;
                }
            }
        }

        TickData tickData = new TickData(tick);
        tickData.properties.Add(propertyData.name, new PropertyData(propertyData));
        m_data.Add(tickData);
        m_lastWrittenIndex = m_data.Count - 1;
        m_lastWrittenProperty = tick;
        return true;
    }



    // --------------------------------------------------------------
    // --------------------------------------------------------------
    // Get inputs from tick
    // --------------------------------------------------------------
    // --------------------------------------------------------------
    public Dictionary<string, InputData> GetInputs(long tick) {
        // With entries at ticks 3 and 7, GetInputs(3) returns entry 0 and GetInputs(5) returns
        // null without moving. GetInputs(7) then advances to entry 1. Repeating a tick returns the
        // same stored dictionary, not a copy. An entry made by AddProperty has an empty inputs
        // map, so its tick returns an empty dictionary rather than null.
        if (m_data == null || m_lastReadIndex >= m_data.Count) { return null; }

        if (m_data[m_lastReadIndex].tick == tick) {
            m_lastReadInput = tick;
            return m_data[m_lastReadIndex].inputs;
        } else {
            int nextIndex = m_lastReadIndex + 1;
            if (nextIndex < m_data.Count && m_data[nextIndex].tick == tick) {
                m_lastReadIndex = nextIndex;
                m_lastReadInput = tick;
                return m_data[m_lastReadIndex].inputs;
            }
        }
        return null;
    }

    /// <summary>
    /// Shares the read cursor with GetInputs. At the next entry, the cursor advances only if that
    /// entry holds the requested name, so a missing name returns null and leaves the cursor where
    /// it was.
    /// </summary>
    public string GetProperty(long tick, string name) {
        if (m_data == null || m_lastReadIndex >= m_data.Count) { return null; }
        
        if (m_data[m_lastReadIndex].tick == tick) {
            if (m_data[m_lastReadIndex].properties.TryGetValue(name, out PropertyData data)){
                m_lastReadProperty = tick;
                return data.property;
            }
            return null;
        } else {
            int nextIndex = m_lastReadIndex + 1;
            if (nextIndex < m_data.Count && m_data[nextIndex].tick == tick) {
                if (m_data[nextIndex].properties.TryGetValue(name, out PropertyData data)) {
                    m_lastReadIndex = nextIndex;
                    m_lastReadProperty = tick;
                    return data.property;
                }
            }
        }
        return null;
    }
}
