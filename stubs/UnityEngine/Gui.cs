// Stand-in for Unity's IMGUI (GUI, GUILayout) (headless engine): records drawn texts, answers host button presses.
using System.Collections.Generic;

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
		public static void Label(Rect position, string text) { EngineHost.GuiTexts.Add(text); }
		public static bool Button(Rect position, string text) { return Draw(text); }
	}

	public sealed class GUILayoutOption { }

	public class GUILayout
	{
		static readonly GUILayoutOption s_opt = new GUILayoutOption();
		/// <summary>
		/// The Rect and every GUILayoutOption passed to layout calls are ignored, since nothing is
		/// measured or placed.
		/// </summary>
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(string text, params GUILayoutOption[] options) { EngineHost.GuiTexts.Add(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Draw(text); }
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			List<string> t = EngineHost.GuiTexts;
			if (EngineHost.s_typedGui != null && t.Count > 0 && t[t.Count - 1] == EngineHost.s_typedGui[0]) { text = EngineHost.s_typedGui[1]; EngineHost.s_typedGui = null; }
			t.Add(text);
			return text;
		}
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Draw(text) ? !value : value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return GUI.Pick(selected, texts); }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return GUI.Pick(selected, texts); }
		/// <summary>
		/// Unity returns an option that carries the given size. Here every sizing call returns the
		/// same shared, empty option and drops the value.
		/// </summary>
		public static GUILayoutOption Width(float w) { return s_opt; }
		public static GUILayoutOption Height(float h) { return s_opt; }
		public static GUILayoutOption MinWidth(float w) { return s_opt; }
		public static GUILayoutOption MaxWidth(float w) { return s_opt; }
	}
}
