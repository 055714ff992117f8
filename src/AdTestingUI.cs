/*
 * Draws a test overlay with Unity's immediate-mode GUI for calling the ad and session code by
 * hand. When closed it shows only a small "Ads" button in the top-right corner. When open it
 * covers the screen with a box and a grid of buttons, and each button makes one call into
 * AdController or SessionManager. OnGUI and DrawAdTestingMenu share isOpen, which the corner
 * button sets and the X button clears. All sizes come from uiUnit, which Start sets, so the layout
 * scales with screen height.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Fenlano;

public class AdTestingUI : MonoBehaviour {

	bool isOpen;
	/// <summary>
	/// Integer division makes this one hundredth of the screen height, rounded down. For example, a
	/// 1080-pixel screen gives 10. On a screen under 100 pixels tall it would be 0, and every rect
	/// would then have zero size.
	/// </summary>
	int uiUnit;
	float switchedBallSoundsTimestamp = 0;

	void Start () 
	{
		uiUnit = Screen.height / 100;
	}

	void OnGUI()
	{
		// GetStyle returns the skin's own style objects, so these font settings change the shared
		// skin for any IMGUI code that uses it, not just this panel. They are set again on each
		// OnGUI call.
		GUIStyle button = GUI.skin.GetStyle("Button");
		button.fontSize = Screen.height / 30;
		button.fontStyle = FontStyle.Bold;

		GUIStyle label = GUI.skin.GetStyle("Label");
		label.fontSize = Screen.height / 30;
		label.alignment = TextAnchor.UpperCenter;

		GUIStyle box = GUI.skin.GetStyle("Box");
		box.fontSize = Screen.height / 30;


		if(!isOpen)
		{
			if(GUI.Button(new Rect(Screen.width - uiUnit * 10, 0, uiUnit * 10, uiUnit * 10), "Ads"))
			{
				isOpen = true;
			}
			// Returning here skips the menu on this GUI pass, so only the corner button is drawn.
			return;
		}

		DrawAdTestingMenu();




	}

	void DrawAdTestingMenu()
	{
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);

		// The X button uses the same rect as the "Ads" button, so opening and closing happen at
		// one spot.
		if(GUI.Button(new Rect(Screen.width - uiUnit * 10, 0, uiUnit * 10, uiUnit * 10), "X"))
		{
			isOpen = false;
		}

		int buttonHeight = uiUnit * 10;
		int buttonWidth = uiUnit * 70;
		int startPositionX = uiUnit;
		int startPositionY = uiUnit;

		// Buttons fill column by column: index / 9 picks the column and index % 9 the row. With
		// uiUnit 10, index 10 is column 1, row 1, so x = 10 + 1 × (700 + 10) = 720 and y = 10 + 1
		// × (100 + 10) = 120. The gap between buttons is uiUnit in both directions, since
		// startPositionX is used for both.
		int columnCount = 9;
		int buttonIndex = 0;

		// The buttons labelled onboarding pass 0 as the last argument, while the matching plain
		// ones pass 8. The answer from each "Can Show" call is not shown or stored here.
		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Can Show Interstitial Onboarding?"))
			AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 0);
		buttonIndex++;

		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Show Interstitial FinishLevel onboarding"))
			AdController.ShowInterstitial(InterstitialAdPlacement.FinishLevel, InterstitialAdCallback, 0);
		buttonIndex++;

		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Can Show Interstitial?"))
			AdController.CanShowInterstitial(InterstitialAdPlacement.FinishLevel, 8);
		buttonIndex++;

		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Show Interstitial FinishLevel"))
			AdController.ShowInterstitial(InterstitialAdPlacement.FinishLevel, InterstitialAdCallback, 8);
		buttonIndex++;

		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Show Interstitial ChangeScreen onboarding"))
			AdController.ShowInterstitial(InterstitialAdPlacement.ChangeScreen, InterstitialAdCallback, 0);
		buttonIndex++;

		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Show Interstitial ChangeScreen"))
			AdController.ShowInterstitial(InterstitialAdPlacement.ChangeScreen, InterstitialAdCallback, 8);
		buttonIndex++;

		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Can Show Low Energy Rewarded?"))
			AdController.CanShowRewarded(RewardedAdPlacement.LowEnergy);
		buttonIndex++;

		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Show Low Energy Rewarded"))
			AdController.ShowRewarded(RewardedAdPlacement.LowEnergy, RewardedAdCallback);
		buttonIndex++;

		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Can Show PVP Extra Try Rewarded?"))
			AdController.CanShowRewarded(RewardedAdPlacement.PVPExtraTry);
		buttonIndex++;

		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Show PVP Extra Try Rewarded"))
			AdController.ShowRewarded(RewardedAdPlacement.PVPExtraTry, RewardedAdCallback);
		buttonIndex++;

		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Can Show PVP Ticket Rewarded?"))
			AdController.CanShowRewarded(RewardedAdPlacement.PVPTicket);
		buttonIndex++;

		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Show PVP Ticket Rewarded"))
			AdController.ShowRewarded(RewardedAdPlacement.PVPTicket, RewardedAdCallback);
		buttonIndex++;

		if (GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Add Interstitial Delay for IAP"))
			AdController.AddInterstitialDelayForIAP();
		buttonIndex++;

		if (GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Set state Interstitial and Quit"))
			SessionManager.SetSessionStatus(GameSessionStatus.InterstitialAd);
		buttonIndex++;

		if (GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Set state Interstitial and Pause"))
			SessionManager.SetSessionStatus(GameSessionStatus.InterstitialAd);
		buttonIndex++;

		if (GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Set state Rewarded and Quit"))
			SessionManager.SetSessionStatus(GameSessionStatus.RewardedAd);
		buttonIndex++;

		if (GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Set state IAP and Quit"))
			SessionManager.SetSessionStatus(GameSessionStatus.IAP);
		buttonIndex++;

		// This is the last button, so the index is not advanced after it.
		if(GUI.Button(new Rect(startPositionX + (buttonIndex / columnCount) * (buttonWidth + startPositionX), startPositionY + (buttonIndex % columnCount) * (buttonHeight + startPositionX), buttonWidth, buttonHeight), "Reset Delays!"))
			AdController.ResetDelays_DEBUG();
	}

	public void InterstitialAdCallback(ShowResult result)
	{
		logDebugMessage("Interstitial callback " + result.ToString());
	}

	public void RewardedAdCallback(ShowResult result)
	{
		logDebugMessage("Interstitial callback " + result.ToString());
	}

	void logDebugMessage(string messageString) // to prevent debug outputs in release builds
	{
	}
}
