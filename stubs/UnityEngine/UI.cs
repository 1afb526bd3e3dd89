// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events): the widgets hold their
// values; the host clicks buttons, picks dropdown entries and types into input fields.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() => listeners.ForEach(call => call());
	}

	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) => listeners.ForEach(call => call(arg0));
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour
	{
		public Material material = new Material();
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Button : MonoBehaviour
	{
		public UnityEvent onClick = new UnityEvent();
	}

	/// <summary>Setting the text, by code or by typing, fires onValueChanged when it changes.</summary>
	public class InputField : MonoBehaviour
	{
		private string value = "";
		public bool isFocused;
		public UnityEvent<string> onValueChanged = new UnityEvent<string>();

		public string text {
			get => value;
			set {
				if (this.value != value) {
					this.value = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class Dropdown : MonoBehaviour
	{
		public class OptionData
		{
			public string text;

			public override string ToString() => text;
		}

		public int value;
		public List<OptionData> options = new List<OptionData>();

		public void ClearOptions() => options.Clear();
		public void AddOptions(List<string> names) => options.AddRange(names.ConvertAll(n => new OptionData { text = n }));
	}
}
