/*
 * Exit confirmation popup. Showing it in the scene with build index 1 also sends a score update.
 * OK ends the analytics session, turns off the response dispatcher and quits the app one frame
 * later, without closing the popup first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using HTTP;

public class ExitPopup : BasePopup<ExitPopup>
{
    bool exit = false;
    float exitTime;
    
    public override void Show()
    {
        base.Show();

        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            UserController.UpdateScore(new pBase(), null);
        }
    }
    
    void Quit()
    {
        IgaworksManager.EndSession();
        StartCoroutine(WaitQuit());
    }
    
    IEnumerator WaitQuit()
    {
        yield return new WaitForEndOfFrame();
        Application.Quit();
    }

    protected override void Close()
    {
        base.Close();
        exit = false;
    }

	public override void OnBtnOK ()
	{
        ResponseCallbackDispatcher.Singleton.gameObject.SetActive(false);
        ResponseCallbackDispatcher.Singleton.enabled = false;
        Quit();		
    }
}
