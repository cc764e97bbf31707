/*
 * Raises OnPress as soon as a pointer goes down on this object, without waiting for release as a
 * Button click does.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PressHandler : MonoBehaviour, IPointerDownHandler
{
    [System.Serializable]
    public class ButtonPressEvent : UnityEvent {}
    public ButtonPressEvent OnPress = new ButtonPressEvent();

    public void OnPointerDown(PointerEventData eventData)
    {
        OnPress.Invoke();
    }
}
