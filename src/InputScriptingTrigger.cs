/*
 * Polls Unity input every frame while the trigger is enabled and calls the parameterless Trigger
 * when the selected input fires. The selected input is a left mouse button press, a configured
 * key, or any key.
 */
using UnityEngine;

public class InputScriptingTrigger : ScriptingTrigger
{
    public Type type = Type.MouseOrTouch;

    public KeyCode keyCode = KeyCode.Space;

    void Update()
    {
        if (Enabled)
        {
            switch (type)
            {
                case Type.MouseOrTouch:
                    // GetMouseButtonDown is true only in the frame the press begins, so holding
                    // the button fires once, not every frame.
                    if (Input.GetMouseButtonDown(0))
                    {
                        Trigger();
                    }
                    break;
                case Type.Keyboard:
                    if (Input.GetKeyDown(keyCode))
                    {
                        Trigger();
                    }
                    break;
                // anyKeyDown also counts mouse buttons, so this mode fires on clicks as well as
                // key presses.
                case Type.Any:
                    if (Input.anyKeyDown)
                    {
                        Trigger();
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public enum Type
    {
        MouseOrTouch, Keyboard, Any
    }
}
