/*
 * Offers portrait and landscape in a Unity dropdown with localized labels and reports the chosen
 * orientation through a callback. It uses the same index-to-value scheme as LanguagesDropdown.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Settings
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	[RequireComponent(typeof(Dropdown))]
	public class OrientationDropdown : MonoBehaviour
	{
		public enum Orientation
		{
			portrait,
			landscape
		}

		/// <summary>
		/// The order here defines the dropdown indices, and so which orientation each option index
		/// maps back to.
		/// </summary>
		public static List<Orientation>
		supportedOrientations = new List<Orientation>
		{
			Orientation.portrait,
			Orientation.landscape
		};
		private Dropdown _dropdown;

		private System.Action<Orientation> _onOrientationChanged;

		private readonly List<Orientation> _valueDropdownMapping =
			new List<Orientation>();

		public void Configure(Orientation initialOrientation,
					  System.Action<Orientation> onOrientationChanged)
		{
			_onOrientationChanged = onOrientationChanged;

			List<Orientation> Orientations = supportedOrientations;

			List<Dropdown.OptionData> options = new List<Dropdown.OptionData>(Orientations.Count);
			for (int i = 0; i < Orientations.Count; i++)
			{
				Orientation orientation = Orientations[i];
				_valueDropdownMapping.Add(orientation);

				// The enum name is used as the localization key, so "portrait" and "landscape"
				// need localized entries.
				string OrientationTextToUse = L.Format(orientation.ToString());

				Dropdown.OptionData option = new Dropdown.OptionData(OrientationTextToUse);
				options.Add(option);
			}

			_dropdown.ClearOptions();
			_dropdown.AddOptions(options);

			int initialOrientationDropdownIndex =
				supportedOrientations.FindIndex(l => l == initialOrientation);
			// An orientation absent from supportedOrientations leaves the current selection
			// unchanged.
			if (initialOrientationDropdownIndex >= 0)
			{
				_dropdown.value = initialOrientationDropdownIndex;
			}

			// Attached after the initial value is set, so the preselection does not fire the
			// callback.
			_dropdown.onValueChanged.AddListener(OnValueChanged);
		}

		private void OnValueChanged(int value)
		{
			_onOrientationChanged(_valueDropdownMapping[value]);
		}

		private void Awake()
		{
			_dropdown = GetComponent<Dropdown>();
		}
	}
}
