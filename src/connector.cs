using Godot;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.ComponentModel;
using Sfs2X.Logging;
using Sfs2X.Protocol.Serialization;

public partial class connector : Control
{ 
	[ExportCategory("SFS2X Connection Settings")]
	[Export]
	[Description("IP address or domain name of the SmartFoxServer instance; if encryption is enabled, a domain name must be entered")]
	public string host;
	[Export]
	[Description("TCP listening port of the SmartFoxServer instance, used for TCP socket connection in all builds except HTML5")]
	public int tcpPort;
	[Export]
	[Description("HTTP listening port of the SmartFoxServer instance, used for WebSocket (WS) connections in HTML5 build")]
	public int httpPort;
	[Export]
	[Description("HTTPS listening port of the SmartFoxServer instance, used for WebSocket Secure (WSS) connections in HTML5 build and connection encryption in all other builds")]
	public int httpsPort;
	[Export]
	[Description("Use SmartFoxServer's HTTP tunneling (BlueBox) if TCP socket connection can't be established; not available in HTML5 builds")]
	public bool useHttpTunnel;
	[Export]
	[Description("Enable SmartFoxServer protocol encryption; 'host' must be a domain name and an SSL certificate must have been deployed")]
	public bool encrypt;
	[Export]
	[Description("Name of the SmartFoxServer Zone to join")]
	public string zone;
	[Export]
	[Description("Display SmartFoxServer client debug messages")]
	public bool debug;
	[Export]
	[Description("Client-side SmartFoxServer logging level")]
	public LogLevel logLevel;

	[ExportCategory("UI Settings")]
	[Export]
	public Control loginPanel;
	[Export]
	public LineEdit errorText;
	[Export]
	public LineEdit nameInput;
	[Export]
	public Control mainPanel;

	public override void _Process(double delta)
	{
		// Hand the client's queued events to their listeners
		Constants.Instance.SFSConnection.ProcessEvents();
	}
	/// <summary>
	/// Handles the window close request so the server connection is closed before the application
	/// quits.
	/// </summary>
	public override void _Notification(int what)
	{
		base._Notification(what);
		if (what == NotificationWMCloseRequest)
		{
			// The connection is shared through Constants, so this screen disconnects the same
			// client instance that the other screens use.
			SmartFox sfs = Constants.Instance.SFSConnection;
			if (sfs != null)
			{
				// Disconnect: also terminates listener thread and frees resources
				sfs.Disconnect();
			}

			// Close application
			GetTree().Quit();
		}
	}

	public void OnLoginButtonClick()
	{
		// Hide previous errors (if any)
		errorText.Text = "";

		// Check login name
		string nameText = nameInput.Text;

		if (!Utils.ValidateUsername(nameText))
		{
			errorText.Text = "Please enter a valid User Name containing letters or numbers for at least 3 characters";
			return;
		}

		// Try to connect to SmartFoxServer if not already connected
		SmartFox sfs = Constants.Instance.SFSConnection;

		// If a connection already exists, skip connecting and send the login straight away.
		if (sfs.IsConnected)
		{
			Login(zone, nameInput.Text);
			return;
		}

		// Set ConnectionMode.SocketClient by default
		string connMode = ConnectionMode.SocketClient;

		// HTTP tunneling is not available in HTML5 builds, which use WebSocket
		if (useHttpTunnel && OS.GetName() != "HTML5")
		{
			// Using http tunnel (BlueBox)
			connMode = ConnectionMode.HttpTunnel;
		}
		else if (OS.GetName() == "HTML5")
		{
			// Using WebSocket
			connMode = ConnectionMode.WebsocketClient;
		}

		// Start connection, without a failed attempt's handlers
		sfs.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
		sfs.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
		sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
		// These handlers are removed again in OnConnectionLost so that a reloaded login scene can
		// register them afresh.
		sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
		// The port has to match connMode, as getPort chooses it.
		sfs.Connect(host, getPort(), connMode);
	}

	public void OnLogoutButtonClick()
	{
		// Check SmartFoxServer
		SmartFox sfs = Constants.Instance.SFSConnection;

		if (sfs.IsConnected)
		{
			sfs.Send(new LogoutRequest());
		}
	}

	/// <summary>
	/// Returns httpsPort when Constants forces HTTPS, httpPort in HTML5 builds and for the HTTP
	/// tunnel, and returns tcpPort in all other cases.
	/// </summary>
	private int getPort()
	{
		if (Constants.Instance.UseHTTPS)
		{
		    // Force "https" protocol
			return httpsPort;
		}

		if (OS.GetName() == "HTML5" || useHttpTunnel)
		{
			// Connect to HTTP in HTML5 builds and through the tunnel
			return httpPort;
		}

		// Use socket server in all other cases
		return tcpPort;
	}

	#region Event Handlers

	private void OnConnection(BaseEvent evt)
	{
		// Check if the connection was established (either in SFS2X or BlueBox)
		if ((bool)evt.Params["success"])
		{
			// Continue with login
			Login(zone, nameInput.Text);
		}
		else
		{
			errorText.Text = "Can't connect to host: " + host + ", error code: " + evt.Params["errorMessage"];
			errorText.Visible = true;
		}
	}

	private void OnConnectionLost(BaseEvent evt)
	{
		// Remove event listeners
		SmartFox sfs = Constants.Instance.SFSConnection;
		// All handlers are detached before the scene change, because otherwise this node's
		// callbacks would stay attached to the shared client.
		sfs.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
		sfs.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
		sfs.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
		sfs.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);

		// Restore login scene
		GetTree().ChangeSceneToFile("res://scenes/login/login.tscn");
	}
	#endregion
	#region SFS Callbacks


	/// <summary>
	/// Registers the login result handlers before sending, so the response cannot arrive before
	/// anything is listening for it. The password defaults to empty.
	/// </summary>
	private void Login(string zone, string username, string password = "")
	{
		SmartFox sfs = Constants.Instance.SFSConnection;

		sfs.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
		sfs.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
		sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
		sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
		sfs.Send(new LoginRequest(username, password, zone));
	}

	#endregion

	#region SFS2X Event handlers

	private void OnLogin(BaseEvent evt)
	{
		// Hide panel
		loginPanel.Visible = false;
		mainPanel.Visible = true;

		// EXAMPLE: Read grid dimensions from extension response object (if available)
		ISFSObject responseObj = (ISFSObject)evt.Params["data"];
		// Both keys must be present. If only one is sent, the dimensions are ignored and the
		// manager is reset.
		if (responseObj.ContainsKey("width") && responseObj.ContainsKey("height"))
		{
			// The values are read as shorts, so the server must send them as the short type.
			short width = responseObj.GetShort("width");
			short height = responseObj.GetShort("height");

			// Set dimensions to packets manager
			PackagesManager.Instance.SetPackageDimensions(width, height);
		}
		else
		{
			// Existing game instance - just force an empty reset (e.g. on scene switch)
			PackagesManager.Instance.Reset();
		}
	}

	private void OnLoginError(BaseEvent evt)
	{
		// Display error in panel
		errorText.Text = evt.Params["errorMessage"].ToString();
		errorText.Visible = true;
	}

	#endregion
}
