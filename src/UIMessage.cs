using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message with a title, hidden again after two seconds.
/// </summary>
public class UIMessage : SSingleton<UIMessage>
{
    const float ShowTime = 2f;

    public Text txtTitle;
    public Text txtMessage;

    int shown;

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        if (shown == 0)
            gameObject.SetActive(false);
    }

    public void Show(string title, string message)
    {
        txtTitle.text = title;
        txtMessage.text = message;
        gameObject.SetActive(true);
        StartCoroutine(Hide(++shown));
    }

    IEnumerator Hide(int count)
    {
        yield return new WaitForSeconds(ShowTime);
        // A later message restarts the time.
        if (count == shown)
            gameObject.SetActive(false);
    }
}
