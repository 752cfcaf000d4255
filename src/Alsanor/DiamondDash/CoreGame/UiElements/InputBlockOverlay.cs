/*
 * Shows an overlay image for the lifetime of an instance: construction enables it and Dispose
 * disables it, so a using block keeps it visible for the block's duration.
 */
using System;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.UiElements
{
    public class InputBlockOverlay : IDisposable
    {
        readonly Image _overlayImage;

        public InputBlockOverlay(Image overlayImage)
        {
            _overlayImage = overlayImage;
            _overlayImage.enabled = true;
        }

        public void Dispose()
        {
            _overlayImage.enabled = false;
        }
    }
}
