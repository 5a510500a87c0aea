// Stand-in for the game engine's rendering and animation (UnityEngine): no renderer, materials and
// textures only hold their values; animation states move their time each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		public Material[] materials = new Material[0];
		internal override void Cloned() { materials = materials.Select(m => new Material(m)).ToArray(); }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Material() { }
		public Material(Material source) {
			name = source.name; color = source.color; mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale;
		}
		public void SetTexture(string propertyName, Texture texture) { if (propertyName == "_MainTex") mainTexture = texture; }
		public void SetTextureScale(string propertyName, Vector2 scale) { if (propertyName == "_MainTex") mainTextureScale = scale; }
		public override string ToString() { return (mainTexture == null ? "-" : mainTexture.name) + " " + mainTextureScale + " " + color; }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object {
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture {
		public int width, height;
		public byte[] imageBytes;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>
		/// Keeps the bytes without decoding them, so width and height stay as constructed and any
		/// non-null array succeeds. Unity decodes PNG or JPG data, resizes the texture and returns
		/// false for data it cannot read.
		/// </summary>
		public bool LoadImage(byte[] data) { imageBytes = data; return data != null; }
		/// <summary>
		/// Empty here; in Unity ReadPixels copies pixels from the active render target and Apply
		/// uploads the changes.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture {
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { }
	}

	public class TextAsset : Object {
		public string text;
		public TextAsset(string text) { this.text = text; }
	}

	public class AnimationClip : Object {
		public float length = 1;
	}

	public class AnimationState {
		public float speed = 1, time, length;
		internal bool playing;
	}

	public class Animation : Behaviour {
		List<KeyValuePair<string, AnimationState>> states = new List<KeyValuePair<string, AnimationState>>();
		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.Key == name).Value; } }
		public void AddClip(AnimationClip clip, string newName) {
			states.Add(new KeyValuePair<string, AnimationState>(newName, new AnimationState { length = clip.length }));
		}
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }
		public bool Play() { if (states.Count == 0) return false; states[0].Value.playing = true; return true; }

		internal override void Step(float deltaTime) {
			foreach (AnimationState s in states.Select(p => p.Value).Where(s => s.playing)) {
				s.time += s.speed * deltaTime;
				if (s.time > s.length || s.time < 0) { s.time = s.time < 0 ? 0 : s.length; s.playing = false; }
			}
		}
		internal override void Cloned() {
			states = states.Select(p => new KeyValuePair<string, AnimationState>(p.Key, new AnimationState { speed = p.Value.speed, time = p.Value.time, length = p.Value.length })).ToList();
		}
	}
}
