// Stand-in for the Unity engine: Input, Screen, Camera, PlayerPrefs, Resources, TextAsset, Debug, Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	// One pointer (mouse button 0 and touch 0), set through Engine.Pointer and sampled once a frame.
	public static class Input
	{
		static Vector2 wanted, last;
		static bool wantedPressed, pressed, down, up;
		static Touch touch;

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return pressed || up ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
			return touch;
		}
		/// <summary>
		/// Only button 0 can read true here; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && pressed; }

		internal static void Set(Vector2 position, bool isPressed) { wanted = position; wantedPressed = isPressed; }
		internal static void NextFrame()
		{
			down = wantedPressed && !pressed;
			up = !wantedPressed && pressed;
			pressed = wantedPressed;
			Vector2 delta = down ? new Vector2(0f, 0f) : wanted - last;
			TouchPhase phase = down ? TouchPhase.Began : up ? TouchPhase.Ended
				: delta.x != 0f || delta.y != 0f ? TouchPhase.Moved : TouchPhase.Stationary;
			touch = new Touch { position = wanted, phase = phase };
			mousePosition = new Vector3(wanted.x, wanted.y, 0f);
			last = wanted;
		}
		internal static void Reset()
		{
			wanted = last = new Vector2(0f, 0f);
			wantedPressed = pressed = down = up = false;
			touch = default(Touch);
			mousePosition = new Vector3(0f, 0f, 0f);
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
		/// <summary>
		/// Applies at once and ignores fullscreen; Unity switches resolution only when the current
		/// frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;

		// Orthographic: the screen maps to a view 2 * orthographicSize high, centred on the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			// Uses this orthographic mapping even when orthographic is false, and ignores the
			// camera's rotation, unlike Unity.
			Vector3 c = transform.position;
			float k = 2f * orthographicSize / Screen.height;
			return new Vector3(c.x + (position.x - Screen.width / 2f) * k, c.y + (position.y - Screen.height / 2f) * k, c.z + position.z);
		}
	}

	// Kept in memory and written through to Engine.PrefsFile (a JSON object of strings) when set.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();

		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out string v) ? v : defaultValue;
		}
		/// <summary>
		/// Written to the file on each change; Unity writes only on PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetString(string key, string value) { values[key] = value; Write(); }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (values.Remove(key)) Write(); }

		static void Write()
		{
			if (Engine.PrefsFile == null) return;
			string dir = Path.GetDirectoryName(Path.GetFullPath(Engine.PrefsFile));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Engine.PrefsFile, JsonSerializer.Serialize(values));
		}
		internal static void Load()
		{
			values = new Dictionary<string, string>();
			if (Engine.PrefsFile != null && File.Exists(Engine.PrefsFile))
				values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Engine.PrefsFile)) ?? values;
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			return Engine.resources.TryGetValue(path, out Object o) ? o : null;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Logger
	{
		public bool logEnabled = true;
	}

	public static class Debug
	{
		public static Logger unityLogger { get; } = new Logger();
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		static void Write(string kind, object message)
		{
			if (unityLogger.logEnabled) Console.WriteLine(kind + message);
		}
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static void Quit() { Engine.QuitRequested = true; }
	}
}
