/*
 * Draws a glimmering frame around the board with a particle emitter shape and plays an ambient
 * loop when audio is on. Run centres and scales the shape for a given grid size. Pause pauses or
 * resumes particles and sound together. The shape properties expose position and scale, and their
 * setters do nothing without a particle system.
 */
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Lucky {
  public class LuckyGlimmerPrologView : MonoBehaviour {
    [SerializeField]
    private ParticleSystem _particleSystem;

    [SerializeField]
    private AudioSource _ambientSound;

    public Vector3 GlimmerFrameParticleSystemPosition {
      get { return _particleSystem.shape.position; }
      set {
        if (_particleSystem != null) {
          // The ShapeModule struct is a handle onto the particle system, so setting it through
          // this local copy changes the live emitter.
          var shape = _particleSystem.shape;
          shape.position = value;
        }
      }
    }

    public Vector3 GlimmerFrameParticleSystemSize {
      get { return _particleSystem.shape.scale; }
      set {
        if (_particleSystem != null) {
          var shape = _particleSystem.shape;
          shape.scale = value;
        }
      }
    }

    public void Run(IntVector2 size) {
      var shape = _particleSystem.shape;
      var tileScaleCorrection = new Vector3(0.1f, 0.1f, 0.0f); // For some fine tuning

      // Centres the frame over columns 0 to x-1 and rows 0 to y-2, leaving out the last row. For a
      // 7×8 grid the position is (3, 3, 0) and the scale is (7.1, 7.1, 0).
      shape.position = new Vector3(0.5f * (size.x - 1), 0.5f * (size.y - 2), 0.0f);
      shape.scale = new Vector3(size.x, (size.y - 1), 0.0f) + tileScaleCorrection;

      if (AudioManager.IsAudioEnabled()) {
        _ambientSound.Play();
      }
    }

    /// <summary>
    /// Particles are paused with their children and resumed only when actually paused; the sound is
    /// toggled only while audio is enabled.
    /// </summary>
    public void Pause(bool pause) {
      if (pause && _particleSystem.isPlaying)
        _particleSystem.Pause(true);
      if (!pause && _particleSystem.isPaused)
        _particleSystem.Play(true);
      if (pause && _ambientSound.isPlaying && AudioManager.IsAudioEnabled())
        _ambientSound.Pause();
      if (!pause && !_ambientSound.isPlaying && AudioManager.IsAudioEnabled())
        _ambientSound.UnPause();
    }
  }
}
