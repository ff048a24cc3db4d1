/*
 * PlayerInput is a per-frame snapshot of one player's controls. InputController fills it on each
 * Update from the first touch and from Input Manager axes and buttons whose names begin with the
 * InputSource name. SetInput records which kind of input was used most recently. inputEnabledEvent
 * sets isEnabled; while it is false, Update returns at once and the snapshot keeps its last
 * values.
 */
using UnityEngine;

namespace Lorviro {
    // --------------------------------------------------------------
    // --------------------------------------------------------------

    public class PlayerInput {
        public Vector3 leftStick;
        public Vector3 rightStick;
        public float leftTrigger;
        public float rightTrigger;
        public bool leftBumper;
        public bool rightBumper;
        public bool faceUp;
        public bool faceDown;
        public bool faceLeft;
        public bool faceRight;
        public bool dpadUp;
        public bool dpadLeft;
        public bool dpadRight;
        public bool dpadDown;
        public Vector3 mouseInput;
        public Vector3 mouseDownPosition;
        public Vector3 mousePosition;
        public bool leftMouseDown;
        public bool rightMouseDown;
        public bool middleMouseDown;
        /// <summary>
        /// Both timers hold unscaled seconds held so far and are reset to 0 on the first frame
        /// after release.
        /// </summary>
        public float faceDownTime;
        public float mouseHoldTime;

        /// <summary>
        /// Starts as Unknown and changes only through SetInput.
        /// </summary>
        public InputController.InputType type = InputController.InputType.Unknown;
    }

    // --------------------------------------------------------------
    // --------------------------------------------------------------

    public class InputController: MonoBehaviour {
        /// <summary>
        /// When true, SetInput ignores every requested type change.
        /// </summary>
        public bool lockInputType = false;

        public PlayerInput current;
        public InputSource inputSource;
        public InputType inputType;

        public bool isEnabled = true;

        // --------------------------------------------------------------
        // --------------------------------------------------------------

        public enum InputType {
            Unknown,
            Gamepad,
            Mouse,
            Touch
        }

        // --------------------------------------------------------------
        // --------------------------------------------------------------

        public enum InputSource {
            Player1,
            Player2,
            Player3,
            Player4,
            Player5,
            Player6,
            Player7,
            Player8
        }

        // --------------------------------------------------------------
        // --------------------------------------------------------------

        private void OnEnable() {
            InputEvents.inputEnabledEvent += OnInputEnabled;
        }

        private void OnDisable() {
            InputEvents.inputEnabledEvent -= OnInputEnabled;
        }

        private void Awake() {
            current = new PlayerInput();
        }

        private void OnInputEnabled(bool enabled) {
            isEnabled = enabled;
        }

        private void Update() {
            if (!isEnabled) return;

            // Only touch 0 is read. Began sets leftMouseDown and Ended or Canceled clears it,
            // while Moved and Stationary keep the previous value. With no touches, leftMouseDown
            // is forced false.
            if (Input.touchCount > 0) {
                current.mousePosition = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 1);

                if (Input.GetTouch(0).phase == TouchPhase.Began) {
                    current.leftMouseDown = true;
                } else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled) {
                    current.leftMouseDown = false;
                }
                SetInput(InputType.Touch);
            } else {
                current.leftMouseDown = false;
            }

            if (current.leftMouseDown) {
                current.mouseHoldTime += Time.unscaledDeltaTime;
                // Vector3.zero serves as the "not captured" marker. Touch positions carry z = 1,
                // so a captured position can never equal it.
                if (current.mouseDownPosition == Vector3.zero) {
                    current.mouseDownPosition = current.mousePosition;
                }
                // Runs after the Touch call above, so a held touch ends the frame as Touch.
                SetInput(InputType.Touch);
            } else {
                current.mouseHoldTime = 0;
                if (current.mouseDownPosition != Vector3.zero) {
                    current.mouseDownPosition = Vector3.zero;
                }
            }

            // Axis names are the enum name plus a suffix; Player1 reads "Player1LSHorizontal".
            // Each such name must be defined in the Input Manager.
            current.leftStick = new Vector3 (Input.GetAxisRaw(inputSource + "LSHorizontal"), Input.GetAxisRaw(inputSource + "LSVertical"), 0);
            current.rightStick = new Vector3 (Input.GetAxisRaw(inputSource + "RSHorizontal"), Input.GetAxisRaw(inputSource + "RSVertical"), 0);

            // Of the trigger and face-button fields, this method writes only rightTrigger,
            // faceDown and faceLeft.
            current.rightTrigger = Input.GetAxisRaw (inputSource + "RT");
            
            current.faceDown = Input.GetButton (inputSource + "FaceDown");
            current.faceLeft = Input.GetButton(inputSource + "FaceLeft");
            // Runs after the touch logic, so a frame with both a held touch and FaceDown ends as
            // Gamepad.
            if (current.faceDown) {
                current.faceDownTime += Time.unscaledDeltaTime;
                SetInput(InputType.Gamepad);
            } else {
                current.faceDownTime = 0;
            }
        }

        /// <summary>
        /// Returns early when locked or unchanged, so the log line prints only on a real switch.
        /// </summary>
        public void SetInput(InputType type) {
            if (lockInputType == true || type == current.type) return;
            current.type = type;
            Debug.Log("<color=white>InputController: Switching to " + current.type.ToString() + " input</color>");
        }
    }
}
