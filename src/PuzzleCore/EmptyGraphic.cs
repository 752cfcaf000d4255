using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore {
	/// <summary>
	/// A graphic with no render output, 
	/// useful for Effects that affects graphics but need no render itself.
	/// </summary>
	public class EmptyGraphic : Graphic {

		public override void SetMaterialDirty() {
			
		}

		public override void SetVerticesDirty() {
			
		}

		/// <summary>
		/// Emitting no vertices draws nothing while still providing a Graphic for effects to
		/// target.
		/// </summary>
		protected override void OnPopulateMesh( VertexHelper vh ) {
			vh.Clear();
		}
	}
}
