// Stand-in for the engine's UI event system (UnityEngine.EventSystems): the selection, the event data and the handler interfaces; PointerInjector is this stand-in's own entry for the host to raise pointer events (there is no input module here).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public enum MoveDirection
	{
		Left = 0,
		Up = 1,
		Right = 2,
		Down = 3,
		None = 4,
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }

		public virtual bool IsActive()
		{
			return enabled && gameObject != null && gameObject.activeInHierarchy;
		}
	}

	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		public GameObject selectedObject
		{
			get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
			set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class AxisEventData : BaseEventData
	{
		public MoveDirection moveDir { get; set; }

		public AxisEventData(EventSystem eventSystem) : base(eventSystem)
		{
			moveDir = MoveDirection.None;
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2,
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public InputButton button { get; set; }
		public bool eligibleForClick { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
	}

	// Sends an event to the first object, from the target up through its parents, that has a handler of the
	// kind (all of that object's handlers get it), as the engine's ExecuteEvents.ExecuteHierarchy does.
	internal static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in target.GetComponents<Component>())
			{
				if (c is T && (!(c is Behaviour) || ((Behaviour)c).enabled))
				{
					functor((T)(object)c, eventData);
					any = true;
				}
			}
			return any;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
			{
				if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
			}
			return null;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
			{
				foreach (Component c in t.gameObject.GetComponents<Component>())
				{
					if (c is T && (!(c is Behaviour) || ((Behaviour)c).enabled)) return t.gameObject;
				}
			}
			return null;
		}
	}

	// Keeps the selected object; selecting sends OnDeselect to the old one and OnSelect to the new one.
	public class EventSystem : UIBehaviour
	{
		static EventSystem s_Current;
		GameObject m_Selected;
		bool m_Selecting;

		// The last event system enabled (or, once that is gone, any active one).
		public static EventSystem current
		{
			get
			{
				if (s_Current != null && s_Current.IsActive()) return s_Current;
				foreach (Component c in EngineLoop.AllComponents)
				{
					EventSystem es = c as EventSystem;
					if (es != null && es.IsActive()) return es;
				}
				return null;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_Current = this;
		}

		public GameObject currentSelectedGameObject { get { return m_Selected; } }

		public bool alreadySelecting { get { return m_Selecting; } }

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_Selecting)
			{
				Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
				return;
			}
			m_Selecting = true;
			try
			{
				if (selected == m_Selected) return;
				ExecuteEvents.Execute<IDeselectHandler>(m_Selected, pointer, (h, e) => h.OnDeselect(e));
				m_Selected = selected;
				ExecuteEvents.Execute<ISelectHandler>(m_Selected, pointer, (h, e) => h.OnSelect(e));
			}
			finally
			{
				m_Selecting = false;
			}
		}
	}

	// The host's way in (no input module exists here): raise pointer events on an object as a touch on it
	// would, and move/submit on the selected object as the keys would. Each event goes to the first object,
	// from the given one up through its parents, that handles it.
	public static class PointerInjector
	{
		static PointerEventData s_Press;

		static PointerEventData NewPointer(GameObject target)
		{
			PointerEventData e = new PointerEventData(EventSystem.current);
			e.button = PointerEventData.InputButton.Left;
			e.pointerEnter = target;
			Camera cam = Camera.main;
			if (cam != null && target != null)
			{
				Vector3 p = cam.WorldToScreenPoint(target.transform.position);
				e.position = new Vector2(p.x, p.y);
			}
			e.pressPosition = e.position;
			return e;
		}

		// Press on the object. Returns the object that handled it (null if none).
		public static GameObject Down(GameObject target)
		{
			s_Press = NewPointer(target);
			s_Press.eligibleForClick = true;
			GameObject handler = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, s_Press, (h, e) => h.OnPointerDown((PointerEventData)e));
			s_Press.pointerPress = handler ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			return handler;
		}

		// Release over the object: OnPointerUp goes to the object pressed by Down (or to this one if there was
		// no press); OnPointerClick follows when the release is over the pressed object.
		public static GameObject Up(GameObject target)
		{
			PointerEventData e = s_Press ?? NewPointer(target);
			s_Press = null;
			GameObject pressed = e.pointerPress ?? target;
			e.pointerEnter = target;
			GameObject handler = ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>(pressed, e, (h, d) => h.OnPointerUp((PointerEventData)d));
			GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			if (e.eligibleForClick && clickHandler != null && clickHandler == ExecuteEvents.GetEventHandler<IPointerClickHandler>(pressed))
			{
				ExecuteEvents.Execute<IPointerClickHandler>(clickHandler, e, (h, d) => h.OnPointerClick((PointerEventData)d));
			}
			e.eligibleForClick = false;
			e.pointerPress = null;
			return handler;
		}

		// A tap: Down then Up on the same object.
		public static void Click(GameObject target)
		{
			Down(target);
			Up(target);
		}
	}
}
