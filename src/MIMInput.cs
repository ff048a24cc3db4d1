/*
 * Polls the first touch each frame into an InputData snapshot that other code reads through
 * Current. While the touch is held, Update records its position, adds to the hold time and latches
 * the first held position as the press start. On release, the hold time and start position are
 * cleared. Disabled mode, or a UI that blocks input, reports no press.
 */
using UnityEngine;

public class MIMInput : MonoBehaviour {

    #region Public input data

    // Public variables
    public InputSource source;
    public InputMode mode;

    // Public classes
    public class InputData {
        public bool leftMouseDown = false;
        public float mouseHoldTime = 0;
        public Vector3 mouseDownPosition = Vector3.zero;
        public Vector3 mousePosition = Vector3.zero;
    }

    public InputData Current {
        get {
            return current;
        }
    }

    public enum InputSource {
        Player1 = 0,
        Player2 = 1,
        Player3 = 2,
        Player4 = 3
    }

    public enum InputMode {
        Enabled,
        Disabled
    }

    #endregion


    #region Unity methods

    void Awake() {
        current = new InputData();
    }

    /// <summary>
    /// Replaces the snapshot, which clears hold time, start and current position.
    /// </summary>
    public void Reset() {
        current = new InputData();
    }

    void Update() {
        // The count is read once per frame, so GetMouseButton and GetMousePosition agree on
        // whether a touch exists.
        touchCount = Input.touchCount;

        current.leftMouseDown = GetMouseButton(0);
        if (current.leftMouseDown) {
            current.mousePosition = GetMousePosition();
            current.mouseHoldTime += Time.deltaTime;

            // A zero vector means no start position has been recorded yet, so only the first held
            // frame sets it.
            if (current.mouseDownPosition == Vector3.zero)
                current.mouseDownPosition = current.mousePosition;
        } else {
            current.mouseHoldTime = 0;
            current.mouseDownPosition = Vector3.zero;
        }
    }

    #endregion


    #region Private methods

    private Vector3 GetMousePosition() {
        if (mode == InputMode.Disabled)
            return Vector3.zero;

        Vector3 result = Vector3.zero;
        
        if (touchCount > 0) {
            result = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
        }

        return result;
    }

    private bool GetMouseButton(int index) {
        if (mode == InputMode.Disabled || UIManager.uiBlockingInput)
            return false;

        bool enabled = false;
        
        // With no touches the result stays false; Began, Moved and Stationary count as held, while
        // Ended and Canceled do not.
        if (touchCount > 0) {
            if (Input.GetTouch(index).phase == TouchPhase.Began ||
                Input.GetTouch(index).phase == TouchPhase.Moved ||
                Input.GetTouch(index).phase == TouchPhase.Stationary) {
                enabled = true;
            } else if (Input.GetTouch (index).phase == TouchPhase.Canceled ||
                       Input.GetTouch (index).phase == TouchPhase.Ended) {
                enabled = false;
            }
        }

        return enabled;
    }

    #endregion


    #region Private variables

    private InputData current;
    private int touchCount;

    #endregion
}
