using UnityEngine;

public class LOD : MonoBehaviour
{
	public GameObject[] medium;
	public GameObject[] high;

	/// <summary>
	/// Level 1 hides both groups, 2 shows medium only and 3 shows both; any other level leaves
	/// objects as they are.
	/// </summary>
	public void SetLOD(int level)
	{
		switch(level)
		{
		case 1:
			ToggleObjects(medium, false);
			ToggleObjects(high, false);
			break;
		case 2:
			ToggleObjects(medium, true);
			ToggleObjects(high, false);
			break;
		case 3:
			ToggleObjects(medium, true);
			ToggleObjects(high, true);
			break;
		}
	}

	void ToggleObjects(GameObject[] array, bool makeActive)
	{
		foreach(GameObject go in array)
		{
			go.SetActive(makeActive);
		}
	}
}
