/*
 * Builds a form of editor controls at runtime by cloning serialized templates through Obj.Create,
 * parented to a given object or, by default, to baseContainer. Labelled variants wrap the control
 * in a horizontal group whose first child is the label. AddIntegerFieldsFromConfig uses reflection
 * to create an integer input per public int field and writes parsed values back into the config
 * object when editing ends. Clear detaches listeners from controls under baseContainer, including
 * inactive ones, before destroying its children, so callers can rebuild the form from scratch.
 */
using PuzzleCore;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore
{
    public class LevelEditorAdditionalConfigView : View
    {
        [SerializeField]
        VerticalLayoutGroup verticalGroupTemplate, verticalGroupWithLabelAndButtonTemplate;
        [SerializeField]
        HorizontalLayoutGroup horizontalLayoutGroup;
        [SerializeField]
        TMP_Dropdown dropdownTemplate, dropdownWithImageTemplate;
        [SerializeField]
        TMP_InputField inputFieldTemplate;
        [SerializeField]
        Button buttonTemplate;
        [SerializeField]
        Toggle toggleTemplate;
        [SerializeField]
        TextMeshProUGUI labelTemplate;
        [SerializeField]
        Image imageTemplate;
        [SerializeField]
        GameObject baseContainer;

        public VerticalLayoutGroup CreateVerticalGroup(GameObject parent = null, string label = null, bool removeButton = false)
        {
            // Either a label or a remove button selects the richer template, and its unwanted
            // parts are hidden. Example: label "Goals" with removeButton false shows the label and
            // hides the button; no label with removeButton true hides the label and keeps the
            // button.
            bool addLabelAndButton = label != null || removeButton;
            var source = addLabelAndButton ? verticalGroupWithLabelAndButtonTemplate : verticalGroupTemplate;
            // A null parent falls back to baseContainer, so Clear will later remove the group.
            var group = Obj.Create<VerticalLayoutGroup>(source, parent ?? baseContainer);
            if(addLabelAndButton)
            {
                if(label != null)
                {
                    group.GetComponentInChildren<TextMeshProUGUI>().text = label;
                }
                else
                {
                    group.GetComponentInChildren<TextMeshProUGUI>().gameObject.SetActive(false);
                }
                if(!removeButton)
                {
                    group.GetComponentInChildren<Button>().gameObject.SetActive(false);
                }
            }
            return group;
        }

        public HorizontalLayoutGroup CreateHorizontalGroup(string label = null, GameObject parent = null)
        {
            var group = Obj.Create<HorizontalLayoutGroup>(horizontalLayoutGroup, parent ?? baseContainer);
            if(label != null)
            {
                // The group is named after the label, and the label is created first so it comes
                // before any control added to the row afterwards.
                group.name = label;
                CreateLabel(group.gameObject, label);
            }
            return group;
        }

        public TMP_Dropdown CreateDropdown(GameObject parent, IEnumerable<string> options)
        {
            var dropdown = Obj.Create<TMP_Dropdown>(dropdownTemplate, parent);
            // Each string becomes one text-only option, so option indices follow the enumeration
            // order.
            dropdown.options = options.Select(o => new TMP_Dropdown.OptionData(o)).ToList();
            return dropdown;
        }

        public TMP_Dropdown CreateDropdownWithImages(GameObject parent, IEnumerable<TMP_Dropdown.OptionData> options)
        {
            var dropdown = Obj.Create<TMP_Dropdown>(dropdownWithImageTemplate, parent);
            dropdown.options = options.ToList();
            return dropdown;
        }

        public TMP_InputField CreateInputField(GameObject parent, string label = null, string value = null)
        {
            if(label != null)
            {
                // With a label, the field goes into a new labelled row under the given parent
                // instead of directly under it.
                parent = CreateHorizontalGroup(label, parent).gameObject;
            }
            var inputField = Obj.Create<TMP_InputField>(inputFieldTemplate, parent);
            // A null value keeps whatever text the template had.
            if(value != null)
            {
                inputField.text = value;
            }
            return inputField;
        }

        public Button CreateButton(GameObject parent, string label)
        {
            var button = Obj.Create<Button>(buttonTemplate, parent);
            button.GetComponentInChildren<TextMeshProUGUI>().text = label;
            return button;
        }

        public Toggle CreateToggle(GameObject parent, string label = null)
        {
            var toggle = Obj.Create<Toggle>(toggleTemplate, parent);
            if(label != null)
            {
                toggle.GetComponentInChildren<TextMeshProUGUI>().text = label;
            }
            return toggle;
        }

        public TextMeshProUGUI CreateLabel(GameObject parent, string labelText)
        {
            var label = Obj.Create<TextMeshProUGUI>(labelTemplate, parent);
            label.text = labelText;
            return label;
        }

        public Image CreateImage(GameObject parent, Sprite sprite)
        {
            var image = Obj.Create<Image>(imageTemplate, parent);
            image.sprite = sprite;
            return image;
        }

        public void Clear()
        {
            // Passing true includes inactive children, so hidden controls lose their listeners as
            // well.
            foreach(var dd in baseContainer.GetComponentsInChildren<TMP_Dropdown>(true))
            {
                RemoveAllListeners(dd.onValueChanged);
            }
            foreach(var ipf in baseContainer.GetComponentsInChildren<TMP_InputField>(true))
            {
                // All three input-field event lists that callers may use are emptied.
                RemoveAllListeners(ipf.onEndEdit, ipf.onSubmit, ipf.onValueChanged);
            }
            foreach(var btn in baseContainer.GetComponentsInChildren<Button>(true))
            {
                RemoveAllListeners(btn.onClick);
            }
            foreach(var tgl in baseContainer.GetComponentsInChildren<Toggle>(true))
            {
                RemoveAllListeners(tgl.onValueChanged);
            }
            Obj.DestroyChildren(baseContainer);
        }

        private void RemoveAllListeners(params UnityEngine.Events.UnityEventBase[] events)
        {
            foreach(var evt in events)
            {
                evt.RemoveAllListeners();
            }
        }

        public void AddIntegerFieldsFromConfig(object config, VerticalLayoutGroup verticalLayoutGroup)
        {
            // Only public instance fields are read, in the order reflection returns them.
            FieldInfo[] fields = config.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            for(int i = 0; i < fields.Length; i++)
            {
                var field = fields[i];
                // The loop ends at the first field that is not an int, so inputs are made only for
                // int fields that come before any field of another type.
                if(field.FieldType != typeof(int))
                {
                    return;
                }
                // The row label is the field name and the text is its current value; e.g. a field
                // moves holding 20 gives a row "moves" showing "20".
                var input = CreateInputField(verticalLayoutGroup.gameObject, field.Name, field.GetValue(config).ToString());
                input.characterValidation = TMP_InputField.CharacterValidation.Integer;
                // field is declared inside the loop, so each listener writes its own field; text
                // that does not parse as an int leaves the config unchanged.
                input.onEndEdit.AddListener(value => {
                    int parsed;
                    if(int.TryParse(value, out parsed))
                    {
                        field.SetValue(config, parsed);
                    }
                });
            }
        }
    }
}
