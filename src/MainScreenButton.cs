/*
 * Handles a bottom-bar button click. It first resets every button in its group to the inactive
 * background sprite and then may mark itself active. It then either hands the target window's name
 * to a ScreenController, or sets the garage flag on UIController and shows the window through it.
 */
using UnityEngine;

public class MainScreenButton : MonoBehaviour
{
	public GameObject[] buttonsInGroup;
	public GameObject targetWindow;
	public bool activateButton = true;
	public ModificationType modificationListFilter = ModificationType.NONE;
	public UpgradeListHandler upgradeListHandler;
	public bool showGarage;
	public bool redirect;
	public ScreenController controller;
	public bool showBackground = true;

	public string activeSprite = "BottomButtonActive_NoShadow";
	public string inactiveSprite = "BottomButton";

	private void OnClick()
	{
		foreach(GameObject obj in buttonsInGroup)
		{
			obj.transform.FindChild("Background").GetComponent<UISprite>().spriteName = inactiveSprite;
		}

		// This runs after the group reset, so this button's active sprite wins even if the button
		// is also listed in buttonsInGroup.
		if(activateButton)
		{
			transform.FindChild("Background").GetComponent<UISprite>().spriteName = activeSprite;
		}

		// A redirect returns early, which skips the garage flag, the UIController screen change
		// and the upgrade list reset.
		if(redirect)
		{
			controller.ShowScreen(targetWindow.name);
			return;
		}

		if(!showGarage)
		{
			UIController.Instance.inGarage = false;
		}
		else
		{
			UIController.Instance.inGarage = true;
		}

		if(targetWindow != null) 
		UIController.Instance.ShowScreen(targetWindow, true,true,true,showBackground);

		// The upgrade list goes back to its main view only when this button has a filter other
		// than NONE.
		if(modificationListFilter != ModificationType.NONE && UpgradeListHandler.Instance != null)
		{
			UpgradeListHandler.Instance.BackToMain();
		}
	}
}
