// Library stand-in: MenuBase of the Facebook SDK for Unity examples (Facebook.Unity.Example), written from its caller src/Facebook/Unity/Example/Pay.cs.
using UnityEngine;

namespace Facebook.Unity.Example
{
    /// <summary>
    /// Base of the SDK's example menus. The stand-in has no on-screen GUI: buttons are never
    /// pressed and text fields keep their text; results are printed and kept in LastResponse.
    /// </summary>
    public abstract class MenuBase : MonoBehaviour
    {
        /// <summary>Text of the last result handled.</summary>
        protected string LastResponse { get; set; }

        /// <summary>Draws the menu's controls.</summary>
        protected abstract void GetGui();

        /// <summary>A button; false, since nothing can press it.</summary>
        protected bool Button(string label)
        {
            return false;
        }

        /// <summary>A labelled text field; <paramref name="text"/> stays as it is.</summary>
        protected void LabelAndTextField(string label, ref string text)
        {
        }

        /// <summary>Shows an SDK call's result.</summary>
        protected void HandleResult(IResult result)
        {
            if (result == null)
            {
                LastResponse = "Null response";
            }
            else if (result.Cancelled)
            {
                LastResponse = "Cancelled response: " + result.RawResult;
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                LastResponse = "Error response: " + result.Error;
            }
            else
            {
                LastResponse = "Success response: " + result.RawResult;
            }
            Debug.Log(LastResponse);
        }
    }
}
