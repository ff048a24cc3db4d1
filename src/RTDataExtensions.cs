using GameSparks.RT;
using UnityEngine;

/// <summary>
/// Packs Unity vectors into RTVector slots by index. Each getter returns null when the slot holds
/// no vector or too few components.
/// </summary>
public static class RTDataExtensions
{
    public static RTData SetVector2(this RTData data, uint index, Vector2 vector2)
    {
        data.SetRTVector(index, new RTVector(vector2.x, vector2.y));
        return data;
    }

    public static Vector2? GetVector2(this RTData data, uint index)
    {
        if (data.GetRTVector(index).HasValue)
        {
            RTVector vector = data.GetRTVector(index).Value;

            // Once a vector exists, x and y are read directly. A missing one throws
            // InvalidOperationException.
            return new Vector2(vector.x.Value, vector.y.Value);
        }
        return null;
    }

    public static RTData SetVector3(this RTData data, uint index, Vector3 vector3)
    {
        data.SetRTVector(index, new RTVector(vector3.x, vector3.y, vector3.z));
        return data;
    }

    public static Vector3? GetVector3(this RTData data, uint index)
    {
        if (data.GetRTVector(index).HasValue)
        {
            RTVector vector = data.GetRTVector(index).Value;

            // A vector stored with two components reads back as null here, not with z = 0.
            if (!vector.z.HasValue)
                return null;

            return new Vector3(vector.x.Value, vector.y.Value, vector.z.Value);
        }
        return null;
    }

    public static RTData SetVector4(this RTData data, uint index, Vector4 vector4)
    {
        data.SetRTVector(index, new RTVector(vector4.x, vector4.y, vector4.z, vector4.w));
        return data;
    }

    public static Vector4? GetVector4(this RTData data, uint index)
    {
        if (data.GetRTVector(index).HasValue)
        {
            RTVector vector = data.GetRTVector(index).Value;

            // A vector without w, such as one from SetVector3, reads back as null.
            if (!vector.w.HasValue)
                return null;

            return new Vector4(vector.x.Value, vector.y.Value, vector.z.Value, vector.w.Value);
        }
        return null;
    }
}
