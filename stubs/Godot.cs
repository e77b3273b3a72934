// Stand-in for the Godot engine's API as src/ uses it; the engine itself can't run here.
using System.Reflection;

namespace Godot
{
	public class ExportAttribute : Attribute { }

	public class ExportCategoryAttribute(string name) : Attribute { }

	public class GodotObject
	{
		public void Call(string method) =>
			GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
	}

	public class SceneTree
	{
		public string ChangedToFile;
		public bool QuitAsked;

		/// <summary>
		/// This stub only records the path, while Godot's ChangeSceneToFile loads that scene file
		/// and switches to it.
		/// </summary>
		public void ChangeSceneToFile(string path) => ChangedToFile = path;

		/// <summary>
		/// This stub only sets a flag, while Godot's Quit ends the application.
		/// </summary>
		public void Quit() => QuitAsked = true;
	}

	public class Node : GodotObject
	{
		public const int NotificationWMCloseRequest = 1006;
		static readonly SceneTree tree = new();

		public virtual void _Ready() { }

		public virtual void _Process(double delta) { }

		public virtual void _Notification(int what) { }

		public SceneTree GetTree() => tree;
	}

	public class Control : Node
	{
		public bool Visible { get; set; } = true;
	}

	public class LineEdit : Control
	{
		public string Text { get; set; } = "";
	}

	public class TextureButton : Control
	{
		public event Action Pressed;

		public void EmitSignal(string signal)
		{
			if (signal == "pressed")
				Pressed?.Invoke();
		}
	}

	public static class OS
	{
		public static string GetName() =>
			OperatingSystem.IsWindows() ? "Windows" : OperatingSystem.IsMacOS() ? "macOS" : "Linux";
	}
}
