/*
 * Draws animated flame sprites along the edge of the attached RectTransform. RebuildFlames clones
 * NumFlames copies of a prefab into a container object made in Awake and sizes them from the
 * rect's world corners. StartFire then starts one staggered coroutine per flame, and each
 * coroutine adds an endlessly looping DOTween sequence to a shared list. SetPause and StopFire act
 * on that list; StopFire either hides the flames at once or first scales and fades them out.
 * RebuildFlames has to run before StartFire or StopFire, since it allocates the coroutine array.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Firemode
{
    using System.Collections;
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.Rendering;

    public class UIFireBorderEffect : MonoBehaviour
    {
        [SerializeField] private GameObject flamePrefab = null;

        [SerializeField] private BorderType FlameType = BorderType.Horizontal;

        /// <summary>
        /// Number of flame clones RebuildFlames creates; it also sizes the coroutine array and sets
        /// the stagger step in StartFire.
        /// </summary>
        [SerializeField] private int NumFlames;

        [SerializeField] private float Duration;

        [SerializeField] private float MaxOpacity;

        /// <summary>
        /// Fraction of Duration spent fading in; the rest of Duration is spent fading out, so
        /// values outside 0..1 give negative fade times.
        /// </summary>
        [SerializeField] private float FadeStart;

        /// <summary>
        /// Target Y scale each flame grows to in its loop, and also the Y scale used by the
        /// animated stop.
        /// </summary>
        [SerializeField] private float ScaleFactor;

        [SerializeField] private float DissapearDuration;

        /// <summary>
        /// Holds every sequence started here, looping flames and stop animations alike, so
        /// SetPause, StopFire and Cleanup can reach them.
        /// </summary>
        private readonly List<Sequence> _actionSequences = new List<Sequence>();
        private Coroutine[] _coroutines;
        /// <summary>
        /// Container for the flame clones; it is created without a parent, so its localPosition is
        /// a world position.
        /// </summary>
        private GameObject _go;

        private void Awake()
        {
            // Move all flame objects into a new game object, which is configured
            // to sort the flames above the module border.
            _go = new GameObject();
            var sortingGroup = _go.AddComponent<SortingGroup>();
            sortingGroup.sortingOrder = 1;
        }

        public void StartFire()
        {
            for (var i = 0; i < _go.transform.childCount; i++)
            {
                // Spreads the starts evenly over one loop; with the Reset defaults (Duration 0.4,
                // NumFlames 4) the delays are 0, 0.1, 0.2 and 0.3 seconds.
                var waitTime = Duration / NumFlames * i;
                _coroutines[i] = StartCoroutine(StartFlameAnimation(waitTime, _go.transform.GetChild(i).gameObject));
            }
        }

        public void SetPause(bool pause)
        {
            // Affects every stored sequence, including any stop animations added by StopFire.
            for (var i = 0; i < _actionSequences.Count; i++)
                if (pause)
                    _actionSequences[i].Pause();
                else
                    _actionSequences[i].Play();
        }

        public void StopFire(bool animated)
        {
            foreach (var coroutine in _coroutines) StopCoroutine(coroutine);

            // Killed sequences stay in the list until Cleanup clears it.
            for (var i = 0; i < _actionSequences.Count; i++) _actionSequences[i].Kill();

            if (animated)
            {
                for (var i = 0; i < _go.transform.childCount; i++)
                {
                    var flameTransform = _go.transform.GetChild(i);
                    var spriteRenderer = flameTransform.GetComponent<SpriteRenderer>();

                    // Each flame gets three sequences: scale Y to ScaleFactor, fade to zero, and a
                    // timer that calls StopFire(false) after the same DissapearDuration to stop
                    // and hide everything.
                    _actionSequences.Add(
                        DOTween.Sequence().Append(flameTransform.transform.DOScaleY(ScaleFactor, DissapearDuration))
                    );
                    _actionSequences.Add(DOTween.Sequence().Append(spriteRenderer.DOFade(0f, DissapearDuration)));
                    _actionSequences.Add(DOTween.Sequence().AppendInterval(DissapearDuration)
                        .AppendCallback(() => { StopFire(false); }));
                }
            }
            else
            {
                // An immediate stop only disables the renderers; the flame objects remain for a
                // later StartFire.
                for (var i = 0; i < _go.transform.childCount; i++)
                    _go.transform.GetChild(i).GetComponent<SpriteRenderer>().enabled = false;
            }
        }

        public void RebuildFlames()
        {
            // Stops old coroutines and sequences and destroys previous flames before new ones are
            // made.
            Cleanup();
            _coroutines = new Coroutine[NumFlames];

            var parentRectTransform = GetComponent<RectTransform>();
            var corners = new Vector3[4];
            parentRectTransform.GetWorldCorners(corners);
            var bottomLeft = corners[0];
            var topRight = corners[2];
            // This is the full corner-to-corner size; the sprite sizes below
            // double it again because the container is scaled by one half.
            var size = topRight - bottomLeft;
            var center = bottomLeft + size / 2;

            _go.transform.localScale = Vector3.one / 2f;
            // Places the container at the rect's world center; each flame sits at the container's
            // origin.
            _go.transform.localPosition = center;

            for (var i = 0; i < NumFlames; i++)
            {
                var flame = Instantiate(flamePrefab, _go.transform);
                var imageTransform = flame.transform;
                var spriteRenderer = flame.GetComponent<SpriteRenderer>();
                spriteRenderer.size = size;
                imageTransform.localPosition = Vector3.zero;
                switch (FlameType)
                {
                    case BorderType.Horizontal:
                        // Horizontal flames span twice the rect width, undoing the half scale,
                        // with the other axis fixed at 1.28. Odd-indexed flames mirror
                        // horizontally, and all flip vertically when the rect's center is above
                        // world y = 0.
                        spriteRenderer.size = new Vector2(size.x * 2f, 1.28f);
                        if (i % 2 == 1) spriteRenderer.flipX = true;
                        if (center.y > 0) spriteRenderer.flipY = true;
                        break;
                    case BorderType.Vertical:
                        // Vertical flames span twice the rect height, with the other axis fixed at
                        // 1.28.
                        spriteRenderer.size = new Vector2(1.28f, size.y * 2f);
                        break;
                }

                // Flames stay hidden until their StartFire coroutine enables them.
                flame.GetComponent<SpriteRenderer>().enabled = false;
            }
        }

        private IEnumerator StartFlameAnimation(float waitTime, GameObject flame)
        {
            // Get visible part
            var flameTransform = flame.transform;
            var imageCmp = flame.GetComponent<SpriteRenderer>();

            yield return new WaitForSeconds(waitTime);

            // Basic
            var scale = flame.transform.localScale;
            var newScale = scale;
            // Zero Y scale is set before the renderer is enabled, so the flame appears with no
            // height and grows from there.
            newScale.y = 0;
            flame.transform.localScale = newScale;
            imageCmp.enabled = true;

            // Setup fade in, wait and fade out
            var fadeInAndOut = DOTween.Sequence()
                .Append(imageCmp.DOFade(0f, 0f)) // we start at low alpha
                .Append(imageCmp.DOFade(MaxOpacity, Duration * FadeStart))
                .Append(imageCmp.DOFade(0f, Duration * (1 - FadeStart)));

            // Scale up the flame
            var scaleUp = DOTween.Sequence()
                .Append(flameTransform.DOScaleY(0.0001f, 0.01f))
                .Append(flameTransform.DOScaleY(ScaleFactor, Duration));

            // The fade and scale sequences run side by side. The scale path (0.01 s plus Duration)
            // outlasts the fade (Duration), so one loop lasts Duration + 0.01 s. With Duration 0.4
            // and FadeStart 0.3, the flame fades in over 0.12 s and out over 0.28 s. SetLoops(-1)
            // repeats forever, and each finished loop moves the flame to the end of the
            // container's child list.
            var tween = DOTween.Sequence().Append(DOTween.Sequence().Join(fadeInAndOut).Join(scaleUp))
                .OnStepComplete(() => { flameTransform.SetAsLastSibling(); }).SetLoops(-1).Play();

            _actionSequences.Add(tween);
        }

        private void Cleanup()
        {
            if (_coroutines != null)
                foreach (var coroutine in _coroutines)
                    StopCoroutine(coroutine);

            if (_actionSequences != null)
            {
                foreach (var tween in _actionSequences)
                    tween.Kill();

                _actionSequences.Clear();
            }

            foreach (Transform childTransform in _go.transform) Destroy(childTransform.gameObject);
        }

        #region Editor/Unity

        private void Reset()
        {
            // Unity calls Reset when the component is added or reset in the Inspector, which fills
            // in these defaults.
            NumFlames = 4;
            Duration = 0.4f;
            MaxOpacity = 1f;
            FadeStart = 0.3f;
            ScaleFactor = 2f;
            DissapearDuration = 0.2f;
        }


        public enum BorderType
        {
            Horizontal,
            Vertical
        }

        #endregion
    }
}
