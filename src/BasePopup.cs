/*
 * Generic singleton base for popups that pop in with a short scale pulse and hide themselves once
 * it ends. Show activates the object, starts the timer and pushes the popup onto a static list.
 * Close restarts the timer, clears both button events and removes the popup from the list, and
 * Update deactivates it when the timer runs out. Each popup type T has its own list, so ClosePopup
 * closes the most recently shown popup of that type.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BasePopup class
/// </summary>
public class BasePopup<T> : SSingleton<T> where T : MonoBehaviour
{
    // inner class
    public delegate void EventHandler();

    #region property
    protected Transform tm;
    protected Transform box;

    protected float time = 0;
    protected bool show = false;
    protected bool animate = true;

    protected float duration = 0.15f;

    public event EventHandler OnOK;
    public event EventHandler OnCancel;
    #endregion

    #region function
	public bool	Visible
	{
		get { return show; }
		private set {}
	}

    protected virtual void Awake()
    {
        _instance = this as T;
        tm = transform;
        
        box = tm.Find("Box");
        if (box != null)
            box.localScale = Vector3.one * 0.01f;
        
        Vector3 pos = tm.localPosition; pos.x = 0; tm.localPosition = pos;
    }

	protected virtual void Start()
	{
        // 리스트 순서 문제해결 하려면 Start()에서 비활성화..........
		if (show == false)
			gameObject.SetActive(false);
	}

    protected virtual void Update()
    {
		if (this.animate)
		{
			if (time > 0)
			{
				// The scale peaks halfway through: with duration 0.15 and time 0.075, sin(π/2) = 1
				// gives a scale of 1.05.
				box.localScale = Vector3.one * (1.0f + Mathf.Sin(Mathf.PI * time / duration) * 0.05f);
	            
				time -= Time.deltaTime;
				// An exact zero would match neither branch, so it is pushed below zero to let the
				// animation finish.
				if (time == 0)
					time = -1;
			}
			else if (time < 0)
			{
				if (show)
				{
					box.localScale = Vector3.one;
					time = 0;

				}
				else
					gameObject.SetActive(false);
			}	
		}
		else
		{
			if (show)
			{
				box.localScale = Vector3.one;
				time = 0;

			}
			else
				gameObject.SetActive(false);			
		}
    }
	protected virtual void Close()
	{
		time = duration;
		show = false;
		OnOK = null;
		OnCancel = null;

		list.Remove(this);
	}

	public virtual void OnBtnOK()
	{
		// The handler is read before Close, because Close clears the events.
		var eventHandler = OnOK;
		
		Close();
		
		if (eventHandler != null)
			eventHandler();
	}

	public void OnBtnCancel()
	{
		var eventHandler = OnCancel;

		SSingleton<SoundManager>.Instance.Play("button");
		Close();
		
		if (eventHandler != null)
			eventHandler();
	}

    protected virtual void OnBtnClose()
    {
        Close();
    }

	public virtual void Show()
	{
		time = duration;
		show = true;
		
		gameObject.SetActive(true);
		box.localScale = Vector3.one;

		list.Add(this);
	}

	static List<BasePopup<T>> list = new List<BasePopup<T>>();

	public static bool ClosePopup()
	{
		if (list.Count > 0)
		{
			list[list.Count-1].Close();
			return true;
		}
		return false;
	}
	public static int Count
	{
		get { return list.Count; }
	}

	#endregion
}
