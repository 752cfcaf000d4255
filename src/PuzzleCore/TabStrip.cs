/*
 * Turns each child of the tab container into a tab with a button labelled by the child's name,
 * then removes the button template. Only one tab is visible at a time, and the first one is shown
 * at start.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore
{
    public class TabStrip : MonoBehaviour
    {
        [SerializeField]	private Button tabButtonTemplate;
        [SerializeField]	private Transform tabContainer;
        
        private Button[] tabButtons;
        private Transform[] tabs;
        
        private void Start ()
        {
            tabs = Enumerable.Range(0, tabContainer.childCount).Select(i => tabContainer.GetChild(i)).ToArray();

            tabButtons = tabs.Select((t, i) =>
            {
                var newButton = Obj.Create(tabButtonTemplate, gameObject);
                newButton.GetComponentInChildren<TextMeshProUGUI>().text = t.name;
                // The index i comes from the Select call, so each button opens its own tab.
                newButton.onClick.AddListener(() => ActivateTab(i));
                return newButton;
            }).ToArray();
            
            Obj.Destroy(tabButtonTemplate);

            ActivateTab(0);
        }

        private void ActivateTab(int tabIndex)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].gameObject.SetActive(i == tabIndex);
                // Disabling the active tab's button component keeps it from being clicked again;
                // the buttons and tabs share indices because they are built from the same array.
                tabButtons[i].enabled = i != tabIndex;
            }
        }
    }
}
