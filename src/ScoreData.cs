/*
 * Links a score type to a set of message strings and a display colour.
 */
using UnityEngine;

public class ScoreData : ScriptableObject
{
    public ScoreManager.ScoreType type;

    public string[] messages;
    /// <summary>
    /// White unless set in the Inspector.
    /// </summary>
    public Color color = Color.white;
}
