using UnityEngine;

/// <summary>
/// Marks an enum field as a set of flags, so the inspector lets several values be picked at once.
/// It has no effect at run time.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
}
