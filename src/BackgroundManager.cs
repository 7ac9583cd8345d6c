/*
 * Swaps the sprite on this object's SpriteRenderer, either picking at random from one of two
 * arrays or taking a given sprite, and saves the sprite it replaces so Restore can put it back.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
	private SpriteRenderer sr;
	public Sprite[] backgrounds;
	public Sprite[] backgroundsTrip;
	public static BackgroundManager Instance { get; private set; }
	Sprite lastBackground;

	int lastBack = -1;
	int lastTrip = -1;
	void Awake ()
	{
		Instance = this;

		sr = GetComponent<Renderer>() as SpriteRenderer;

		Change();
		
	}

	public void Change()
	{
		lastBackground = sr.sprite;

		int i;

		// Redraws until the index differs from the previous pick; the length check stops an
		// endless loop when the array holds one sprite.
		do {
			i = Random.Range(0, backgrounds.Length);
		} while(i == lastBack && backgrounds.Length > 1);

		lastBack = i;

		sr.sprite = backgrounds[lastBack];
	}

	public void Change(Sprite sprite)
	{
		lastBackground = sr.sprite;

		sr.sprite = sprite;
	}

	public void ChangeTrip ()
	{
		lastBackground = sr.sprite;
		
		int i;
		
		do {
			i = Random.Range(0, backgroundsTrip.Length);
		} while(i == lastTrip && backgroundsTrip.Length > 1);
		
		lastTrip = i;
		
		sr.sprite = backgroundsTrip[lastTrip];
	}

	public void Restore()
	{
		sr.sprite = lastBackground;
	}
}
