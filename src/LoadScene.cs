/*
 * Logs each click and loads the scene whose name is in sceneName.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour
{

	public string sceneName;

	public void OnClick()
	{
		Debug.Log ("CLICK!");
		Application.LoadLevel(sceneName);
	}
}
