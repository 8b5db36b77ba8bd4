/*
 * Plain property bag for one cloud request: sender, target game, command, token, type and string
 * data.
 */
using System;
using System.Collections.Generic;
public class CloudPost
{
	public string User { get; set; }
	public int GameId { get; set; }
	public string Command { get; set; }
	public string Token { get; set; }
	public CloudPostType Type { get; set; }
	public Dictionary<string,string> Data { get; set; }
}
