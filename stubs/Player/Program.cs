// Stand-in for the Unity player: loads the launcher scene, runs frames, and reads typed lines as a user's input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Program
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private static int _exceptions;

		public static int Main(string[] args)
		{
			int frames = Option(args, "--frames", -1);
			string expect = args.SkipWhile(a => a != "--expect").Skip(1).FirstOrDefault();
			Debug.Logged += (text, type) => { if (type == LogType.Exception) _exceptions++; };

			// The player loads the game's scripts, as Unity loads Assembly-CSharp.
			Assembly.Load("Assembly-CSharp");
			SceneManager.LoadScene("ApplicationLauncher", LoadSceneMode.Single);
			if (frames >= 0)
			{
				// Runs the given number of frames and then quits, where a Unity player keeps
				// running until it is quit.
				PlayerLoop.Run(frames);
				PrintScenes();
				bool reached = expect == null || Roots().Any(r => r.GetType().Name == expect);
				Console.WriteLine(reached ? "reached " + expect : "did not reach " + expect);
				Quit();
				return _exceptions == 0 && reached ? 0 : 1;
			}

			Console.WriteLine("commands: frames N | tap Root._field | tap Root.Method [args] | scenes | quit");
			string line;
			while (!UnityEngine.Application.QuitRequested && (line = Console.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				switch (words[0])
				{
					case "frames":
					case "f":
						PlayerLoop.Run(words.Length > 1 ? int.Parse(words[1]) : 1);
						break;
					case "tap":
						if (words.Length > 1) Tap(words[1], words.Skip(2).ToArray());
						PlayerLoop.Run(1);
						break;
					case "scenes":
						PrintScenes();
						break;
					case "quit":
						Quit();
						return 0;
					default:
						Console.WriteLine("unknown command: " + words[0]);
						break;
				}
			}
			Quit();
			return 0;
		}

		private static int Option(string[] args, string name, int fallback)
		{
			int i = Array.IndexOf(args, name);
			return i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : fallback;
		}

		private static void Quit()
		{
			if (!UnityEngine.Application.QuitRequested) UnityEngine.Application.Quit();
		}

		private static IEnumerable<MonoBehaviour> Roots()
		{
			return SceneManager.LoadedScenes.SelectMany(s => s.GetRootGameObjects()).SelectMany(g => g.GetComponents<MonoBehaviour>());
		}

		/// <summary>Taps a button that a loaded root holds: "HomeRoot._playButton" invokes that field's onClick. A button the scene wires to one of
		/// the root's methods is tapped by that method's name and arguments: "MainMenuHudRoot.OnLivesPressed".</summary>
		private static void Tap(string target, string[] arguments)
		{
			string[] parts = target.Split('.');
			MonoBehaviour root = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => m.GetType().Name == parts[0]);
			if (root == null)
			{
				Console.WriteLine("no loaded root " + parts[0]);
				return;
			}
			object value = root;
			foreach (string name in parts.Skip(1))
			{
				FieldInfo field = null;
				for (Type t = value.GetType(); t != null && field == null; t = t.BaseType) field = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
				MethodInfo method = field == null ? value.GetType().GetMethods(Fields).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arguments.Length) : null;
				if (method != null)
				{
					ParameterInfo[] parameters = method.GetParameters();
					try { method.Invoke(value, arguments.Select((a, i) => Argument(a, parameters[i].ParameterType)).ToArray()); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
					return;
				}
				if (field == null)
				{
					Console.WriteLine("no field or method " + name + " on " + value.GetType().Name);
					return;
				}
				value = field.GetValue(value);
			}
			object onClick = value?.GetType().GetProperty("onClick")?.GetValue(value) ?? value?.GetType().GetField("onClick", Fields)?.GetValue(value);
			if (onClick == null)
			{
				Console.WriteLine(target + " is no button");
				return;
			}
			// The button's listeners are invoked directly, not through an input event, so a button
			// that is inactive, covered or not interactable is still tapped.
			onClick.GetType().GetMethod("Invoke", Type.EmptyTypes).Invoke(onClick, null);
		}

		/// <summary>A typed argument: a number, a name of an enum value, "true"/"false"; for a nullable parameter, its value type.</summary>
		private static object Argument(string text, Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type);
		}

		private static void PrintScenes()
		{
			foreach (Scene scene in SceneManager.LoadedScenes)
			{
				Console.WriteLine("scene " + scene.name);
				foreach (GameObject go in scene.GetRootGameObjects())
				{
					Console.WriteLine("  root " + go.name + ": " + string.Join(", ", go.GetComponents<MonoBehaviour>().Select(m => m.GetType().Name)));
					foreach (Component c in go.GetComponentsInChildren<Component>())
					{
						PropertyInfo text = c.GetType().GetProperty("text", typeof(string));
						string value = text?.GetValue(c) as string;
						if (!string.IsNullOrEmpty(value)) Console.WriteLine("    " + c.gameObject.name + ": " + value);
					}
				}
			}
		}
	}
}
