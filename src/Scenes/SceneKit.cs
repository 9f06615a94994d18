using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

// Makes the blank UI objects that the two scenes are built from, as a scene file would hold them.
// Art is a blank placeholder: a 1x1 texture and a sprite made from it.
public static class SceneKit
{
	static Texture2D blank;

	public static Texture2D BlankTexture()
	{
		if (blank == null)
			blank = new Texture2D(1, 1);
		return blank;
	}

	public static Sprite BlankSprite()
	{
		return Sprite.Create(BlankTexture(), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
	}

	public static GameObject Node(string name, Transform parent)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	public static T Add<T>(string name, Transform parent) where T : Component
	{
		return Node(name, parent).AddComponent<T>();
	}

	public static Text Label(string name, Transform parent, string text)
	{
		Text label = Add<Text>(name, parent);
		label.text = text;
		return label;
	}

	public static Image Picture(string name, Transform parent)
	{
		Image image = Add<Image>(name, parent);
		image.sprite = BlankSprite();
		return image;
	}

	// A button with an Image and, when a caption is given, a Text child named "Text".
	public static Button Button(string name, Transform parent, string caption, UnityAction onClick)
	{
		Image image = Picture(name, parent);
		Button button = image.gameObject.AddComponent<Button>();
		button.image = image;
		button.targetGraphic = image;
		if (caption != null)
			Label("Text", button.transform, caption);
		if (onClick != null)
			button.onClick.AddListener(onClick);
		return button;
	}

	// An input field with its Text child "Text" and a "Placeholder".
	public static InputField Input(string name, Transform parent)
	{
		InputField field = Picture(name, parent).gameObject.AddComponent<InputField>();
		field.textComponent = Label("Text", field.transform, "");
		field.placeholder = Label("Placeholder", field.transform, "");
		return field;
	}

	public static CanvasGroup Group(string name, Transform parent)
	{
		return Add<CanvasGroup>(name, parent);
	}

	// Prefabs are active objects kept under this inactive holder: they neither run nor show,
	// and their copies start active.
	public static Transform PrefabHolder()
	{
		GameObject holder = new GameObject("Prefabs");
		holder.SetActive(false);
		return holder.transform;
	}

	public static Canvas Canvas()
	{
		GameObject go = new GameObject("Canvas", typeof(RectTransform));
		Canvas canvas = go.AddComponent<Canvas>();
		go.AddComponent<CanvasScaler>();
		go.AddComponent<GraphicRaycaster>();
		return canvas;
	}

	public static Camera MainCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}
}
