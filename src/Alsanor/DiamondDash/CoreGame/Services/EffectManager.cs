/*
 * Animates resource icons flying between HUD counters and other UI elements. Each flight first
 * pushes the pending change for that resource to the view model, asks the HUD for the counter's
 * RectTransform, and then spawns a temporary Image under this object that fades in, moves and
 * resizes toward the target and is destroyed at the end. The instance that ran Awake last is kept
 * in a static field, and the static entry point uses that instance's services and transform;
 * CanAnimate reports whether such an instance exists.
 */
using System.Collections;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.Services;
using Object = UnityEngine.Object;

namespace Alsanor.DiamondDash.CoreGame.Services
{
    public class EffectManager : MonoBehaviour
    {
        [SerializeField]
        CanvasScaler _canvasScaler = null;

        [Inject]
        HudControllerService _hudController = null;

        [Inject]
        ViewModelController _viewModelC = null;

        /// <summary>
        /// Set in Awake and not cleared here; once the object is destroyed, Unity's overloaded null
        /// comparison in CanAnimate reports it as gone.
        /// </summary>
        static EffectManager _instance;

        void Awake ()
        {
            _instance = this;
        }

        /// <summary>
        /// True while an EffectManager lives, so the static flights have one to run on.
        /// </summary>
        public static bool CanAnimate ()
        {
            return _instance != null;
        }

        /// <summary>
        /// One icon, sized as the counter, flies from a world position to the resource's HUD
        /// counter, on the live EffectManager.
        /// </summary>
        public static IEnumerator AnimateResourceToHudFrom ( ResourceType resType, Vector3 from, CanvasScaler canvasScaler )
        {
            if ( !CanAnimate() )
            {
                yield break;
            }

            // Lets the view model's listeners see the pending change before the flight starts.
            _instance._viewModelC.Update( resType );

            var to = _instance._hudController.GetResourcePosition( resType );
            // No HUD counter exists for this resource, so there is nothing to fly to.
            if ( to == null )
            {
                yield break;
            }

            Vector2 toSize = new Vector2( to.rect.width, to.rect.height );
            yield return _instance.AnimateResource( resType, from, toSize, _instance.CenterInWorld( to ), toSize );
        }

        public IEnumerator AnimateResourceFromHudTo ( ResourceType resType, Transform to, int loops = 1 )
        {
            _viewModelC.Update( resType );

            var from = _hudController.GetResourcePosition( resType );
            if( from == null )
            {
                yield break;
            }

            yield return AnimateResource( resType, from, to as RectTransform, loops );
        }

        public IEnumerator AnimateResourceToHudFrom ( ResourceType resType, Transform from, int loops = 1 )
        {
            _viewModelC.Update( resType );

            var to = _hudController.GetResourcePosition( resType );
            if ( to == null )
            {
                yield break;
            }

            yield return AnimateResource( resType, from as RectTransform, to, loops );
        }

        /// <summary>
        /// Starts overlapping flights 0.1 s apart, all with the same endpoints, then waits only for
        /// the last one, which ends last because every flight takes the same time. loops is clamped
        /// to 0..50; with 0 nothing starts and the coroutine returns at once. For example, loops 3
        /// starts flights at 0, 0.1 and 0.2 s.
        /// </summary>
        IEnumerator AnimateResource ( ResourceType resType, RectTransform fromRT, RectTransform toRT, int loops )
        {
            var from = CenterInWorld( fromRT );
            var to = CenterInWorld( toRT );

            Vector2 fromSize = new Vector2( fromRT.rect.width, fromRT.rect.height );
            Vector2 toSize = new Vector2( toRT.rect.width, toRT.rect.height );

            Coroutine lastCoroutine = null;
            loops = Mathf.Clamp( loops, 0, 50 );
            for ( int i = 0; i < loops; i++ )
            {
                lastCoroutine = StartCoroutine( AnimateResource( resType, from, fromSize, to, toSize ) );
                yield return new WaitForSeconds( 0.1f );
            }

            if ( lastCoroutine != null )
            {
                yield return lastCoroutine;
            }
        }

        /// <summary>
        /// Builds a throwaway icon whose alpha starts at 0 (a fade with zero duration) and whose
        /// size matches the source. It is parented without keeping its world position and then
        /// placed at the source's x and y, with z fixed at 200.
        /// </summary>
        IEnumerator AnimateResource ( ResourceType resType, Vector3 from, Vector2 fromSize, Vector3 to, Vector2 toSize )
        {
            Sprite targetSprite = GetSpriteFromResource( resType );
            
            var go = new GameObject();
            var image = go.AddComponent<Image>();
            var rect = go.transform as RectTransform;

            image.sprite = targetSprite;
            go.name = resType.ToString();
            image.preserveAspect = true;
            image.DOFade( 0f, 0 );
            rect.sizeDelta = fromSize;
            go.transform.SetParent( transform, false );
            go.transform.position = new Vector3( from.x, from.y, 200f );

            var duration = 0.6f;

            // Timeline with duration 0.6: fade in over 0–0.2 s, move and resize over 0.1–0.7 s,
            // then fade to half alpha over 0.6–0.8 s. X eases out while Y eases in, which bends
            // the path into a curve. The icon is destroyed on completion, and the coroutine waits
            // until then.
            yield return DOTween.Sequence()
                .Insert( 0.0f, image.DOFade( 1f, 0.2f ) )
                .Insert( 0.1f, go.transform.DOMoveX( to.x, duration ).SetEase( Ease.OutSine ) )
                .Insert( 0.1f, go.transform.DOMoveY( to.y, duration ).SetEase( Ease.InSine ) )
                .Insert( 0.1f, rect.DOSizeDelta( toSize, duration ) )
                .Insert( duration, image.DOFade( 0.5f, 0.2f ) )
                .OnComplete( () =>
                {
                    Object.Destroy( go );
                } )
                .WaitForCompletion();
        }

        Vector3 CenterInWorld( RectTransform rt )
        {
            // A null or destroyed RectTransform maps to the world origin instead of throwing.
            return rt ? rt.TransformPoint( rt.rect.center ) : Vector3.zero;
        }

        public static void AnimatePunch( RectTransform rectTransform )
        {
            // Uses the configured scale and duration with 5 vibrations and zero elasticity, so the
            // scale moves only between the punched size and the original.
            rectTransform.DOPunchScale( DdConfiguration.Menu.Animations.PunchScale * Vector3.one, DdConfiguration.Menu.Animations.PunchDuration, 5, 0 );
        }

        /// <summary>
        /// Coins, Gold, Live and Xp map to sprites in SpriteDatabase; any other type throws
        /// NotImplementedException.
        /// </summary>
        public static Sprite GetSpriteFromResource ( ResourceType resourceType )
        {
            switch ( resourceType )
            {
                case ResourceType.Coins:
                return SpriteDatabase.Instance.ResourceCoin;

                case ResourceType.Gold:
                return SpriteDatabase.Instance.ResourceGold;

                case ResourceType.Live:
                return SpriteDatabase.Instance.ResourceLive;

                case ResourceType.Xp:
                return SpriteDatabase.Instance.ResourceXp;

                default:
                throw new System.NotImplementedException(
                    "The requested ResourceType '" + resourceType + "' is not specified."
                );
            }
        }
    }
}
