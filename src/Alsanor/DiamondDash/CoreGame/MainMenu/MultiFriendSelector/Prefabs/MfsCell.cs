/*
 * One selectable friend row in the multi-friend selector. Configure must run before IsSelected is
 * read, because it fetches the ToggleButton the property uses. Configure shows the friend's name,
 * starts the row selected, forwards toggle changes to the given callback and points the avatar at
 * the image cache entry for that user.
 */
using UnityEngine;
using UnityEngine.Events;

using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;


namespace Alsanor.DiamondDash.CoreGame.MainMenu.MultiFriendSelector.Prefabs
{
	[RequireComponent(typeof(ToggleButton))]
	public class MfsCell : MonoBehaviour
	{
		public FacebookUserData FbUserData { get; private set; }
		public bool IsSelected => _toggleButton.isOn;

		private ToggleButton _toggleButton;


		public void Configure(FacebookUserData fbUserData, IImageCacheService imageCacheService, UnityAction<bool> onSelectionChanged)
		{
			_toggleButton = GetComponent<ToggleButton>();

			FbUserData = fbUserData;

			_toggleButton.Text = fbUserData.Name;
			// isOn is set before the listener is added, so this initial selection does not call
			// the callback.
			_toggleButton.isOn = true;
			_toggleButton.onValueChanged.AddListener(onSelectionChanged);

			var imageBehaviour = _toggleButton.GetComponentInChildren<ImageCacheSpriteBehaviour>();
			// The avatar is looked up by an image-cache id derived from the user id.
			imageBehaviour.Configure(imageCacheService, FacebookManager.GetImageCacheIdForUser(fbUserData.UserId));
		}
	}
}
