/*
 * Parses each typed line into words, checks the command name and argument count against the usage
 * table, then hands the words to a switch that writes directly into the stubbed engine and SteamVR
 * state: device slots, held keys, screen size, time scale and the webcam list. The UI commands
 * find objects by path, and click, select and type also require the object to be active; call
 * reaches any method by reflection. Only frames advances the engine, so every other command just
 * changes state that the next frames read. show prints objects' public members through a
 * reflection walk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The user's input, one typed command a line: devices, poses, buttons and keys as the headset and
/// keyboard would give them, clicks and typing on the UI, and frames of the engine's loop.
/// </summary>
public static class Commands
{
	/// <summary>
	/// A word in brackets is optional and is left out of Run's length check, so pose needs seven
	/// arguments and call two; an empty string, as for pause, needs none.
	/// </summary>
	private static readonly Dictionary<string, string> usage = new Dictionary<string, string> {
		["webcam"] = "NAME", ["connect"] = "I MODEL SERIAL", ["disconnect"] = "I", ["pose"] = "I X Y Z RX RY RZ",
		["press"] = "I trigger|grip|menu", ["release"] = "I trigger|grip|menu", ["key"] = "KEY", ["unkey"] = "KEY",
		["screen"] = "W H", ["pause"] = "", ["resume"] = "", ["click"] = "PATH", ["select"] = "PATH N",
		["type"] = "PATH TEXT", ["call"] = "PATH METHOD [ARG]", ["frames"] = "N", ["show"] = "PATH|gui|clipboard|device [I]"
	};

	/// <summary>The real time a frame takes: the player runs at the engine's 60 frames a second, tests at once.</summary>
	public static int frameMilliseconds;

	/// <summary>Runs one command; a mistake is printed with the reason, and the run goes on.</summary>
	public static void Run(string line)
	{
		// A quoted run becomes one word without its quotes, and anything else splits on
		// whitespace: type Canvas/ConfigDisplay/InputField "a  b" gives three words, the last
		// keeping both spaces.
		string[] a = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
		if (a.Length == 0 || a[0].StartsWith("#")) {
			return;
		}
		try {
			if (!usage.TryGetValue(a[0], out string words)) {
				throw new ArgumentException("unknown command; the commands are " + string.Join(", ", usage.Keys));
			}
			// a also holds the command, so the line needs more words than the required count: pose
			// needs eight words in all.
			if (a.Length <= words.Split(' ', StringSplitOptions.RemoveEmptyEntries).Count(w => !w.StartsWith("["))) {
				throw new ArgumentException("usage: " + a[0] + " " + words);
			}
			// rest rejoins the arguments with single spaces, also skipping the path for type, so
			// webcam HD Cam and webcam "HD Cam" both name the camera HD Cam.
			Execute(a, string.Join(" ", a.Skip(a[0] == "type" ? 2 : 1)));
		} catch (Exception e) {
			// Reflection wraps what a called method throws in TargetInvocationException, so the
			// inner message is printed; any failure, parse errors included, ends only this line.
			Console.WriteLine("error in '" + line + "': " + (e is TargetInvocationException t ? t.InnerException : e).Message);
		}
	}

	private static void Execute(string[] a, string rest)
	{
		switch (a[0]) {
		case "webcam":
			WebCamTexture.devices = WebCamTexture.devices.Append(new WebCamDevice { name = rest }).ToArray();
			break;
		case "connect":
			Device(a[1]).connected = true;
			Device(a[1]).model = a[2];
			Device(a[1]).serial = a[3];
			break;
		case "disconnect":
			Device(a[1]).connected = false;
			break;
		case "pose":
			// Scene.Build sets the invariant culture, so the numbers take a dot as the decimal
			// point; the angles are degrees.
			float[] f = a.Skip(2).Select(float.Parse).ToArray();
			Device(a[1]).position = new Vector3(f[0], f[1], f[2]);
			Device(a[1]).rotation = Quaternion.Euler(f[3], f[4], f[5]);
			break;
		case "press":
			// Only the held mask changes here; the stubbed controller copies it at its first read
			// in a frame, so a press and release with no frames between them is never seen.
			Device(a[1]).buttons |= Button(a[2]);
			break;
		case "release":
			Device(a[1]).buttons &= ~Button(a[2]);
			break;
		case "key":
			Input.keys.Add(Enum.Parse<KeyCode>(a[1], true));
			break;
		case "unkey":
			Input.keys.Remove(Enum.Parse<KeyCode>(a[1], true));
			break;
		case "screen":
			Screen.width = int.Parse(a[1]);
			Screen.height = int.Parse(a[2]);
			break;
		case "pause":
		case "resume":
			// A zero time scale makes deltaTime zero, so frames still run their updates while
			// Time.time stands still.
			Time.timeScale = a[0] == "pause" ? 0 : 1;
			break;
		case "click":
			Live(a[1]).GetComponent<Button>().onClick.Invoke();
			break;
		case "select":
			Dropdown dropdown = Live(a[1]).GetComponent<Dropdown>();
			int n = int.Parse(a[2]);
			// An index out of range is refused with the list of options, each shown as its index
			// and text.
			dropdown.value = n >= 0 && n < dropdown.options.Count ? n : throw new ArgumentException("the options are " + string.Join(", ", dropdown.options.Select((o, i) => i + " " + o.text)));
			break;
		case "type":
			InputField field = Live(a[1]).GetComponent<InputField>();
			// The text is set between focusing and unfocusing the field, as a user's edit would
			// do.
			field.isFocused = true;
			field.text = rest;
			field.isFocused = false;
			break;
		case "call":
			Call(Find(a[1]), a[2], a.Length > 3 ? a[3] : null);
			break;
		case "frames":
			// Each frame is followed by a sleep: Program sets 1000 / 60, which integer division
			// makes 16 ms; left at 0, frames run back to back.
			for (int i = int.Parse(a[1]); i > 0; i--) {
				Engine.Frame();
				System.Threading.Thread.Sleep(frameMilliseconds);
			}
			break;
		case "show":
			Show(a);
			break;
		}
	}

	/// <summary>An object, active or not, whose name and last parents' names are the path's.</summary>
	public static GameObject Find(string path) => GameObject.all.Find(g => g.transform.EndsWith(path)) ?? throw new ArgumentException("no object " + path);

	/// <summary>
	/// Find takes the first match, so where names repeat, as ErrorText does under Canvas and
	/// ControllerSelect, a longer path picks one; ControllerSelect starts inactive, so its buttons
	/// can't be clicked until it is activated.
	/// </summary>
	private static GameObject Live(string path) => Find(path) is GameObject go && go.activeInHierarchy ? go : throw new ArgumentException(path + " is not active");

	/// <summary>
	/// Slots run 0 to 15, with 0 the headset; any other index throws, and Run reports it.
	/// </summary>
	private static SteamVR.TrackedDevice Device(string index) => SteamVR.devices[int.Parse(index)];

	private static ulong Button(string name) => name switch {
		"trigger" => SteamVR_Controller.ButtonMask.Trigger,
		"grip" => SteamVR_Controller.ButtonMask.Grip,
		"menu" => SteamVR_Controller.ButtonMask.ApplicationMenu,
		_ => throw new ArgumentException("the buttons are trigger, grip and menu")
	};

	/// <summary>Delivers what the editor or the engine would: a toggle's value, a trigger collider's enter or exit.</summary>
	private static void Call(GameObject go, string method, string argument)
	{
		foreach (Component c in go.GetComponents<Component>()) {
			// Components are tried in order and the first one with the method wins; a name with
			// overloads makes GetMethod throw an ambiguity error.
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) {
				// Engine object parameters get null and the others get the argument converted to
				// their type, so 1.5 reaches a float parameter; with no ARG, a value-type
				// parameter can't convert and the call fails.
				m.Invoke(c, Array.ConvertAll(m.GetParameters(), p => typeof(UnityEngine.Object).IsAssignableFrom(p.ParameterType) ? null : Convert.ChangeType(argument, p.ParameterType)));
				return;
			}
		}
		throw new ArgumentException("no method " + method + " on " + go.name);
	}

	private static void Show(string[] a)
	{
		if (a[1] == "clipboard") {
			Console.WriteLine(GUIUtility.systemCopyBuffer);
		} else if (a[1] == "gui") {
			// labels holds only what the last frame's OnGUI drew, so at least one frame must run
			// first.
			GUI.labels.ForEach(l => Console.WriteLine($"label {l.position} font {l.fontSize}: {l.text}"));
		} else if (a[1] == "device") {
			Console.WriteLine("device " + a[2] + ": " + Values(Device(a[2])));
		} else {
			List<GameObject> found = GameObject.all.FindAll(g => g.transform.EndsWith(a[1]));
			if (found.Count == 0) {
				throw new ArgumentException("no object " + a[1]);
			}
			foreach (GameObject go in found) {
				Console.WriteLine(a[1] + (go.activeInHierarchy ? " active" : " inactive"));
				foreach (Component c in go.GetComponents<Component>()) {
					Console.WriteLine("  " + c.GetType().Name + ": " + Values(c));
				}
			}
		}
	}

	/// <summary>The public fields and properties that the object's own types declare, but for the engine's derived ones.</summary>
	private static string Values(object o)
	{
		List<string> values = new List<string>();
		for (Type type = o.GetType(); type != typeof(object) && type != typeof(Component); type = type.BaseType) {
			foreach (MemberInfo m in type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
				if (m is FieldInfo field) {
					values.Add(m.Name + "=" + Format(field.GetValue(o)));
				} else if (m is PropertyInfo p && p.GetIndexParameters().Length == 0 && (p.CanWrite || p.DeclaringType.Assembly != typeof(Camera).Assembly)) {
					values.Add(m.Name + "=" + Format(p.GetValue(o)));
				}
			}
		}
		return string.Join(", ", values);
	}

	/// <summary>
	/// string must come before IEnumerable, since a string is also a sequence of chars; nested
	/// collections recurse, so a list of 1 and 2 shows as [1, 2].
	/// </summary>
	private static string Format(object value) => value switch {
		null => "null",
		string s => s.Contains('\n') ? "\n" + s : s,
		IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]",
		_ => value.ToString()
	};
}
