/*
 * Plays the supernova trigger animation as one coroutine. The icon scales in and holds; then the
 * explosion appears while the icon fades out, and the explosion grows to 1.5× before it is hidden.
 * Every duration is multiplied by _timeScaler.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.SuperNovaBlackHole
{
  public class SuperNovaBlackHoleBoostTriggerEffectView : MonoBehaviour
  {
    [SerializeField] private float _iconDuration;
    [SerializeField] private float _inOutDuration;
    [SerializeField] private float _timeScaler;
    [SerializeField] private float _explosionDuration;
    
    [SerializeField] private GameObject _superNovaIconGameObject;
    [SerializeField] private SpriteRenderer _iconRenderer;
    [SerializeField] private SpriteAnim _iconAnimation;
    
    [SerializeField] private GameObject _superNovaExplosionGameObject;
    [SerializeField] private SpriteRenderer _explosionRenderer;
    [SerializeField] private SpriteAnim _explosionAnim;

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. With these defaults
    /// Play lasts about 0.05 + 0.5 + 0.05 + 0.5 = 1.1 s, plus one frame.
    /// </summary>
    private void Reset()
    {
      _inOutDuration = 0.05f;
      _iconDuration = 0.5f;
      _timeScaler = 1;
      _explosionDuration = 0.5f;
    }
    
    public IEnumerator Play()
    {
      // Scales and active states are set up front because the same instance can be replayed from a
      // pool, and the previous run left the explosion at 1.5× and the icon transparent.
      _superNovaIconGameObject.transform.localScale = Vector3.zero;
      _superNovaExplosionGameObject.transform.localScale = Vector3.zero;
      _superNovaIconGameObject.SetActive(true);
      _superNovaExplosionGameObject.SetActive(false);
      _iconAnimation.PlayAnimation(0, false);
      
      // The zero-length fade restores the full opacity that a previous run faded to zero.
      yield return DOTween.Sequence()
        .Append(_iconRenderer.DOFade(1, 0))
        .Append(_superNovaIconGameObject.transform.DOScale(Vector3.one, _inOutDuration * _timeScaler))
        .AppendInterval(_iconDuration * _timeScaler)
        .WaitForCompletion();
      
      _superNovaExplosionGameObject.SetActive(true);
      yield return null; // set this to cope with a single frame delay in the InitRoutine in the SpriteAnim component
      _explosionAnim.PlayAnimation(0, false);
      
      // Join makes the icon fade-out and the explosion scale-in run at the same time.
      yield return DOTween.Sequence()
        .Append(_iconRenderer.DOFade(0, _inOutDuration * _timeScaler))
        .Join(_superNovaExplosionGameObject.transform.DOScale(Vector3.one, _inOutDuration * _timeScaler))
        .WaitForCompletion();
      
      yield return _superNovaExplosionGameObject.transform
        .DOScale(new Vector3(1.5f, 1.5f, 1.5f), _explosionDuration * _timeScaler)
        .WaitForCompletion();
      
      _superNovaExplosionGameObject.SetActive(false);
    }
  }
}
