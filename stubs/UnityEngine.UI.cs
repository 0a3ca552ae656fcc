// Stand-in for Unity's UI package (UnityEngine.UI): texts, images and buttons as plain components.
using System;

namespace UnityEngine.UI {

	public class RectTransform {
		public Vector2 offsetMax, offsetMin;
	}

	public class Text : Component {
		public string text = string.Empty;
		public Color color;
		RectTransform rect = new RectTransform();
		public RectTransform rectTransform { get { return rect; } }
	}

	public class Image : Component {
		public float fillAmount = 1f;
		public Sprite sprite;
	}

	/// <summary>onClick is what the scene wires to a handler; the host calls it.</summary>
	public class Button : Component {
		public bool interactable = true;
		public Action onClick;
	}
}
