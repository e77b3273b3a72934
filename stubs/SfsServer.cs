// Stand-in for SmartFoxServer 2X: one Zone on a loopback port, answering the line requests of
// stubs/Sfs2X.cs; a login's reply carries the grid values it was started with.
using System.Net;
using System.Net.Sockets;

public class SfsServer
{
	readonly TcpListener listener;
	readonly string zone, grid;
	readonly HashSet<string> users = new();
	readonly List<TcpClient> clients = new();

	public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

	// grid: values such as "width=12", "height=8"
	public SfsServer(int port, string zone, params string[] grid)
	{
		listener = new(IPAddress.Loopback, port);
		this.zone = zone;
		this.grid = string.Concat(grid.Select(value => "\t" + value));
		listener.Start();
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					lock (clients)
						clients.Add(client);
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
	}

	void Serve(TcpClient client)
	{
		string user = null;
		try
		{
			var reader = new StreamReader(client.GetStream());
			var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
			for (string line; (line = reader.ReadLine()) != null;)
			{
				string[] request = line.Split('\t');
				string reply;
				lock (users)
				{
					if (request[0] == "logout")
					{
						users.Remove(user ?? "");
						user = null;
						reply = "logout";
					}
					else if (request[1] != zone)
						reply = "loginError\tZone " + request[1] + " does not exist";
					else if (user != null || !users.Add(request[2]))
						reply = "loginError\tUser " + request[2] + " is already logged in";
					else
					{
						user = request[2];
						reply = "login" + grid;
					}
				}
				writer.WriteLine(reply);
			}
		}
		catch (Exception) { }
		lock (users)
			users.Remove(user ?? "");
		client.Close();
	}

	public void Stop()
	{
		listener.Stop();
		lock (clients)
			clients.ForEach(client => client.Close());
	}
}
