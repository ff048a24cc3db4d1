// Engine stand-in: UnityEngine.EventSystems.UIBehaviour, the base of the UI components; written from its callers in src.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of every UI component. The engine calls the messages by name, so subclasses override these and call base.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>True while the component is enabled on an active object.</summary>
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
