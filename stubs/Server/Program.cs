// Stand-in for the game's backend: a small HTTP server on 127.0.0.1 that answers ServerHandler's
// encrypted requests (users, mission completion, energon totals, content) and serves blank images.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// POST /&lt;method&gt;.php with form field "data" = Base64(EncryptionUtil.Encrypt(JSON)); the reply is
/// Base64(Encrypt(JSON)) the same way. GET /images/&lt;file&gt; serves files from the content folder's
/// images. Users and totals live in memory only.
/// </summary>
public class BackendServer
{
	private class User
	{
		public string Faction;
		public long Energon;
	}

	private readonly int latestBuild;
	private readonly string contentDir;
	private readonly EncryptionUtil crypto = new EncryptionUtil();
	private readonly Hashtable users = new Hashtable();
	private readonly object sync = new object();
	private HttpListener listener;
	private Thread thread;
	private int nextUserId = 1;
	private long autobot;
	private long decepticon;

	/// <summary>Port 0 picks a free loopback port when the server starts.</summary>
	public int Port { get; private set; }

	/// <summary>"http://127.0.0.1:PORT/", the game's server address (methods are appended).</summary>
	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

	/// <summary>Where one line per request goes; null for none.</summary>
	public TextWriter Log;

	public long AutobotEnergon { get { lock (sync) return autobot; } }
	public long DecepticonEnergon { get { lock (sync) return decepticon; } }

	public BackendServer(int port, int latestBuild, string contentDir)
	{
		Port = port;
		this.latestBuild = latestBuild;
		this.contentDir = contentDir;
	}

	/// <summary>The user's credited energon, or -1 for an id it never gave.</summary>
	public long UserEnergon(int userId)
	{
		lock (sync)
		{
			User user = users[userId] as User;
			return user == null ? -1 : user.Energon;
		}
	}

