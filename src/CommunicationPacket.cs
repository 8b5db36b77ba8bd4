/*
 * Holds one parsed chat message: id, operation, sender id and name, and data fields. The full
 * constructor replaces null data with an empty array, while the empty constructor leaves every
 * property null.
 */
using UnityEngine;

public class CommunicationPacket
{
	public CommunicationPacket()
	{

	}

	public CommunicationPacket(string messageId, string operation, string sourcePlayerId, string sourcePlayerName, string[] data = null)
	{
		if(data == null)
		{
			data = new string[0];
		}

		Operation = operation;
		SourcePlayerId = sourcePlayerId;
		SourcePlayerName = sourcePlayerName;
		Data = data;
		MessageId = messageId;
	}

	public string Operation { get; set; }
	public string SourcePlayerId { get; set; }
	public string SourcePlayerName { get; set; }
	public string MessageId {get; set; }
	public string[] Data { get; set; }
}
