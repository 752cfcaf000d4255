using System;
using UnityEngine;

namespace Alsanor.Legal
{
    /// <summary>
    /// Sits on a terms text; a tapped link raises LinkHandler with the link's id. The event is
    /// static, so listeners must remove themselves.
    /// </summary>
    public class TextMeshProLinkHandler : MonoBehaviour
    {
        public static event Action<string> LinkHandler;

        public void OnLinkClicked(string linkId)
        {
            if (LinkHandler != null)
            {
                LinkHandler(linkId);
            }
        }
    }
}
