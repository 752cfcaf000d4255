// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem (current, selection), input modules, event data and the pointer/drag handler interfaces. Nothing reads input; a host calls the handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }

		protected virtual void OnEnable() { }

		protected virtual void Start() { }

		protected virtual void OnDisable() { }

		protected virtual void OnDestroy() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> Systems = new List<EventSystem>();

		public static EventSystem current { get { return Systems.Count > 0 ? Systems[0] : null; } }

		public int pixelDragThreshold { get; set; } = 10;

		public bool sendNavigationEvents { get; set; } = true;

		public GameObject currentSelectedGameObject { get; private set; }

		/// <summary>
		/// Only stores the object; Unity's EventSystem also sends deselect and select events to the
		/// old and the new selection.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

		protected override void OnEnable()
		{
			base.OnEnable();
			Systems.Add(this);
		}

		protected override void OnDisable()
		{
			Systems.Remove(this);
			base.OnDisable();
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		public virtual void DeactivateModule() { }
	}

	public class StandaloneInputModule : BaseInputModule
	{
		public bool forceModuleActive { get; set; }
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is dropped, whereas Unity keeps it for the data's input module
		/// and selection properties.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public int pointerId { get; set; } = -1;

		public Vector2 position { get; set; }
	}

	public interface IEventSystemHandler { }

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}
}
