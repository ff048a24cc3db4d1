// DOTween replacement: DG.Tweening.Core getter and setter delegates used by DOTween.To.
namespace DG.Tweening.Core
{
    /// <summary>Reads the current value a tween animates.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes the value a tween computed.</summary>
    public delegate void DOSetter<in T>(T pNewValue);
}
