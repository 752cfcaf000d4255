// Stand-in for UnityEngine.UI's controls (Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, Dropdown, InputField): plain holders of their values; their UnityEvents invoke the listeners when the value changes or a host clicks.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		private Image _image;

		public bool interactable { get; set; } = true;

		/// <summary>The Image the control shows; unset, the Image on the control's own GameObject.</summary>
		public Image image { get { return _image != null ? _image : GetComponent<Image>(); } set { _image = value; } }

		/// <summary>Interactable unless this or a CanvasGroup above it says otherwise, as in Unity.</summary>
		public virtual bool IsInteractable()
		{
			if (!interactable) return false;
			foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>())
			{
				if (group.enabled && !group.interactable) return false;
				if (group.enabled && group.ignoreParentGroups) break;
			}
			return true;
		}

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		internal override void ResetForCopy()
		{
			base.ResetForCopy();
			onClick = new ButtonClickedEvent();
		}

		/// <summary>A click: invokes onClick when the button is active and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// eventData is not read, so any pointer button clicks; Unity's Button reacts only to
			// the left button.
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		private bool _isOn;

		/// <summary>
		/// Stored only: turning this toggle on leaves the group's other toggles on, unlike Unity,
		/// where the group switches them off.
		/// </summary>
		public ToggleGroup group { get; set; }

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value) return;
				_isOn = value;
				onValueChanged.Invoke(value);
			}
		}

		internal override void ResetForCopy()
		{
			base.ResetForCopy();
			onValueChanged = new ToggleEvent();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// As with Button, any pointer button toggles here; Unity's Toggle takes only the left
			// button.
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		private float _value;
		private float _minValue;
		private float _maxValue = 1f;

		public float minValue { get { return _minValue; } set { _minValue = value; this.value = _value; } }

		public float maxValue { get { return _maxValue; } set { _maxValue = value; this.value = _value; } }

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public float value
		{
			get { return _value; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (_value == v) return;
				_value = v;
				onValueChanged.Invoke(v);
			}
		}

		internal override void ResetForCopy()
		{
			base.ResetForCopy();
			onValueChanged = new SliderEvent();
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		private float _value;

		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

		public float value
		{
			get { return _value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (_value == v) return;
				_value = v;
				onValueChanged.Invoke(v);
			}
		}

		internal override void ResetForCopy()
		{
			base.ResetForCopy();
			onValueChanged = new ScrollEvent();
		}
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public OptionData() { }

			public OptionData(string text) { this.text = text; }

			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }

			public string text { get; set; }

			public Sprite image { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		private int _value;

		public List<OptionData> options { get; set; } = new List<OptionData>();

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		public int value
		{
			get { return _value; }
			set
			{
				if (value == _value || options.Count == 0) return;
				int v = Mathf.Clamp(value, 0, options.Count - 1);
				_value = v;
				onValueChanged.Invoke(v);
			}
		}

		internal override void ResetForCopy()
		{
			base.ResetForCopy();
			options = new List<OptionData>(options);
			onValueChanged = new DropdownEvent();
		}

		public void AddOptions(List<OptionData> options) { this.options.AddRange(options); }

		public void ClearOptions()
		{
			options.Clear();
			_value = 0;
		}

		/// <summary>
		/// Does nothing here; Unity's Dropdown writes the chosen option into its caption text and
		/// image.
		/// </summary>
		public void RefreshShownValue() { }
	}

	public class InputField : Selectable
	{
		/// <summary>
		/// A plain value: setting it raises no event, while Unity's InputField invokes
		/// onValueChanged when the text changes.
		/// </summary>
		public string text { get; set; } = "";
	}
}