	public void Start()
	{
		if (Port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		listener = new HttpListener();
		listener.Prefixes.Add(Url);
		listener.Start();
		thread = new Thread(Serve);
		thread.IsBackground = true;
		thread.Start();
	}

	public void Stop()
	{
		listener.Close();
		thread.Join();
	}

	private void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				Handle(context);
			}
			catch (Exception e)
			{
				if (Log != null) Log.WriteLine("request failed: " + e.Message);
			}
			context.Response.Close();
		}
	}

	private void Handle(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath.TrimStart('/');
		HttpListenerResponse response = context.Response;
		if (context.Request.HttpMethod == "GET" && path.StartsWith("images/"))
		{
			string file = Path.Combine(contentDir, "images", Path.GetFileName(path));
			if (Log != null) Log.WriteLine("GET /" + path);
			if (!File.Exists(file))
			{
				response.StatusCode = 404;
				return;
			}
			response.ContentType = "image/png";
			byte[] image = File.ReadAllBytes(file);
			response.OutputStream.Write(image, 0, image.Length);
			return;
		}
		if (context.Request.HttpMethod != "POST" || !path.EndsWith(".php"))
		{
			response.StatusCode = 404;
			return;
		}
		string method = path.Substring(0, path.Length - 4);
		string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();

		Hashtable reply;
		try
		{
			reply = Answer(method, ReadRequest(body));
		}
		catch (Exception e)
		{
			reply = Error("cannot read request: " + e.Message);
		}
		if (Log != null) Log.WriteLine("POST /" + path + " -> " + reply["result"]);

		string encrypted = crypto.Encrypt(MiniJSON.JsonEncode(reply));
		byte[] bytes = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(encrypted)));
		response.ContentType = "text/plain";
		response.OutputStream.Write(bytes, 0, bytes.Length);
	}

	/// <summary>
	/// Undoes ServerHandler's layers: form field, Base64, AES, JSON. Throws on anything unreadable.
	/// </summary>
	private Hashtable ReadRequest(string body)
	{
		string data = null;
		foreach (string pair in body.Split('&'))
		{
			if (pair.StartsWith("data="))
			{
				// Base64 has no spaces, so a '+' decoded to a space was a literal '+'.
				data = WebUtility.UrlDecode(pair.Substring(5)).Replace(' ', '+');
			}
		}
		string encrypted = Encoding.UTF8.GetString(Convert.FromBase64String(data));
		Hashtable request = MiniJSON.JsonDecode(crypto.Decrypt(encrypted)) as Hashtable;
		if (request == null)
		{
			throw new FormatException("not a JSON object");
		}
		return request;
	}

	private Hashtable Answer(string method, Hashtable request)
	{
		Hashtable reply;
		lock (sync)
		{
			switch (method)
			{
			case "create_user": reply = CreateUser(request); break;
			case "complete_mission": reply = CompleteMission(request); break;
			case "get_energon": reply = Totals(Success()); break;
			case "get_missions": reply = Content("missions"); break;
			case "get_videos": reply = Content("videos"); break;
			case "get_photos": reply = Content("photos"); break;
			case "get_bios": reply = Content("bios"); break;
			case "get_franchise_toys": reply = Content("toys"); break;
			case "get_more": reply = Content("more"); break;
			case "get_ads": reply = Content("ads"); break;
			default: return Error("unknown method " + method);
			}
		}
		if (reply["result"] as string == "success" && request.ContainsKey("build_number"))
		{
			bool old = Number(request["build_number"]) < latestBuild;
			reply["app_update"] = old ? "true" : "false";
		}
		return reply;
	}

	private Hashtable CreateUser(Hashtable request)
	{
		string faction = request["faction"] as string;
		User user = new User();
		if (faction != null && faction.StartsWith("a")) user.Faction = "autobot";
		if (faction != null && faction.StartsWith("d")) user.Faction = "decepticon";
		int id = nextUserId++;
		users[id] = user;
		Hashtable reply = Success();
		reply["user_id"] = id;
		return reply;
	}

	/// <summary>
	/// Credits every queued mission's energon to the user and the user's side.
	/// </summary>
	private Hashtable CompleteMission(Hashtable request)
	{
		int id = (int)Number(request["user_id"]);
		User user = users[id] as User;
		if (user == null)
		{
			return Error("unknown user " + id);
		}
		long credit = 0;
		foreach (Hashtable mission in (ArrayList)request["missions"])
		{
			credit += Number(mission["energon"]);
		}
		user.Energon += credit;
		if (user.Faction == "autobot") autobot += credit;
		if (user.Faction == "decepticon") decepticon += credit;

		Hashtable reply = Totals(Success());
		reply["total_energon"] = user.Energon;
		reply["data_update"] = "false";
		return reply;
	}

	/// <summary>
	/// The content file as it is, with every "images/..." path made absolute to this server.
	/// </summary>
	private Hashtable Content(string kind)
	{
		string json = File.ReadAllText(Path.Combine(contentDir, kind + ".json"));
		return (Hashtable)Absolute(MiniJSON.JsonDecode(json));
	}

	private object Absolute(object value)
	{
		string text = value as string;
		if (text != null && text.StartsWith("images/"))
		{
			return Url + text;
		}
		Hashtable table = value as Hashtable;
		if (table != null)
		{
			foreach (object key in new ArrayList(table.Keys))
			{
				table[key] = Absolute(table[key]);
			}
		}
		ArrayList list = value as ArrayList;
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				list[i] = Absolute(list[i]);
			}
		}
		return value;
	}

	private Hashtable Totals(Hashtable reply)
	{
		reply["autobot"] = autobot;
		reply["decepticon"] = decepticon;
		return reply;
	}

	private static Hashtable Success()
	{
		Hashtable reply = new Hashtable();
		reply["result"] = "success";
		return reply;
	}

	private static Hashtable Error(string message)
	{
		Hashtable reply = new Hashtable();
		reply["result"] = "error";
		reply["code"] = 100;
		reply["message"] = message;
		return reply;
	}

	/// <summary>Numbers arrive as JSON numbers or as numeric strings.</summary>
	private static long Number(object value)
	{
		return (long)Convert.ToDouble(value, CultureInfo.InvariantCulture);
	}
}

internal static class ServerProgram
{
	/// <summary>
	/// dotnet run --project stubs/Server -- [--port 8765] [--latest-build N]
	/// </summary>
	private static void Main(string[] args)
	{
		int port = 8765;
		int latestBuild = 0;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			if (args[i] == "--latest-build") latestBuild = int.Parse(args[i + 1]);
		}
		BackendServer server = new BackendServer(port, latestBuild, Path.Combine(AppContext.BaseDirectory, "content"));
		server.Log = Console.Out;
		server.Start();
		Console.WriteLine("backend stand-in listening on " + server.Url + " (latest build " + latestBuild + ")");
		Thread.Sleep(Timeout.Infinite);
	}
}
