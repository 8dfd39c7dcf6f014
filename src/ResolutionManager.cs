/*
 * Fits the orthographic camera and the UI canvas scaler to the screen's aspect ratio, checking
 * every frame and recomputing only when the camera's pixel size changes. Its execution order of
 * -200 runs it before ScreenManager (-100), whose Awake reads currentResolution and
 * nativeOrthoSize.
 */
using UnityEngine;
using UnityEngine.UI;

[DefaultExecutionOrder(-200)]
public class ResolutionManager : MonoBehaviour
{
	public Camera				mCamera;
	public Vector2      		nativeResolution = new Vector2(682,384);
	public Vector2				currentResolution;
	public Vector2				newResolution;
	public float				nativeOrthoSize = 1.92f;
	
	public CanvasScaler			canvasScaler;

	private float targetRatio;
	public float currentRatio;
	public bool nearestPow2;

	public Material transitionEffect;
	
	void Awake ()
	{
		targetRatio = GetRatio(nativeResolution);
		RefreshResolution();
		
		DebugManager.AddTrace("OrthoSize",
			() => {
				return mCamera.orthographicSize.ToString();
			});
		DebugManager.AddTrace("nativeResolution", 
			() => {
				return nativeResolution.ToString();
			});
		DebugManager.AddTrace("currentResolution", 
			() => {
				return currentResolution.ToString();
			});
	}
	
	void Update ()
	{
		RefreshResolution();
	}
	
	void RefreshResolution ()
	{
		newResolution = GetCurrentGameResolution();
		
		if (newResolution != currentResolution)
		{
			currentResolution = newResolution;
			currentRatio = GetRatio(newResolution);

			// Screens narrower than native widen the view. Example: native 682/384 ≈ 1.776 and a
			// 4:3 screen at 1.333 give a size of 1.92 × 1.776 / 1.333 ≈ 2.56, and the UI matches
			// width. Wider screens keep 1.92 and match height.
			if (currentRatio < targetRatio)
			{
				mCamera.orthographicSize = nativeOrthoSize * (targetRatio / currentRatio);
				canvasScaler.matchWidthOrHeight = 0f;
			}
			else
			{
				mCamera.orthographicSize = nativeOrthoSize;
				canvasScaler.matchWidthOrHeight = 1f;
				
			}
		}
	}
	
	float GetRatio (Vector2 resolution)
	{
		return resolution.x / resolution.y;
	}

	Vector2 GetCurrentGameResolution ()
	{
		// The longer side is always returned as x, so a portrait camera rect gives the same
		// landscape ratio.
		if (mCamera.pixelRect.width > mCamera.pixelRect.height)
            return new Vector2(mCamera.pixelRect.width,mCamera.pixelRect.height);
        return new Vector2(mCamera.pixelRect.height,mCamera.pixelRect.width);
	}
}
