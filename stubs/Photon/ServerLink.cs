// Stand-in for the Photon transport: the HTTP link the Photon Chat and room stand-ins use to reach
// the game server stand-in (stubs/Server), found through the GAME_SERVER environment variable.
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ExitGames.Client.Photon
{
	internal static class ServerLink
	{
		private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

		public static string Url
		{
			get
			{
				string url = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:5080/";
				return url.EndsWith("/") ? url : url + "/";
			}
		}

		/// <summary>Posts body as JSON; the reply, or null when the server is unreachable or refuses.</summary>
		public static JsonNode Post(string path, object body)
		{
			try
			{
				StringContent content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
				HttpResponseMessage response = http.PostAsync(Url + path, content).GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode) return null;
				return JsonNode.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
