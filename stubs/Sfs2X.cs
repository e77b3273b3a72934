// Stand-in for the SmartFoxServer 2X client API, which no registry serves: a TCP connection that
// sends each request as a text line and reads the reply line of stubs/SfsServer.cs.
using System.Net.Sockets;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X
{
	public class SmartFox
	{
		TcpClient client;
		StreamReader reader;
		StreamWriter writer;
		readonly Dictionary<string, List<EventListenerDelegate>> listeners = new();
		readonly Queue<BaseEvent> queued = new();

		public bool IsConnected => client != null;

		public void AddEventListener(string type, EventListenerDelegate listener)
		{
			if (!listeners.TryGetValue(type, out var list))
				listeners[type] = list = new();
			list.Add(listener);
		}

		public void RemoveEventListener(string type, EventListenerDelegate listener) => listeners.GetValueOrDefault(type)?.Remove(listener);

		public void Connect(string host, int port, string mode)
		{
			var evt = new BaseEvent(SFSEvent.CONNECTION);
			try
			{
				// This stub connects synchronously before queuing the result, while the
				// SmartFoxServer client connects in the background.
				client = new TcpClient(host, port);
				reader = new StreamReader(client.GetStream());
				writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
				evt.Params["success"] = true;
			}
			catch (SocketException e)
			{
				evt.Params["success"] = false;
				evt.Params["errorMessage"] = e.SocketErrorCode.ToString();
			}
			queued.Enqueue(evt);
		}

		// Writes the request, reads the reply "EVENT\tvalue..." and queues that event
		public void Send(BaseRequest request)
		{
			string reply = null;
			try
			{
				// This stub blocks until the reply line arrives, while the SmartFoxServer client's
				// Send returns at once and the answer comes later as an event.
				writer.WriteLine(request.Line);
				reply = reader.ReadLine();
			}
			catch (IOException) { }
			if (reply == null)
			{
				Disconnect();
				return;
			}
			string[] parts = reply.Split('\t');
			var evt = new BaseEvent(parts[0]);
			if (evt.Type == SFSEvent.LOGIN_ERROR)
				evt.Params["errorMessage"] = parts[1];
			else
			{
				var data = new SFSObject();
				foreach (string pair in parts.Skip(1))
					data[pair.Split('=')[0]] = short.Parse(pair.Split('=')[1]);
				evt.Params["data"] = data;
			}
			queued.Enqueue(evt);
		}

		public void Disconnect()
		{
			if (client == null)
				return;
			client.Close();
			client = null;
			queued.Enqueue(new BaseEvent(SFSEvent.CONNECTION_LOST));
		}

		public void ProcessEvents()
		{
			if (client != null && client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0)
				Disconnect();
			while (queued.TryDequeue(out var evt))
				foreach (var listener in listeners.GetValueOrDefault(evt.Type)?.ToArray() ?? [])
					listener(evt);
		}
	}
}

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent(string type)
	{
		public string Type = type;
		public Dictionary<string, object> Params = new();
	}

	public static class SFSEvent
	{
		public const string CONNECTION = "connection", CONNECTION_LOST = "connectionLost", LOGIN = "login", LOGIN_ERROR = "loginError";
	}
}

namespace Sfs2X.Util
{
	public static class ConnectionMode
	{
		public const string SocketClient = "socket", HttpTunnel = "httpTunnel", WebsocketClient = "websocket";
	}
}

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		short GetShort(string key);
	}

	public class SFSObject : Dictionary<string, short>, ISFSObject
	{
		public short GetShort(string key) => this[key];
	}
}

namespace Sfs2X.Requests
{
	public class BaseRequest(string line)
	{
		public readonly string Line = line;
	}

	public class LoginRequest(string userName, string password, string zoneName) : BaseRequest($"login\t{zoneName}\t{userName}\t{password}") { }

	public class LogoutRequest() : BaseRequest("logout") { }
}

namespace Sfs2X.Logging
{
	public enum LogLevel { }
}

namespace Sfs2X.Protocol.Serialization { }
