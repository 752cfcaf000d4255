/*
 * Fills a TextMeshPro dropdown with the countries from the flags asset, sorted by localized
 * country name and shown with their flags, and maps between dropdown indices and country codes.
 * Awake builds the options, so Configure and GetSelectedCountryCode work only after it has run.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Alsanor.DiamondDash.Localization;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    [RequireComponent(typeof(TMP_Dropdown))]
    public class GlobalTournamentFlagsDropdown : MonoBehaviour
    {
        [SerializeField]
        private GlobalTournamentFlags _gtFlags;

        private TMP_Dropdown _dropdown;

        private List<GlobalTournamentFlags.Entry> _entriesForOptions;

        public void Configure(string initialCountryCode)
        {
            // The option index equals the entry index because the options are built from the same
            // sorted list.
            int value = _entriesForOptions.FindIndex(e => e.CountryCode == initialCountryCode);
            _dropdown.value = value;
        }

        public string GetSelectedCountryCode()
        {
            return _entriesForOptions[_dropdown.value].CountryCode;
        }

        // Use this for initialization
        private void Awake()
        {
            _dropdown = GetComponent<TMP_Dropdown>();
            SetFlags();
        }

        private void SetFlags()
        {
            // This is the asset's own list, so the sort below reorders the asset entries in place.
            _entriesForOptions = _gtFlags.Entries;

            _entriesForOptions.Sort((x,y) => CL.GetCountryName(x.CountryCode).CompareTo(CL.GetCountryName(y.CountryCode)) );
            
            var options = new List<TMP_Dropdown.OptionData>(_entriesForOptions.Count);

            for (int i = 0; i < _entriesForOptions.Count; i++)
            {
                var entry = _entriesForOptions[i];
                var text = CL.GetCountryName(entry.CountryCode);
                var image = entry.FlagSprite;
                var option = new TMP_Dropdown.OptionData(text, image);
                options.Add(option);
            }
            _dropdown.ClearOptions();
            _dropdown.AddOptions(options);
        }
    }
}
