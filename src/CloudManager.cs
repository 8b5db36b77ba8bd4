using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Posts cloud commands as CloudPost JSON to the game server named by the GAME_SERVER environment
/// variable. Requests run in the background; each is called back from Update, on the main thread.
/// </summary>
public class CloudManager : MonoBehaviour
{
	private static readonly HttpClient http = new HttpClient();
	private readonly List<CloudRequest> finished = new List<CloudRequest>();

	public void GetLeaderboards(CloudRequest.Complete complete)
	{
		Send(new CloudRequest("GetLeaderboards", complete));
	}

	/// <summary>
	/// RequestData[1] holds the board id, which LeaderboardScreen uses as its cache key.
	/// </summary>
	public void GetLeaderboardScores(string sortOrder, int id, CloudRequest.Complete complete)
	{
		SendBoardCommand("GetLeaderboardScores", sortOrder, id, complete);
	}

	public void GetLeaderboardLeader(string ordering, int id, CloudRequest.Complete complete)
	{
		SendBoardCommand("GetLeaderboardLeader", ordering, id, complete);
	}

	private void SendBoardCommand(string command, string ordering, int id, CloudRequest.Complete complete)
	{
		CloudRequest request = new CloudRequest(command, complete);
		request.RequestData.Add(new KeyValuePair<string, string>("Ordering", ordering));
		request.RequestData.Add(new KeyValuePair<string, string>("LeaderboardId", id.ToString()));
		Send(request);
	}

	void Update()
	{
		CloudRequest[] done;
		lock(finished)
		{
			done = finished.ToArray();
			finished.Clear();
		}
		foreach(CloudRequest request in done)
		{
			if(request.OnComplete != null)
				request.OnComplete(request);
		}
	}

	private void Send(CloudRequest request)
	{
		CloudPost post = new CloudPost();
		post.User = GameState.PlayerId.ToString();
		post.Command = request.Command;
		post.Type = CloudPostType.Get;
		post.Data = new Dictionary<string, string>();
		foreach(KeyValuePair<string, string> item in request.RequestData)
			post.Data[item.Key] = item.Value;
		string body = JsonConvert.SerializeObject(post);
		_ = Post(request, body);
	}

	// Runs in the background: fills in the reply or the error, then queues the request for Update.
	private async Task Post(CloudRequest request, string body)
	{
		try
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:5080/";
			HttpResponseMessage reply = await http.PostAsync(url.TrimEnd('/') + "/cloud", new StringContent(body, Encoding.UTF8, "application/json"));
			JToken json = JToken.Parse(await reply.Content.ReadAsStringAsync());
			if(reply.IsSuccessStatusCode && json is JArray)
			{
				request.Response = json.ToObject<Dictionary<string, object>[]>();
			}
			else
			{
				request.HadError = true;
				request.Error = (json is JObject && json["Error"] != null) ? json["Error"].ToString() : "Server answered " + (int)reply.StatusCode;
			}
		}
		catch(Exception e)
		{
			request.HadError = true;
			request.Error = e.Message;
		}
		lock(finished)
			finished.Add(request);
	}
}
