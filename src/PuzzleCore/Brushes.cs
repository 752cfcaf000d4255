/*
 * Builds the level editor's brush group buttons and lets letter keys cycle the active brush group.
 * Init must run first: it injects dependencies, puts the clear brush group at the front of the
 * list, and raises an event with the list before creating one button per group. Each button and
 * each matching key press hands its group to the shared BrushGroupPanel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleCore
{
	public class Brushes : MonoBehaviour
	{
		[SerializeField] private BrushGroupPanel brushGroupPanel;
		[SerializeField] private BrushGroupButton template;

		[Inject] private LevelEditorViewConfig viewConfig;
		[Inject] private Events events;

		public List<BrushGroup> brushGroups = new List<BrushGroup>();

		public void Init()
		{
			Injector.Inject(this);

			brushGroups.Add(new BrushGroup("Clear BrushGroup", viewConfig.clearBrushSprite, new ClearBrush(viewConfig.clearBrushSprite)));
			// The list itself is passed to the event, so any groups added to it there also get
			// buttons in the loop below.
			events.LevelEditorInitBrushes(brushGroups);

			foreach (var bg in brushGroups)
			{
				var btn = Obj.Create(template, template.transform.parent.gameObject);
				btn.Show(bg, SetActiveBrushGroup);
			}
			
		}

		private void SetActiveBrushGroup(BrushGroup selected)
		{
			brushGroupPanel.SetBrushGroup(selected);
		}

		private void Update()
		{
			if (InputMode.TextEditMode)
				return;
			
			var pressedKey = TryGetLetter();
			if (pressedKey == null)
				return;

			var BrushGroupsThatStartWithPressed = brushGroups.Where(bg => bg.name.StartsWith(pressedKey, System.StringComparison.OrdinalIgnoreCase)).ToList();
			var loopAround = BrushGroupsThatStartWithPressed.Count;
			if (loopAround > 0)
			{
				var startOffset = 0;
				if (brushGroupPanel.brushGroup != null)
				{
					if (brushGroupPanel.brushGroup.name.StartsWith(pressedKey, System.StringComparison.OrdinalIgnoreCase))
						startOffset = (BrushGroupsThatStartWithPressed.FindIndex(bg => bg == brushGroupPanel.brushGroup)) + 1;
				}
				var probeForBrushGroup = BrushGroupsThatStartWithPressed[startOffset % loopAround];
				brushGroupPanel.SetBrushGroup(probeForBrushGroup);				
			}
		}
		
		private string TryGetLetter()
		{
			for (int letter = 'a'; letter <= 'z'; letter++)
			{
				// Unity's KeyCode values for letters equal the lowercase ASCII codes, so the cast
				// maps 'a' to KeyCode.A. The first released letter in alphabetical order wins.
				if (Input.GetKeyUp((KeyCode) letter))
				{
					return new string((char)letter, 1);
				}
			}
			
			return null;
		}
	}
	
	public class BrushGroupButton : MonoBehaviour
	{
		public UnityEngine.UI.Button button;
		public UnityEngine.UI.Image image;
		
		public void Show(BrushGroup brushGroup, System.Action<BrushGroup> setActiveBrushGroup)
		{
			name = $"{brushGroup.name} Button";
			// Each call to Show adds another listener, so a button should be shown only once.
			button.onClick.AddListener(() => setActiveBrushGroup(brushGroup));
			image.sprite = brushGroup.sprite;
			
			gameObject.SetActive(true);
		}
	}
}
