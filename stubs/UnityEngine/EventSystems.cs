// Stand-in of the Unity engine (headless): the EventSystem. Nothing is rendered, so nothing is hit by a
// raycast: the host (or a test) says which object is under the pointer (pointer_target), and Tap presses
// an object as a finger would (selection, then OnPointerDown).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class BaseEventData
    {
        readonly EventSystem event_system;
        public BaseEventData(EventSystem eventSystem) { event_system = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem system;

        // The last one enabled in a scene, else one of the stand-in's own, kept across scenes.
        public static EventSystem current
        {
            get
            {
                if (system == null)
                {
                    GameObject go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    system = go.AddComponent<EventSystem>();
                }
                return system;
            }
        }
        void OnEnable() { system = this; }

        // The host: the object under the pointer (null: nothing).
        public GameObject pointer_target;
        public GameObject currentSelectedGameObject { get; private set; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (pointer_target != null && pointer_target.activeInHierarchy)
                raycastResults.Add(new RaycastResult { gameObject = pointer_target });
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointer_target != null && pointer_target.activeInHierarchy;
        }

        // The host: a finger goes down on the target. The interactable widget it belongs to becomes the
        // selection (none if it has none), then the nearest object up its parents that handles
        // OnPointerDown gets it.
        public void Tap(GameObject target)
        {
            pointer_target = target;
            Selectable selectable = target.GetComponentInParent<Selectable>();
            currentSelectedGameObject = selectable != null && selectable.IsInteractable() ? selectable.gameObject : null;
            PointerEventData data = new PointerEventData(this) { position = RectTransformUtility.WorldToScreenPoint(null, target.transform.position) };
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                IPointerDownHandler[] handlers = t.gameObject.GetComponents<IPointerDownHandler>();
                if (handlers.Length == 0) continue;
                foreach (IPointerDownHandler handler in handlers)
                    if (!(handler is Behaviour b) || b.isActiveAndEnabled) handler.OnPointerDown(data);
                return;
            }
        }
    }
}
