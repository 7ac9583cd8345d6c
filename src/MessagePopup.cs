/*
 * A single shared message box with an OK button and an optional Cancel button. Every Show overload
 * ends in the three-argument one.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : BasePopup<MessagePopup>
{
    public enum eButtonStyle
    {
        OK,
        OKCancel
    }

    public Text txtMessage;
    public GameObject btnCancel;

    public static void Show(string message)
    {
        Show(message, eButtonStyle.OK, null);
    }

    public static void Show(string message, EventHandler onOK)
    {
        Show(message, eButtonStyle.OK, onOK);
    }

    /// <summary>
    /// OK runs onOK once; Cancel only closes.
    /// </summary>
    public static void Show(string message, eButtonStyle style, EventHandler onOK)
    {
        var popup = Instance;
        popup.txtMessage.text = message;
        popup.btnCancel.SetActive(style == eButtonStyle.OKCancel);
        if (!popup.Visible)
            popup.Show();
        // If the popup is already visible, its text and buttons change in place, and onOK is added
        // on top of any handlers already added.
        popup.OnOK += onOK;
    }
}
