/*
 * Steps through the tutorial texts: each WakeUp moves the saved step on and shows it, and closing
 * the popup hands control back to automatic rolling.
 */
using UnityEngine.UI;

public class TutorialPopup : BasePopup<TutorialPopup>
{
    public Text txtDesc;

    /// <summary>
    /// A fresh profile's step is -1: the tutorial has not begun.
    /// </summary>
    public bool IsTutorial
    {
        get { return UserData.Current.Tutorial < DataManager.Tutorial.GetCount(); }
    }

    public void WakeUp()
    {
        // Starting from -1, the first call shows step 0; past the last row the counter still rises
        // but nothing is shown.
        int step = ++UserData.Current.Tutorial;
        if (step >= DataManager.Tutorial.GetCount())
            return;
        txtDesc.text = DataManager.Tutorial[step].desc;
        if (!Visible)
            Show();
    }

    protected override void Close()
    {
        base.Close();
        GamePanel.Instance.AutoRoll();
    }
}
