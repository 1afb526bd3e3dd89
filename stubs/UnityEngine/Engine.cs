// Stand-in for the Unity engine's runtime: the frame loop the host calls, and Time, Screen, Input,
// Debug, Application, GUI, GUIUtility, Resources and WWW, with what the host sets or reads.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>The engine's frame loop, which the host (player or test) calls once a frame.</summary>
	public static class Engine
	{
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Empties the scene and sets the clock and host inputs back to their start.</summary>
		public static void Reset()
		{
			GameObject.all.Clear();
			coroutines.Clear();
			Time.time = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
			Input.keys.Clear();
			Screen.width = 1920;
			Screen.height = 1080;
			GUI.labels.Clear();
			GUIUtility.systemCopyBuffer = "";
			WebCamTexture.devices = new WebCamDevice[0];
		}

		public static void Frame()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			GameObject[] objects = GameObject.all.ToArray();
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in objects) {
				if (go.transform.parent == null) {
					Wake(go);
				}
				behaviours.AddRange(go.GetComponents<MonoBehaviour>());
			}
			foreach (MonoBehaviour b in behaviours) {
				if (b.live && !b.started) {
					b.started = true;
					Send(b, "Start");
				}
			}
			behaviours.ForEach(b => Send(b, "Update"));
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.owner.gameObject.activeInHierarchy) {
					c.done = true;
				} else if (!c.done && c.ready) {
					c.Step();
				}
			}
			coroutines.RemoveAll(c => c.done);
			behaviours.FindAll(b => b.GetComponent<Camera>() != null).ForEach(b => Send(b, "OnPostRender"));
			GUI.labels.Clear();
			behaviours.ForEach(b => Send(b, "OnGUI"));
		}

		/// <summary>Sends OnEnable to each behaviour under the object that has become active and enabled.</summary>
		internal static void Wake(GameObject go)
		{
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>()) {
				if (b.live != b.awake) {
					b.awake = b.live;
					if (b.live) {
						Send(b, "OnEnable");
					}
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				Wake(child.gameObject);
			}
		}

		/// <summary>Calls the method of that name, public or not, on a live behaviour; what it throws is logged.</summary>
		private static void Send(MonoBehaviour b, string message)
		{
			if (!b.live || (!b.started && message != "OnEnable")) {
				return;
			}
			Type type = b.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo method)) {
				messages[(type, message)] = method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			}
			try {
				method?.Invoke(b, null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}
	}

	public static class Time
	{
		public static float time;
		public static float timeScale = 1;
		public static int frameCount;
		public static float deltaTime => timeScale / 60f;
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
	}

	public enum KeyCode
	{
		A, D, E, F, G, H, I, J, K, L, O, Q, R, S, T, U, W, Y, Equals, Minus, LeftShift, RightShift, LeftAlt, RightAlt
	}

	public static class Input
	{
		/// <summary>The keys the host holds down.</summary>
		public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) => keys.Contains(key);
	}

	/// <summary>Writes to standard error, as the engine writes its player log.</summary>
	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
	}

	public static class Application
	{
		/// <summary>The player settings' product name, which the host sets.</summary>
		public static string productName = "";

		/// <summary>Prints the address, as there is no browser to open it in.</summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
	}

	public static class Resources
	{
		/// <summary>There is no Resources folder, so nothing is found.</summary>
		public static Object Load(string path) => null;
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public bool stretchWidth, wordWrap;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		/// <summary>What the last frame's OnGUI drew.</summary>
		public static readonly List<(Rect position, string text, int fontSize)> labels = new List<(Rect, string, int)>();

		public static void Label(Rect position, string text, GUIStyle style) => labels.Add((position, text, style.fontSize));
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer = "";
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	/// <summary>A real HTTP GET; HttpClient takes its proxy from http_proxy or HttpClient.DefaultProxy.</summary>
	public class WWW
	{
		private static readonly HttpClient client = new HttpClient();
		private readonly Task<string> request;

		public WWW(string url) => request = client.GetStringAsync(url);

		public bool isDone => request.IsCompleted;
		public string error => !request.IsCompleted || request.IsCompletedSuccessfully ? null : request.Exception?.InnerException.Message ?? "request cancelled";
		public string data => request.IsCompletedSuccessfully ? request.Result : "";
	}
}
