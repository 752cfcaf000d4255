/*
 * Tournament modal that, once started or constructed, registers each serialized PageScene with the
 * pagination, with ids 0, 1, 2 and so on in list order.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    public class TournamentsSceneRoot : ModalSceneRoot
    {
		[SerializeField]
		private Pagination _pagination;
		
		[SerializeField]
		private List<PageScene> _pages = new List<PageScene>();

		public void Start()
		{
			OnPostConstruct();
		}

		public override void OnPostConstruct()
		{
			base.OnPostConstruct();
			var pageNr = 0;
			foreach (var page in _pages)
			{
				page.Setup(_pagination, pageNr++);
				_pagination.AddPage(page.transform);
			}
		}
    }
}
