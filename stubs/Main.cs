// The start: with --server the server stand-in, else the Godot engine's part for the login scene.
using Godot;

public static class Program
{
	// Builds the login scene as its scene file would
	public static (connector scene, textureButtonScript login, textureButtonScript logout) LoadLoginScene(string host, int port, string zone)
	{
		var scene = new connector
		{
			host = host, tcpPort = port, zone = zone, loginPanel = new Control(),
			mainPanel = new Control { Visible = false }, errorText = new LineEdit(), nameInput = new LineEdit()
		};
		var buttons = new[] { "OnLoginButtonClick", "OnLogoutButtonClick" }.Select(callback => new textureButtonScript { scriptNode = scene, callbackName = callback }).ToArray();
		foreach (var button in buttons)
		{
			button.button = button;
			button._Ready();
		}
		return (scene, buttons[0], buttons[1]);
	}

	public static void Main(string[] args)
	{
		if (args[0] == "--server")
		{
			new SfsServer(int.Parse(args[1]), args[2], args[3..]);
			Thread.Sleep(Timeout.Infinite);
		}
		var (scene, login, logout) = LoadLoginScene(args[0], int.Parse(args[1]), args[2]);
		void Frame()
		{
			scene._Process(0);
			// Any requested scene reloads the login scene here, while the engine would load the
			// requested file.
			if (scene.GetTree().ChangedToFile != null)
			{
				Console.WriteLine("scene: " + scene.GetTree().ChangedToFile);
				scene.GetTree().ChangedToFile = null;
				(scene, login, logout) = LoadLoginScene(args[0], int.Parse(args[1]), args[2]);
			}
		}
		string shown = null;
		for (string line; (line = Console.ReadLine()) != null;)
		{
			Frame();
			if (line == "/logout")
				logout.EmitSignal("pressed");
			else
			{
				scene.nameInput.Text = line;
				login.EmitSignal("pressed");
			}
			Frame();
			string state = $"login panel: {scene.loginPanel.Visible}, main panel: {scene.mainPanel.Visible}, error: '{scene.errorText.Text}', grid: {PackagesManager.Instance.Width}x{PackagesManager.Instance.Height}";
			if (state != shown)
				Console.WriteLine(shown = state);
		}
		scene._Notification(Node.NotificationWMCloseRequest);
		Console.WriteLine("quit: " + scene.GetTree().QuitAsked);
	}
}
