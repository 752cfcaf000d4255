// Stand-in for Unity's built-in components (renderers, camera, canvas, audio, particles, animation): plain holders of the values the code sets; nothing is drawn or played.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Unlike Unity, whose material getter hands back a per-renderer copy, material and
		/// sharedMaterial here are one and the same object.
		/// </summary>
		public Material material { get; set; } = new Material();
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get; set; } = new Material[0];
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; }
		/// <summary>
		/// True whenever the renderer is enabled; Unity reports whether some camera actually sees
		/// it.
		/// </summary>
		public bool isVisible { get { return enabled; } }
		/// <summary>
		/// A unit box at the object's position, whatever the sprite or mesh; Unity measures the
		/// real world bounds.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
	}

	public enum SpriteDrawMode { Simple, Sliced, Tiled }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public Vector2 size { get; set; } = Vector2.one;
		public SpriteDrawMode drawMode { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystemRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time { get; set; }
		public bool emitting { get; set; } = true;
		public void Clear() { }
	}

	public class LineRenderer : Renderer
	{
		private Vector3[] _positions = new Vector3[0];
		public int positionCount { get { return _positions.Length; } set { Array.Resize(ref _positions, value); } }
		public float startWidth { get; set; }
		public float endWidth { get; set; }
		public Color startColor { get; set; }
		public Color endColor { get; set; }
		public bool useWorldSpace { get; set; }
		public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
		public Vector3 GetPosition(int index) { return _positions[index]; }
		public void SetPositions(Vector3[] positions) { _positions = (Vector3[])positions.Clone(); }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		/// <summary>
		/// The first Camera found, whatever its tag; Unity picks the enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
		public float depth { get; set; }
		/// <summary>
		/// Assignments are dropped, so aspect always follows the screen size; Unity keeps an aspect
		/// that was set.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } set { } }
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; }
		public RenderTexture targetTexture { get; set; }

		private float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

		/// <summary>
		/// Orthographic and unrotated only; p.z comes back as world z, where Unity reads it as
		/// distance from the camera. At size 5 on a 1000-pixel-high screen a pixel is 0.01 units.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }

		public void Render() { }
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1f;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; }
		public Camera worldCamera { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public class CanvasRenderer : Component
	{
		public void SetAlpha(float alpha) { }
		public float GetAlpha() { return 1f; }
		public void SetColor(Color color) { }
	}

	public static class RectTransformUtility
	{

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam != null ? cam.WorldToScreenPoint(worldPoint) : worldPoint; }
	}

	public class AudioSource : Behaviour
	{
		private float _startedAt = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying { get { return _startedAt >= 0f && (loop || clip == null || Time.time - _startedAt < clip.length); } }
		public void Play() { _startedAt = Time.time; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { _startedAt = -1f; }
		/// <summary>
		/// Pause and UnPause do nothing here, so isPlaying stays true after Pause, unlike Unity.
		/// </summary>
		public void Pause() { }
		public void UnPause() { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class ParticleSystem : Component
	{
		public struct MainModule
		{
			public float duration { get; set; }
			public bool loop { get; set; }
			public float startDelay { get; set; }
			public MinMaxGradient startColor { get; set; }
			public MinMaxCurve startSize { get; set; }
			public MinMaxCurve startLifetime { get; set; }
			public float simulationSpeed { get; set; }
		}

		public struct EmissionModule
		{
			public bool enabled { get; set; }
			public MinMaxCurve rateOverTime { get; set; }
		}

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant) { this.constant = constant; }
			public float constant { get; set; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public MinMaxGradient(Color color) { this.color = color; }
			public Color color { get; set; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public class ShapeModule
		{
			public Vector3 position { get; set; }
			public Vector3 scale { get; set; } = Vector3.one;
		}

		private bool _playing;
		private bool _paused;
		private readonly ShapeModule _shape = new ShapeModule();
		public ShapeModule shape { get { return _shape; } }
		public bool isPaused { get { return _paused; } }
		public void Pause(bool withChildren) { _paused = _playing; _playing = false; }
		/// <summary>
		/// Each read gives a fresh struct, so values set on main or emission are lost, unlike
		/// Unity, whose modules write through to the system.
		/// </summary>
		public MainModule main { get { return new MainModule(); } }
		public EmissionModule emission { get { return new EmissionModule(); } }
		public bool isPlaying { get { return _playing; } }
		public bool isStopped { get { return !_playing; } }
		public bool isEmitting { get { return _playing; } }
		public int particleCount { get { return 0; } }
		public float time { get; set; }
		public bool loop { get; set; }
		public void Play() { _playing = true; _paused = false; }
		public void Play(bool withChildren) { _playing = true; _paused = false; }
		public void Stop() { _playing = false; }
		public void Stop(bool withChildren) { _playing = false; }
		/// <summary>
		/// Does nothing, unlike Pause(bool) here and unlike Unity, which pauses the system.
		/// </summary>
		public void Pause() { }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public void Simulate(float t) { }
		public void Simulate(float t, bool withChildren, bool restart) { }
		// A blank system emits no particle: once played, only a looping one stays alive (a one-shot one has ended).
		public bool IsAlive() { return _playing && loop; }
		public bool IsAlive(bool withChildren) { return _playing && loop; }
	}

	public class AnimationState
	{
		public AnimationClip clip { get; set; }
		public string name { get; set; }
		public float time { get; set; }
		public float normalizedTime { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float weight { get; set; }
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public enum PlayMode { StopSameLayer, StopAll = 4 }

	/// <summary>Legacy animation: playing takes the clip's length on the stand-in clock.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		private AnimationState _playing;
		private float _endTime;
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; }
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name] { get { return State(name, null); } }

		private AnimationState State(string name, AnimationClip c)
		{
			name = name ?? clip?.name ?? "";
			if (!_states.TryGetValue(name, out AnimationState s))
			{
				s = new AnimationState { name = name, clip = c ?? (clip != null && clip.name == name ? clip : new AnimationClip { name = name }) };
				_states[name] = s;
			}
			return s;
		}

		public bool isPlaying { get { return _playing != null && Time.time < _endTime; } }

		public bool IsPlaying(string name) { return isPlaying && _playing.name == name; }

		public bool Play() { return Play(clip?.name); }

		public bool Play(string animation)
		{
			_playing = State(animation, null);
			_endTime = Time.time + _playing.length / Mathf.Max(0.0001f, Mathf.Abs(_playing.speed));
			return true;
		}

		public bool Play(PlayMode mode) { return Play(); }

		public bool Play(string animation, PlayMode mode) { return Play(animation); }

		public AnimationState PlayQueued(string animation)
		{
			if (!isPlaying) Play(animation);
			return State(animation, null);
		}

		public void Stop() { _playing = null; }

		/// <summary>
		/// Stops whatever is playing, even under another name; Unity stops only the named one.
		/// </summary>
		public void Stop(string name) { _playing = null; }

		public void Sample() { }

		public void Rewind() { }

		public void AddClip(AnimationClip c, string newName) { State(newName, c); }

		public int GetClipCount() { return _states.Count; }

		public IEnumerator GetEnumerator() { return _states.Values.GetEnumerator(); }
	}

	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; set; }
		public float length { get; set; }
		public bool IsName(string name) { return false; }
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public void Play(string stateName) { }
		public void Play(string stateName, int layer) { }
		public void Play(string stateName, int layer, float normalizedTime) { }
		public void SetFloat(string name, float value) { _parameters[name] = value; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; }
		public Vector2 offset { get; set; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool ClearCache() { return true; }
	}
}
