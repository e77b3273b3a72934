/*
 * Runs the login scene from Program.LoadLoginScene against a fresh SfsServer in zone
 * "BasicExamples" whose login reply carries a 12 by 8 grid. Each test types a name, fires the
 * login button's "pressed" signal, then calls _Process once to deliver the queued SmartFox events
 * to the scene. The constructor swaps in a new SmartFox client, clears UseHTTPS and resets the
 * scene tree's flags, because Constants.Instance and the tree are static and would carry state
 * between tests. Dispose stops the server.
 */
using Godot;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Util;
using Xunit;

// The login scene's jobs, against the server stand-in
public class LoginSceneTests : IDisposable
{
	/// <summary>
	/// Port 0 lets the system choose a free port, which the tests read back through server.Port.
	/// </summary>
	readonly SfsServer server = new(0, "BasicExamples", "width=12", "height=8");
	readonly connector scene;
	readonly textureButtonScript login, logout;

	public LoginSceneTests()
	{
		Constants.Instance.SFSConnection = new SmartFox();
		Constants.Instance.UseHTTPS = false;
		(scene, login, logout) = Program.LoadLoginScene("127.0.0.1", server.Port, "BasicExamples");
		scene.GetTree().ChangedToFile = null;
		scene.GetTree().QuitAsked = false;
	}

	public void Dispose() => server.Stop();

	void LogIn(string name)
	{
		scene.nameInput.Text = name;
		login.EmitSignal("pressed");
		// ProcessEvents keeps dequeuing until the queue is empty, so events that listeners queue
		// during this call are delivered in it too.
		scene._Process(0);
	}

	[Fact]
	public void LoginShowsMainPanelAndKeepsTheGridOrResetsIt()
	{
		LogIn("alice");
		Assert.False(scene.loginPanel.Visible);
		Assert.True(scene.mainPanel.Visible);
		Assert.Equal(12, PackagesManager.Instance.Width);
		Assert.Equal(8, PackagesManager.Instance.Height);

		var noGrid = new SfsServer(0, "BasicExamples");
		Constants.Instance.SFSConnection = new SmartFox();
		// Through the HTTP tunnel, on the HTTP port
		(scene.useHttpTunnel, scene.httpPort) = (true, noGrid.Port);
		LogIn("bob");
		noGrid.Stop();
		// The second server's login reply has no grid pairs, so its data object is empty, and the
		// width of 12 from the first login must be back to 0.
		Assert.Equal(0, PackagesManager.Instance.Width);
	}

	[Fact]
	public void InvalidNameShowsErrorWithoutConnecting()
	{
		LogIn("ab");
		Assert.StartsWith("Please enter a valid User Name", scene.errorText.Text);
		Assert.False(Constants.Instance.SFSConnection.IsConnected);
	}

	[Fact]
	public void NothingListeningShowsConnectErrorAndRetryLogsInOnce()
	{
		// Nothing listens on port 0, so the connection is refused, and the message shows the
		// socket error code by name.
		scene.tcpPort = 0;
		LogIn("alice");
		Assert.Equal("Can't connect to host: 127.0.0.1, error code: ConnectionRefused", scene.errorText.Text);
		scene.tcpPort = server.Port;
		LogIn("alice");
		// An empty error shows that the failed attempt left "alice" unregistered on the server, or
		// she would be refused as already logged in.
		Assert.Equal("", scene.errorText.Text);
	}

	[Fact]
	public void RefusedLoginShowsServerMessage()
	{
		scene.zone = "Other";
		LogIn("alice");
		// The server's loginError text reaches the scene as errorMessage and is shown unchanged.
		Assert.Equal("Zone Other does not exist", scene.errorText.Text);
		Assert.True(scene.loginPanel.Visible);
	}

	[Fact]
	public void LogoutLetsTheNameLogInAgain()
	{
		LogIn("alice");
		logout.EmitSignal("pressed");
		LogIn("alice");
		// Logging out removed "alice" from the server's users, so the second login is not refused.
		Assert.Equal("", scene.errorText.Text);
	}

	[Fact]
	public void DroppedConnectionRemovesListenersAndReloadsLoginScene()
	{
		LogIn("alice");
		SmartFox sfs = Constants.Instance.SFSConnection;
		sfs.Disconnect();
		// Disconnect queued CONNECTION_LOST, and this call delivers it to the scene.
		scene._Process(0);
		Assert.Equal("res://scenes/login/login.tscn", scene.GetTree().ChangedToFile);

		// A later connection or login no longer reaches this scene
		sfs.Connect("127.0.0.1", server.Port, ConnectionMode.SocketClient);
		sfs.Send(new LoginRequest("alice", "", "Other"));
		scene._Process(0);
		// The loginError for zone "Other" would set an error text, so an empty text shows that the
		// scene's listeners were removed.
		Assert.Equal("", scene.errorText.Text);
	}

	[Fact]
	public void CloseRequestDisconnectsAndQuits()
	{
		LogIn("alice");
		scene._Notification(Node.NotificationWMCloseRequest);
		Assert.False(Constants.Instance.SFSConnection.IsConnected);
		Assert.True(scene.GetTree().QuitAsked);
	}

	[Fact]
	public void UseHTTPSConnectsToHttpsPort()
	{
		Constants.Instance.UseHTTPS = true;
		(scene.tcpPort, scene.httpsPort) = (0, server.Port);
		LogIn("alice");
		Assert.True(scene.mainPanel.Visible);
	}
}
