// Stand-in for the Unity engine's cameras, renderers, materials and textures. Nothing is drawn:
// they hold what is set on them. WebCamTexture plays a device only where the host lists it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public Rect rect = new Rect(0, 0, 1, 1);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public Material[] materials => new[] { material };
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public Color startColor, endColor;
		public float startWidth, endWidth;
		public bool useWorldSpace = true;

		public void SetVertexCount(int count) => positions = new Vector3[count];
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class Collider : Component
	{
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader with that name. Unity's Shader.Find returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public readonly HashSet<string> keywords = new HashSet<string>();
		public Shader shader;
		public int renderQueue = 2000;

		public Color color { get => properties.TryGetValue("_Color", out object c) ? (Color)c : Color.white; set => properties["_Color"] = value; }
		public Texture mainTexture { get => properties.GetValueOrDefault("_MainTex") as Texture; set => properties["_MainTex"] = value; }

		public void SetColor(string property, Color value) => properties[property] = value;
		public void SetTexture(string property, Texture value) => properties[property] = value;
		public void SetFloat(string property, float value) => properties[property] = value;
		public void SetInt(string property, int value) => properties[property] = value;
		public void EnableKeyword(string keyword) => keywords.Add(keyword);
		public void DisableKeyword(string keyword) => keywords.Remove(keyword);

		public override string ToString() => "Material(" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + ")";
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>There is no rendered frame to read, so the pixels stay as they are.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		/// <summary>
		/// Apply does nothing here, while in Unity it uploads the texture's pixel changes to the
		/// graphics card.
		/// </summary>
		public void Apply() { }
	}

	public struct WebCamDevice
	{
		public string name;
	}

	public class WebCamTexture : Texture
	{
		/// <summary>The capture devices, which the host lists.</summary>
		public static WebCamDevice[] devices = new WebCamDevice[0];
		public string deviceName;
		public int requestedWidth, requestedHeight;
		public bool isPlaying;

		public WebCamTexture(string deviceName, int requestedWidth = 0, int requestedHeight = 0)
		{
			this.deviceName = deviceName;
			this.requestedWidth = requestedWidth;
			this.requestedHeight = requestedHeight;
		}

		public void Play()
		{
			isPlaying = devices.Any(d => d.name == deviceName);
			if (!isPlaying) {
				Debug.Log("Cannot find webcam device " + deviceName + ".");
			}
		}

		public void Stop() => isPlaying = false;

		public override string ToString() => $"WebCamTexture({deviceName}, {(isPlaying ? "playing" : "stopped")})";
	}

	public class Sprite : Object
	{
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode { One = 1, OneMinusSrcAlpha = 10 }
}
