// Stand-in for the game's servers: the chat relay (Photon Chat), the race rooms (Photon networking)
// and the cloud leaderboard commands, in one small HTTP server on 127.0.0.1. Clients find it through
// the environment variable GAME_SERVER (a URL, default http://127.0.0.1:5080/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameServer
{
	public const string DefaultUrl = "http://127.0.0.1:5080/";

	// Chat: connected users, their queued events, their online status and the friends each one added.
	private readonly Dictionary<string, List<JObject>> queues = new Dictionary<string, List<JObject>>();
	private readonly Dictionary<string, int> statuses = new Dictionary<string, int>();
	private readonly Dictionary<string, HashSet<string>> friends = new Dictionary<string, HashSet<string>>();
	// Rooms by name, in creation order.
	private readonly List<JObject> rooms = new List<JObject>();
	private readonly JArray boards;
	private readonly HttpListener listener = new HttpListener();
	private readonly object gate = new object();

	private GameServer(string prefix)
	{
		boards = JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "leaderboards.json")));
		listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
	}

	public static string Url
	{
		get { return Environment.GetEnvironmentVariable("GAME_SERVER") ?? DefaultUrl; }
	}

	/// <summary>Starts a server listening on prefix (e.g. http://127.0.0.1:5080/).</summary>
	public static GameServer Start(string prefix)
	{
		GameServer server = new GameServer(prefix);
		server.listener.Start();
		new Thread(server.Loop) { IsBackground = true }.Start();
		return server;
	}

	public void Stop()
	{
		listener.Close();
	}

	public static void Main(string[] args)
	{
		GameServer server = Start(Url);
		Console.WriteLine("Game server listening on " + Url);
		Thread.Sleep(Timeout.Infinite);
	}

	private void Loop()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			int code = 200;
			string reply;
			try
			{
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				JObject request = body.Length > 0 && body.TrimStart().StartsWith("{") ? JObject.Parse(body) : new JObject();
				lock (gate) reply = Handle(context.Request.Url.AbsolutePath.Trim('/'), request, ref code);
			}
			catch (Exception e)
			{
				code = 400;
				reply = Error(e.Message);
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			// Stop() may close the listener while a reply is being written.
			try
			{
				context.Response.StatusCode = code;
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception) { }
		}
	}

	private static string Error(string message)
	{
		return new JObject { ["Error"] = message }.ToString(Formatting.None);
	}

	private string Handle(string path, JObject q, ref int code)
	{
		string user = (string)q["User"];
		switch (path)
		{
			case "chat/connect":
				queues[user] = new List<JObject>();
				friends[user] = new HashSet<string>();
				statuses[user] = 0;
				return "{}";
			case "chat/disconnect":
				SetStatus(user, 0);
				queues.Remove(user);
				friends.Remove(user);
				statuses.Remove(user);
				return "{}";
			case "chat/send":
			{
				string target = (string)q["Target"];
				JObject message = new JObject { ["Type"] = "private", ["Sender"] = user, ["Message"] = q["Message"], ["Channel"] = user + ":" + target };
				if (queues.ContainsKey(target)) queues[target].Add(message);
				if (queues.ContainsKey(user) && target != user) queues[user].Add((JObject)message.DeepClone());
				return "{}";
			}
			case "chat/status":
				SetStatus(user, (int)q["Status"]);
				return "{}";
			case "chat/friends":
				foreach (string friend in q["Friends"].Select(f => (string)f))
				{
					friends[user].Add(friend);
					queues[user].Add(StatusEvent(friend, statuses.ContainsKey(friend) ? statuses[friend] : 0));
				}
				return "{}";
			// In this stub, subscribing and unsubscribing only echo the requested channel names
			// back. No subscription is kept and no channel ever gets messages, unlike Photon Chat,
			// which delivers public messages to a channel's subscribers.
			case "chat/subscribe":
			case "chat/unsubscribe":
				return new JObject { ["Channels"] = q["Channels"] }.ToString(Formatting.None);
			case "chat/poll":
			{
				if (!queues.ContainsKey(user)) { code = 404; return Error("Not connected: " + user); }
				JArray events = new JArray(queues[user]);
				queues[user].Clear();
				return events.ToString(Formatting.None);
			}
			case "rooms":
				return new JArray(rooms).ToString(Formatting.None);
			case "rooms/create":
				// Rooms here are only added and joined: nothing lowers PlayerCount or removes a
				// room, whereas Photon removes a room once its last player leaves.
				rooms.Add(new JObject { ["Name"] = q["Name"], ["MaxPlayers"] = q["MaxPlayers"] ?? 2, ["PlayerCount"] = 1, ["Properties"] = q["Properties"] ?? new JObject() });
				return "{}";
			case "rooms/join":
			{
				JObject room = rooms.FirstOrDefault(r => (string)r["Name"] == (string)q["Name"]);
				if (room == null) { code = 404; return Error("No such room"); }
				if ((int)room["PlayerCount"] >= (int)room["MaxPlayers"]) { code = 409; return Error("Room is full"); }
				room["PlayerCount"] = (int)room["PlayerCount"] + 1;
				return "{}";
			}
			case "cloud":
				return Cloud((string)q["Command"], q["Data"] as JObject ?? new JObject(), ref code);
		}
		code = 404;
		return Error("Unknown path: " + path);
	}

	private static JObject StatusEvent(string user, int status)
	{
		return new JObject { ["Type"] = "status", ["User"] = user, ["Status"] = status };
	}

	// Sends the new status to every connected user who has added this user as a friend.
	private void SetStatus(string user, int status)
	{
		if (!statuses.ContainsKey(user) || statuses[user] == status) return;
		statuses[user] = status;
		foreach (KeyValuePair<string, HashSet<string>> adder in friends)
		{
			if (adder.Key != user && adder.Value.Contains(user)) queues[adder.Key].Add(StatusEvent(user, status));
		}
	}

	private string Cloud(string command, JObject data, ref int code)
	{
		switch (command)
		{
			case "GetLeaderboards":
				return new JArray(boards.Select(b => { JObject board = (JObject)b.DeepClone(); board.Remove("Scores"); return board; })).ToString(Formatting.None);
			case "GetLeaderboardScores":
				return new JArray(Scores(data)).ToString(Formatting.None);
			case "GetLeaderboardLeader":
				return new JArray(Scores(data).Take(1)).ToString(Formatting.None);
		}
		code = 400;
		return Error("Unknown command: " + command);
	}

	private IEnumerable<JToken> Scores(JObject data)
	{
		JToken board = boards.FirstOrDefault(b => (string)b["LeaderboardId"] == (string)data["LeaderboardId"]);
		if (board == null) return new JToken[0];
		IEnumerable<JToken> scores = board["Scores"];
		return (string)data["Ordering"] == "DESC" ? scores.OrderByDescending(s => (double)s["Score"]) : scores.OrderBy(s => (double)s["Score"]);
	}
}
