// Engine stand-in: UnityEngine.EventSystems.BaseEventData and PointerEventData, written from their callers in src.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>The data of one pointer (touch or mouse) event, handed to the pointer handlers.</summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; } = -1;

        /// <summary>Screen position of the pointer, in pixels.</summary>
        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public Vector2 pressPosition { get; set; }

        public int clickCount { get; set; }

        public InputButton button { get; set; } = InputButton.Left;
    }
}
