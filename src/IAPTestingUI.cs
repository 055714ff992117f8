/*
 * Debug IMGUI overlay for testing purchases. A small "IAP" button at the top right opens a
 * full-screen menu and subscribes to purchase results; its "X" button closes the menu and
 * unsubscribes. Sizes scale with screen height through uiUnit. The first access to
 * IAPWrapper.Instance creates and configures the wrapper.
 */
using UnityEngine;
using Fenlano;

public class IAPTestingUI : MonoBehaviour
{
    bool isOpen;
    int uiUnit;

    float switchedBallSoundsTimestamp = 0.0f;

    void Start()
    {
        // Integer division gives 1% of the height, set once in Start; for example, 1080 px gives
        // 10. Screens under 100 px give 0, and the buttons vanish.
        uiUnit = Screen.height / 100;
    }


    void OnGUI()
    {
        // These edit the shared GUI.skin styles, so the bold, height-scaled fonts also apply to
        // every other IMGUI element drawn with that skin.
        GUIStyle buttonStyle = GUI.skin.GetStyle("Button");
        buttonStyle.fontSize = Screen.height / 30;
        buttonStyle.fontStyle = FontStyle.Bold;
        GUIStyle labelStyle = GUI.skin.GetStyle("Label");
        labelStyle.fontSize = Screen.height / 30;
        labelStyle.alignment = TextAnchor.UpperCenter;
        GUIStyle boxStyle = GUI.skin.GetStyle("Box");
        boxStyle.fontSize = Screen.height / 30;
        if (!isOpen)
        {
            if (GUI.Button(new Rect(Screen.width - uiUnit * 10, uiUnit * 10, uiUnit * 10, uiUnit * 10), "IAP"))
            {
                IAPWrapper.Instance.IAPPurchaseProductEventHandler += this.IAPPurchaseProductHandler;
                isOpen = true;
            }
        }
        else
        {
            DrawIAPTestingMenu(); 
        }
    }

    void DrawIAPTestingMenu()
    {
        GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
        if (GUI.Button(new Rect(Screen.width - uiUnit * 10, 0, uiUnit * 10, uiUnit * 10), "X"))
        {
			IAPWrapper.Instance.IAPPurchaseProductEventHandler -= this.IAPPurchaseProductHandler;
            isOpen = false;
        }
        int buttonHeight = uiUnit * 10;
        int buttonWidth = uiUnit * 70;
        int gap = uiUnit;
        int offset = uiUnit;
        int rows = 9;

        // Buttons are laid out in a grid: index i goes to column i / rows and row i % rows.
        // Because i is already 1 here, this button sits in column 0, row 1; with uiUnit 10 its top
        // edge is 10 + 110 = 120.
        int i = 0;
        i++;
        if (GUI.Button(new Rect(offset + (i / rows) * (buttonWidth + offset), gap + (i % rows) * (buttonHeight + offset), buttonWidth, buttonHeight), "Purchase Undefined"))
        {
            IAPWrapper.Instance.PurchaseProduct(IAPProductType.Undefined);
        }

    }
    public void IAPPurchaseProductHandler(IAPProductType productType, IAPPurchaseResult result)
    {
        logDebugMessage("purchased " + productType + " result " + result);
    }

    void logDebugMessage(string messageString)
    {
    }
}
