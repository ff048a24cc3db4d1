namespace UnityEngine.UI
{
    /// <summary>
    /// The base for all UI graphic components that we create.
    /// </summary>
    public class UIBaseGraphic : MaskableGraphic
    {
    }
}
