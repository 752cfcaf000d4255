// Stand-in for Unity's asset types (ScriptableObject, TextAsset, Sprite, textures, audio clips, materials, animation data): blank placeholders holding the values the code sets.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = type.Name;
			SceneManagement.SceneManager.FillSerialized(so);
			PlayerLoop.Call(so, "Awake");
			PlayerLoop.Call(so, "OnEnable");
			return so;
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] _bytes;

		public TextAsset() : this("") { }

		public TextAsset(string text) : this(text, Encoding.UTF8.GetBytes(text)) { }

		internal TextAsset(string text, byte[] bytes)
		{
			this.text = text;
			_bytes = bytes;
		}

		public string text { get; }

		public byte[] bytes { get { return _bytes; } }
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, RGB565 = 4, Default = 7, R8 = 16 }

	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		private Color[] _pixels;

		public Texture2D() : this(1, 1) { }

		public Texture2D(int width, int height) { this.width = width; this.height = height; _pixels = new Color[width * height]; }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		/// <summary>
		/// Reports success for any non-empty data without decoding it, so width and height keep
		/// their old values; Unity decodes PNG or JPG data and resizes the texture to the image.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }

		/// <summary>
		/// Returns an empty array, where Unity returns the PNG-encoded pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }

		public void Apply() { }

		public void Resize(int w, int h) { width = w; height = h; _pixels = new Color[w * h]; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }

		public RenderTextureFormat format { get; set; }

		public bool autoGenerateMips { get; set; } = true;

		public static RenderTexture active { get; set; }

		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }

		public static RenderTexture GetTemporary(int width, int height, int depth) { return new RenderTexture(width, height, depth); }

		public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format) { return new RenderTexture(width, height, depth, format); }

		public static void ReleaseTemporary(RenderTexture temp) { }

		public bool Create() { return true; }

		public void Release() { }

		public void DiscardContents() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; } = new Texture2D();

		public Rect rect { get; private set; } = new Rect(0, 0, 1, 1);

		public Rect textureRect { get { return rect; } }

		public Vector2 pivot { get; private set; }

		/// <summary>
		/// The size is the rect in pixels, not divided by pixelsPerUnit as Unity's sprite bounds
		/// are, so a 100-pixel-wide sprite at 100 pixels per unit is 100 wide here and 1 in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0)); } }

		public float pixelsPerUnit { get; private set; } = 100f;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name };
		}
	}

	public struct Bounds
	{
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public Vector3 center { get; set; }
		public Vector3 size { get; set; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Gives a shader for any name, where Unity returns null when no shader of that name is
		/// found.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }

	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Material() { }

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source) { shader = source?.shader; color = source?.color ?? Color.white; }

		public Shader shader { get; set; }

		public Color color { get; set; } = Color.white;

		public void SetFloat(string property, float value) { _values[property] = value; }

		/// <summary>
		/// Stored under the id's decimal text, so GetFloat with the property's name does not see
		/// it, unlike Unity, where a name and its id reach the same property.
		/// </summary>
		public void SetFloat(int id, float value) { _values[id.ToString()] = value; }

		public float GetFloat(string property) { return _values.TryGetValue(property, out object v) ? (float)v : 0f; }

		public void SetInt(string property, int value) { _values[property] = value; }

		public void SetColor(string property, Color value) { _values[property] = value; }

		public void SetTexture(string property, Texture value) { _values[property] = value; }

		public void SetVector(string property, Vector4 value) { _values[property] = value; }

	}

	public class Mesh : Object
	{
	}

	public class Font : Object
	{
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;

		public WrapMode wrapMode { get; set; }

		public bool legacy { get; set; }

		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}

	public class AnimationEvent
	{
		public float time { get; set; }
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value) { this.time = time; this.value = value; }

		public float time { get; set; }
		public float value { get; set; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		public int length { get { return keys.Length; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		/// <summary>Linear between the keys: the curve's shape between them is art, not a rule.</summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					float t = Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time);
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, t);
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	[Serializable]
	public class Gradient
	{
		/// <summary>
		/// Always white, where Unity blends the gradient's colour and alpha keys.
		/// </summary>
		public Color Evaluate(float time) { return Color.white; }
	}

	public struct Hash128
	{
		private readonly string _value;

		private Hash128(string value) { _value = value; }

		public static Hash128 Parse(string hashString) { return new Hash128(hashString); }

		public bool isValid { get { return !string.IsNullOrEmpty(_value); } }

		public override string ToString() { return _value ?? "00000000000000000000000000000000"; }
	}
}
