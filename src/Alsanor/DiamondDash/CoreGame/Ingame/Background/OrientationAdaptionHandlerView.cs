/*
 * Fits a background sprite to what an orthographic camera sees. On Awake it caches the
 * SpriteRenderer, picks the landscape or portrait sprite from the camera's aspect, moves the
 * object to the centre of the camera's view and scales it to fill that view. The scale is either
 * stretched per axis or uniform with the aspect ratio kept. With no camera assigned or in None
 * mode nothing changes. A perspective camera disables the component and throws. Update is empty,
 * so the fit is only computed in Awake, which also runs in the editor because of
 * ExecuteInEditMode.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Background {
    /// <summary>
    /// Fulfills the seperation of concern by taking care of adapting the background
    /// to screen orientation
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(SpriteRenderer))]
    public class OrientationAdaptionHandlerView : MonoBehaviour
    {
        /// <summary>
        /// Adaption mode for the background.
        /// - None: No scaling in any direction
        /// - Fullscreen: Scaled to cover the entire screen
        /// </summary>
        public enum ScreenAdaption {
            None,
            Fullscreen
        }

        /// <summary>
        /// None makes AdeptSprite return before any sprite, position or scale is touched;
        /// Fullscreen runs the full fit.
        /// </summary>
        [SerializeField]
        private ScreenAdaption _mode;

        /// <summary>
        /// When true, one scale factor is used for both axes, chosen so the sprite covers the whole
        /// view and the overflow on the other axis falls outside it; when false, each axis is
        /// stretched on its own.
        /// </summary>
        [SerializeField]
        private bool _preserveAspectRatio;

        /// <summary>
        /// Its viewport gives the area to cover; when null, AdeptSprite does nothing.
        /// </summary>
        [SerializeField]
        private Camera _mainCamera;

        [SerializeField]
        private Sprite _landscapeSprite;

        [SerializeField]
        private Sprite _portraitSprite;

        private SpriteRenderer _spriteRenderer;

        #region MONODEVELOP_METHODS
        
        /// <summary>
        /// The renderer must be cached before AdeptSprite runs, because AdeptSprite assigns the
        /// chosen sprite to it.
        /// </summary>
        private void Awake() {
            // Cache
            _spriteRenderer = GetComponent<SpriteRenderer>();

            // Calculate
            AdeptSprite();
        }

        #endregion

        #region PRIVATE_METHODS

        private void AdeptSprite() {

            if( _mainCamera == null ) {
                return;
            }

            if( _mode == ScreenAdaption.None) {
                return;
            }

            if( _mainCamera.orthographic == true ) {
                // The viewport z is the distance from the camera, so negating the camera's z puts
                // the corners on the world plane z = 0 for a camera at negative z; for an
                // orthographic camera the x/y extent is the same at any depth.
                Vector3 cameraLeftBottom = _mainCamera.ViewportToWorldPoint(new Vector3(0, 0, _mainCamera.transform.position.z * -1));
                Vector3 cameraRightTop = _mainCamera.ViewportToWorldPoint(new Vector3(1, 1, _mainCamera.transform.position.z * -1));
                Vector3 cameraDimensions = cameraRightTop - cameraLeftBottom;

                // Reset scaling before calculation, to avoid exponential growth of
                // scaling factors on updates
                this.transform.localScale = new Vector3( 1, 1, 1);

                // Decide which sprite to take
                Sprite sprite = null;
                // An aspect of exactly 1.0, a square view, counts as landscape.
                bool isLandscape = _mainCamera.aspect >= 1.0f;
                float spriteAspect = 1.0f;
                if( isLandscape == true ) {
                    sprite = _landscapeSprite;
                    _spriteRenderer.sprite = _landscapeSprite;
                    // The aspect comes from the texture's pixel size, e.g. 2048 by 1024 gives 2.0;
                    // multiplying by 1.0f forces float division.
                    spriteAspect = (1.0f * _landscapeSprite.texture.width) / _landscapeSprite.texture.height;
                }else {
                    sprite = _portraitSprite;
                    _spriteRenderer.sprite = _portraitSprite;
                    spriteAspect = (1.0f * _portraitSprite.texture.width) / _portraitSprite.texture.height;
                }

                // Align world-wise
                this.transform.position = cameraLeftBottom + (cameraDimensions * 0.5f);

                // Scale
                Vector3 backgroundSize = new Vector3( 
                    sprite.bounds.size.x * this.transform.localScale.x, 
                    sprite.bounds.size.y * this.transform.localScale.y,
                    0);
                // Stretch example: a 10 by 20 view and a 5 by 5 sprite give a scale of (2, 4, 1).
                if( _preserveAspectRatio == false ) {
                    this.transform.localScale = new Vector3(
                        cameraDimensions.x / backgroundSize.x,
                        cameraDimensions.y / backgroundSize.y,
                        1.0f);
                }else {
                    float cameraAspect = _mainCamera.aspect;
                    // Example: a portrait view of 10 by 20 (aspect 0.5) and a sprite of 7.5 by 10
                    // (aspect 0.75). Since 0.5 < 0.75 the height is matched, giving scale 20 / 10
                    // = 2. The sprite becomes 15 by 20 and 5 units of its width fall outside the
                    // view.
                    if( cameraAspect < spriteAspect ) {
                        this.transform.localScale = new Vector3(
                            cameraDimensions.y / backgroundSize.y,
                            cameraDimensions.y / backgroundSize.y,
                            1.0f);
                    }else {
                        this.transform.localScale = new Vector3(
                            cameraDimensions.x / backgroundSize.x,
                            cameraDimensions.x / backgroundSize.x,
                            1.0f);
                    }
                }
            }else {
                // Only orthographic cameras are handled; the component is disabled before
                // throwing.
                this.enabled = false;
                throw new System.NotImplementedException();
            }
        }

        #endregion

        #region MONODEVELOP_METHODS

        /// <summary>
        /// Empty, so orientation changes after Awake are not picked up per frame.
        /// </summary>
        private void Update() {
        }

        #endregion

        #region EDITOR_METHODS

        /// <summary>
        /// Editor reset sets the mode to None and the aspect-ratio option to true. The sprites are
        /// copied from the renderer only when Awake has already cached it. The camera is set only
        /// when Camera.main exists.
        /// </summary>
        private void Reset() {
            this._mode                  = ScreenAdaption.None;
            this._preserveAspectRatio   = true;
            if( _spriteRenderer != null) {
                this._landscapeSprite = _spriteRenderer.sprite;
                this._portraitSprite = _spriteRenderer.sprite;
            }

            if( Camera.main != null ) {
                this._mainCamera            = Camera.main;
            }
        }

        #endregion
    }
}
