// Stand-in for Unity's UI, EventSystems, Events and AI types (not Unity's own code): state only
// (text, colour, sprite, interactable); Button.onClick and the pointer handlers are called by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Any pointer click invokes onClick while the button is interactable. Unity's Button ignores
	/// clicks that are not from the left button, and this stub's PointerEventData has no button
	/// field at all.
	/// </summary>
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveListener(UnityAction call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke(T0 arg) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
	}
	public class BaseEventData { public BaseEventData(EventSystem es) { } }
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem es) : base(es) { }
		public Vector2 position;
	}
	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}
	public class MaskableGraphic : Graphic { }
	public class Text : MaskableGraphic
	{
		string value = "";
		public string text { get => value; set => this.value = value ?? ""; }
		public int fontSize = 14;
		public TextAnchor alignment;
	}
	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler
	{
		public bool interactable = true;
		public bool IsInteractable() => interactable && isActiveAndEnabled;
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float v;
		public float minValue = 0f, maxValue = 1f;
		public SliderEvent onValueChanged = new SliderEvent();
		public float value { get => v; set { float n = Mathf.Clamp(value, minValue, maxValue); if (n != v) { v = n; onValueChanged.Invoke(v); } } }
	}

	public class InputField : Selectable
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		string value = "";
		public int characterLimit;
		public Text textComponent;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public string text
		{
			get => value;
			set
			{
				string n = value ?? "";
				if (characterLimit > 0 && n.Length > characterLimit) n = n.Substring(0, characterLimit);
				if (n == this.value) return;
				this.value = n;
				if (textComponent != null) textComponent.text = n;
				onValueChanged.Invoke(n);
			}
		}
		/// <summary>Set by the host while the player is typing in this field.</summary>
		public bool isFocused { get; set; }
	}
}

namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public Vector3 destination { get; set; }
		/// <summary>
		/// Reports only whether the component is enabled. Unity's agent instead reports whether it
		/// is placed on a baked navmesh.
		/// </summary>
		public bool isOnNavMesh => enabled;
		/// <summary>
		/// Only stores the target and returns true. Unity's agent plans a path and moves along it
		/// each frame, but nothing here moves the object.
		/// </summary>
		public bool SetDestination(Vector3 target) { destination = target; return true; }
		public bool Warp(Vector3 p) { transform.position = p; return true; }
	}
}
