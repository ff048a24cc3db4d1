/*
 * Sets UIManager.interactingWithUI to true while a pointer is held down on this UI element and
 * back to false when it is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterRotatorDisabler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public void OnPointerDown(PointerEventData data)
    {
        UIManager.interactingWithUI = true;
    }

    public void OnPointerUp(PointerEventData data)
    {
        UIManager.interactingWithUI = false;
    }
}
