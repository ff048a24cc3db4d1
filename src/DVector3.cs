using System;

/// <summary>
/// A three-component vector of doubles, for positions recorded with more precision than a float
/// vector holds (Recording.PropertyData.position).
/// </summary>
[Serializable]
public struct DVector3
{
    public double x;
    public double y;
    public double z;
}
