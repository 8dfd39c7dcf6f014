/*
 * Derives conversion factors between a reference resolution, the current screen resolution taken
 * from ResolutionManager, and world units of the main camera. It then converts normalized
 * rectangles and world positions to screen-pixel rectangles. Awake computes the factors once, with
 * the resolution at that moment, after ResolutionManager's Awake has run because of its earlier
 * execution order.
 */
using UnityEngine;

[DefaultExecutionOrder(-100)]
public class ScreenManager : MonoBehaviour
{
    private ResolutionManager resolutionManager;
    public Vector2 refResolution;
    [HideInInspector]
    public float refToScreenRatio;
    [HideInInspector]
    public float screenToRefRatio;
    [HideInInspector]
    public Vector2 cameraVisibleAreaSize;

    [HideInInspector]
    public float refRatio;
    [HideInInspector]
    public float screenRatio;
    private Vector2 bottomLeftGameAreaPos;

    public float pixelToUnitRatio = 0.01f;
    public float unitToPixelRatio = 100;

    void Awake()
    {
        resolutionManager = GetComponent<ResolutionManager>();
        RefreshRatios();

        DebugManager.AddTrace("Ref Ratio",
            () =>
            {
                return refRatio.ToString();
            });
        DebugManager.AddTrace("Screen Ratio",
            () =>
            {
                return screenRatio.ToString();
            });
    }
    void Update()
    {
    }
    void RefreshRatios()
    {
        // The size equals the native value only when ResolutionManager kept the wide-screen
        // branch, where height is matched, so height scales. Otherwise width does. Example: a
        // reference height of 1080 on a 720-pixel-high screen gives refToScreenRatio 0.667 and
        // screenToRefRatio 1.5.
        if (Camera.main.orthographicSize == resolutionManager.nativeOrthoSize)
        {
            screenToRefRatio = refResolution.y / resolutionManager.currentResolution.y;
            refToScreenRatio = resolutionManager.currentResolution.y / refResolution.y;
        }
        else
        {
            screenToRefRatio = refResolution.x / resolutionManager.currentResolution.x;
            refToScreenRatio = resolutionManager.currentResolution.x / refResolution.x;
        }

        refRatio = refResolution.x / refResolution.y;
        screenRatio = resolutionManager.currentResolution.x / resolutionManager.currentResolution.y;
        // The visible height is twice the orthographic size and the width is that height times the
        // screen ratio.
        cameraVisibleAreaSize = new Vector2(screenRatio * Camera.main.orthographicSize * 2, Camera.main.orthographicSize * 2);
    }
    public Rect ConvertRectRatioToScreenRect(Rect rectRatio)
    {
        return new Rect(rectRatio.x * resolutionManager.currentResolution.x, rectRatio.y * resolutionManager.currentResolution.y, rectRatio.width * resolutionManager.currentResolution.x, rectRatio.height * resolutionManager.currentResolution.y);
    }
    public Rect ConvertRectRatioToGameRect(Rect rectRatio)
    {
        // dx and dy centre the scaled reference area on the screen. In the height-matched case dy
        // is 0 and dx is half the extra width, e.g. (1280 - 1000) × 0.5 = 140.
        float dx = (resolutionManager.currentResolution.x - refResolution.x * refToScreenRatio) * 0.5f;
        float dy = (resolutionManager.currentResolution.y - refResolution.y * refToScreenRatio) * 0.5f;

        return new Rect(dx + rectRatio.x * refResolution.x * refToScreenRatio, dy + rectRatio.y * refResolution.y * refToScreenRatio,
        rectRatio.width * refResolution.x * refToScreenRatio,
        rectRatio.height * refResolution.y * refToScreenRatio);
    }

    public Rect ConvertWorldPosToGameRect(Vector2 pos, Vector2 size)
    {
        // The world position is shifted so that the bottom-left of the visible area becomes 0,
        // then converted from units to reference pixels and on to screen pixels. size is taken as
        // reference pixels and is only scaled to the screen.
        return new Rect((pos.x + cameraVisibleAreaSize.x * 0.5f) * unitToPixelRatio * refToScreenRatio,
        (pos.y + cameraVisibleAreaSize.y * 0.5f) * unitToPixelRatio * refToScreenRatio,
        size.x * refToScreenRatio,
        size.y * refToScreenRatio);
    }
    public void DebugRect(Rect r)
    {
        // Each corner goes through the inverse of ConvertWorldPosToGameRect back to world space,
        // so the edges can be drawn in the scene view for three seconds.
        Vector2 tl = new Vector2(r.xMin, r.yMin) * pixelToUnitRatio * screenToRefRatio - cameraVisibleAreaSize * 0.5f;
        Vector2 tr = new Vector2(r.xMax, r.yMin) * pixelToUnitRatio * screenToRefRatio - cameraVisibleAreaSize * 0.5f;
        Vector2 bl = new Vector2(r.xMin, r.yMax) * pixelToUnitRatio * screenToRefRatio - cameraVisibleAreaSize * 0.5f;
        Vector2 br = new Vector2(r.xMax, r.yMax) * pixelToUnitRatio * screenToRefRatio - cameraVisibleAreaSize * 0.5f;

        Debug.DrawLine(tl, tr, Color.red, 3f);
        Debug.DrawLine(tr, br, Color.green, 3f);
        Debug.DrawLine(br, bl, Color.blue, 3f);
        Debug.DrawLine(bl, tl, Color.magenta, 3f);
    }

}
