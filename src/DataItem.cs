/// <summary>
/// Pairs a name with a string value, both set in the constructor and writable afterwards.
/// </summary>
public class DataItem
{
	public DataItem(string name,string data)
	{
		Name = name;
		Data = data;
	}

	public string Name { get; set; }
	public string Data { get; set; }
}
