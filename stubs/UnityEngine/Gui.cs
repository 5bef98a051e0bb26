// Stand-in for Unity's IMGUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin) (headless engine): records drawn texts, answers host button presses.
using System;

namespace UnityEngine
{
	public class GUI
	{
		internal static bool Draw(string text)
		{
			EngineHost.GuiTexts.Add(text);
			if (EngineHost.s_pressedGui == null || EngineHost.s_pressedGui != text) return false;
			EngineHost.s_pressedGui = null;
			return true;
		}
		internal static int Pick(int selected, string[] texts)
		{
			int r = selected;
			for (int i = 0; i < texts.Length; i++) if (Draw(texts[i])) r = i;
			return r;
		}
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static bool changed { get; set; }
		public static void Label(Rect position, string text) { EngineHost.GuiTexts.Add(text); }
		public static void Label(Rect position, string text, GUIStyle style) { EngineHost.GuiTexts.Add(text); }
		public static void Label(Rect position, GUIContent content) { EngineHost.GuiTexts.Add(content.text); }
		public static void Box(Rect position, string text) { EngineHost.GuiTexts.Add(text); }
		public static bool Button(Rect position, string text) { return Draw(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Draw(text); }
		public static bool Button(Rect position, GUIContent content) { return Draw(content.text); }
		public static string TextField(Rect position, string text) { EngineHost.GuiTexts.Add(text); return text; }
		public static bool Toggle(Rect position, bool value, string text) { return Draw(text) ? !value : value; }
		public static int Toolbar(Rect position, int selected, string[] texts) { return Pick(selected, texts); }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DragWindow() { }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
	}

	public sealed class GUILayoutOption { }

	public class GUILayout
	{
		static readonly GUILayoutOption s_opt = new GUILayoutOption();
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void Label(string text, params GUILayoutOption[] options) { EngineHost.GuiTexts.Add(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { EngineHost.GuiTexts.Add(text); }
		public static void Box(string text, params GUILayoutOption[] options) { EngineHost.GuiTexts.Add(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Draw(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Draw(text); }
		public static string TextField(string text, params GUILayoutOption[] options) { EngineHost.GuiTexts.Add(text); return text; }
		public static string TextArea(string text, params GUILayoutOption[] options) { EngineHost.GuiTexts.Add(text); return text; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Draw(text) ? !value : value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return GUI.Pick(selected, texts); }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return GUI.Pick(selected, texts); }
		public static GUILayoutOption Width(float w) { return s_opt; }
		public static GUILayoutOption Height(float h) { return s_opt; }
		public static GUILayoutOption MinWidth(float w) { return s_opt; }
		public static GUILayoutOption MaxWidth(float w) { return s_opt; }
		public static GUILayoutOption MinHeight(float h) { return s_opt; }
		public static GUILayoutOption MaxHeight(float h) { return s_opt; }
		public static GUILayoutOption ExpandWidth(bool e) { return s_opt; }
		public static GUILayoutOption ExpandHeight(bool e) { return s_opt; }
	}

	[Serializable]
	public sealed class GUIStyle
	{
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; alignment = other.alignment; wordWrap = other.wordWrap; }
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText;
		public Font font;
		public GUIStyleState normal = new GUIStyleState();
		public Vector2 CalcSize(GUIContent c) { return new Vector2(c.text.Length * 8f, 16f); }
	}
	[Serializable]
	public sealed class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}
	public sealed class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(string text, Texture image) { this.text = text ?? ""; this.image = image; }
		public static GUIContent none { get { return new GUIContent(); } }
	}
	public sealed class GUISkin : Object
	{
		public Font font;
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(), textField = new GUIStyle(), window = new GUIStyle();
	}
}
