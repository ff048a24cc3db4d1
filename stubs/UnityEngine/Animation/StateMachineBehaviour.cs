// Engine stand-in: UnityEngine.StateMachineBehaviour, written from its callers in src (EmoteStateMachineBase derives from it).
namespace UnityEngine
{
    /// <summary>A script attached to an animator state. The stand-in runs no state machines, so none is ever called.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
    }
}
