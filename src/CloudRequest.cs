using System.Collections.Generic;

/// <summary>
/// One cloud command: what was asked (RequestData in order) and, once CloudManager calls back, the
/// reply records or the error.
/// </summary>
public class CloudRequest
{
	public delegate void Complete(CloudRequest request);

	public string Command;
	public Complete OnComplete;
	public List<KeyValuePair<string, string>> RequestData = new List<KeyValuePair<string, string>>();

	public Dictionary<string, object>[] Response;
	public bool HadError;
	public string Error;

	public bool HasData
	{
		get { return Response != null && Response.Length > 0; }
	}

	public CloudRequest(string command, Complete onComplete)
	{
		Command = command;
		OnComplete = onComplete;
	}
}
