// Stand-in for TMPro (TextMesh Pro): text labels, font assets, dropdown and input field as plain holders of the values the code sets; their UnityEvents invoke the listeners.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Top = 258,
	}

	public abstract class TMP_Asset : ScriptableObject
	{
	}

	public class TMP_FontAsset : TMP_Asset
	{
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		private Material _fontSharedMaterial;
		private TMP_FontAsset _font;

		public virtual string text { get; set; } = "";

		// A scene's label holds its font asset.
		public TMP_FontAsset font { get { return _font ?? (_font = ScriptableObject.CreateInstance<TMP_FontAsset>()); } set { _font = value; } }

		public virtual Material fontSharedMaterial { get { return _fontSharedMaterial ?? (_fontSharedMaterial = new Material()); } set { _fontSharedMaterial = value; } }

		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

		/// <summary>
		/// Does nothing here; TextMesh Pro regenerates the text's mesh and layout data at once.
		/// </summary>
		public virtual void ForceMeshUpdate() { }
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
	}

	public class TMP_Dropdown : Selectable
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

		/// <summary>
		/// Always false here, as this stub never opens the option list; TextMesh Pro's dropdown
		/// reports true while the list is shown.
		/// </summary>
		public bool IsExpanded { get { return false; } }

		public int value
		{
			get { return _value; }
			set
			{
				if (value == _value || options.Count == 0) return;
				_value = Mathf.Clamp(value, 0, options.Count - 1);
				onValueChanged.Invoke(_value);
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
		/// Does nothing here; TextMesh Pro's dropdown writes the chosen option's text and image
		/// into its caption.
		/// </summary>
		public void RefreshShownValue() { }
	}

	public class TMP_InputField : Selectable
	{
		public enum CharacterValidation { None, Digit, Integer }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[Serializable]
		public class SelectionEvent : UnityEvent<string> { }

		private string _text = "";

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		public SubmitEvent onSubmit { get; set; } = new SubmitEvent();

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public SelectionEvent onSelect { get; set; } = new SelectionEvent();

		public SelectionEvent onDeselect { get; set; } = new SelectionEvent();

		public CharacterValidation characterValidation { get; set; }

		public string text
		{
			get { return _text; }
			set
			{
				string v = value ?? "";
				if (_text == v) return;
				_text = v;
				onValueChanged.Invoke(v);
			}
		}

		internal override void ResetForCopy()
		{
			base.ResetForCopy();
			onEndEdit = new SubmitEvent();
			onSubmit = new SubmitEvent();
			onValueChanged = new OnChangeEvent();
			onSelect = new SelectionEvent();
			onDeselect = new SelectionEvent();
		}
	}
}
