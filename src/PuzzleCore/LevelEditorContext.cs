/*
 * Awake binds the editor view factory, registers its config and ensures an Engine exists, so the
 * editor created in Start sees them.
 */
using UnityEngine;

namespace PuzzleCore
{	
	public class LevelEditorContext : MonoBehaviour
	{
		[SerializeField] private LevelEditorViewConfig viewConfig;

		private void Awake()
		{
            Injector.Bind<ViewFactory, LevelEditorViewFactory>();
			Injector.Set(viewConfig);

            if (FindObjectOfType<Engine>() == null)
				Instantiate(Resources.Load<Engine>("Engine"));
		}

		private void Start()
		{
			Injector.Create<LevelEditor>().Init();
		}
	}
}
