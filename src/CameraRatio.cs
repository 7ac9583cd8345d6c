/*
 * Sets the orthographic camera size from the screen's aspect ratio; a 9:16 portrait screen gives
 * exactly 5.
 */
using UnityEngine;

public class CameraRatio : MonoBehaviour
{
	const float RATIO = 0.5625f;
    void Start()
	{
		float screenRatio = (float)Screen.height/(float)Screen.width;
		Camera.main.orthographicSize = 5f * screenRatio *RATIO;
	}
}
