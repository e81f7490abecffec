/*
 * Relays pointer clicks on a GameObject to a delegate: Get returns the object's one listener,
 * adding it on first use, and OnPointerClick passes the object and event data to OnClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace QUAROBEX
{
    /// <summary>
    /// Click listener added to any object at runtime: Get(go).OnClick += handler.
    /// </summary>
    public class EventTriggerListener : MonoBehaviour, IPointerClickHandler
    {
        public delegate void VoidDelegate(GameObject go, PointerEventData eventData);
        public VoidDelegate OnClick;

        public static EventTriggerListener Get(GameObject go)
        {
            EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
            // Reusing the component keeps handlers from repeated Get calls together.
            if (listener == null) listener = go.AddComponent<EventTriggerListener>();
            return listener;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (OnClick != null) OnClick(gameObject, eventData);
        }
    }
}
