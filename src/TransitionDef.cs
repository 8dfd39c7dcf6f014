/*
 * Runs a full-screen transition by tweening a material float from 0 to 1, calling the caller's
 * callback at the peak, then tweening back to 0 and disabling the image. Awake copies the
 * inspector values into static fields, so Display can be called statically, and later instances
 * overwrite the copies. The image shows a random greyscale noise texture. Adapt sets the
 * material's tiling counts from the current aspect ratio.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TransitionDef : MonoBehaviour
{
    private static ResolutionManager resolutionManager;

    private static RectTransform mRectTransform;

    public Material transitionMaterialP;
    public int texSizeP = 64;
    public float repeatScaleP = 0.25f;

    /// <summary>
    /// Name of the shader float that the in and out tweens drive.
    /// </summary>
    private static string transitionTimePropName = "_TransTime";

    private static Material transitionMaterial;
    private static Image mImage;
    private static Sprite patternSprite;
    private static int texSize;
    private static float repeatScale;

    private void Awake()
    {
        resolutionManager = Managers.GameManagers.GetComponent<ResolutionManager>();
        mRectTransform = GetComponent<RectTransform>();
        transitionMaterial = transitionMaterialP;
        texSize = texSizeP;
        repeatScale = repeatScaleP;

        mImage = GetComponent<Image>();
        GeneratePattern();
        transitionMaterial.SetFloat(transitionTimePropName, 0);
    }

    private static void Hide()
    {
        mImage.enabled = false;
    }

    public static void Display(TweenCallback callback, float inTime = 0.45f, float flashTime = 0.1f, float outTime = 0.85f, bool isFront = false)
    {
        // In Unity UI, later siblings draw on top. First sibling puts the transition behind its
        // siblings; isFront moves it to last so it covers them.
        if (!isFront)
        {
            mRectTransform.SetAsFirstSibling();
        }
        else
        {
            mRectTransform.SetAsLastSibling();
        }

        // A new pattern is drawn only when there is an in phase to show it.
        if (inTime > 0)
        {
            GeneratePattern();
        }
        
        Adapt();

        mImage.enabled = true;
        transitionMaterial.SetFloat(transitionTimePropName, 0);
        
        var seq = DOTween.Sequence();

        seq.Append(transitionMaterial.DOFloat(1, transitionTimePropName, inTime));
        // Holds at full coverage for 0.01 + flashTime seconds, 0.11 s by default, before the
        // callback runs.
        seq.AppendInterval(0.01f + flashTime);
        seq.AppendCallback(callback);
        // Redraw a new pattern
        seq.AppendCallback(GeneratePattern);
        // Because the pattern was regenerated after the callback, the out phase uses different
        // noise from the in phase.
        seq.Append(transitionMaterial.DOFloat(0, transitionTimePropName, outTime));
        seq.AppendCallback(Hide);
    }

    /* Transition Pattern */

    private static void GeneratePattern()
    {
        // Create a randomized greyscale texture for repeat
        var tex = new Texture2D(texSize, texSize);

        for (var x = 0; x < tex.width; x++)
        {
            for (var y = 0; y < tex.height; y++)
            {
                // Each texel gets its own random grey level between 0 and 1, fully opaque.
                var randGrey = Random.value;
                var color = new Color(randGrey, randGrey, randGrey, 1f);
                tex.SetPixel(x, y, color);
            }
        }

        tex.Apply();

        // Repeat wrapping lets the material tile the texture, and point filtering keeps each
        // texel's edges hard.
        tex.wrapMode = TextureWrapMode.Repeat;
        tex.filterMode = FilterMode.Point;

        // The sprite covers the whole texture with a centred pivot at 100 pixels per unit.
        var sp = Sprite.Create(tex, new Rect(0, 0, texSize, texSize), new Vector2(0.5f, 0.5f), 100f);

        // The previous pattern is no longer shown, so its sprite and texture are freed.
        if (patternSprite != null)
        {
            // Destroys the old texture as well as the old sprite.
            Destroy(patternSprite.texture);
            Destroy(patternSprite);
        }
        patternSprite = sp;

        mImage.sprite = sp;
    }

    private static void Adapt()
    {
        // The width is the aspect ratio times the native height. For example, a ratio of 1.5 with
        // a native height of 720 gives 1080 x 720.
        var resolution = new Vector2(resolutionManager.currentRatio * resolutionManager.nativeResolution.y, resolutionManager.nativeResolution.y);

        var texelScale = 1f / texSize;

        // Tiling counts are pixels / texSize * repeatScale. For example, 1080 / 64 * 0.25 =
        // 4.21875 across and 720 / 64 * 0.25 = 2.8125 down.
        transitionMaterial.SetFloat("_RepeatX", resolution.x * texelScale * repeatScale);
        transitionMaterial.SetFloat("_RepeatY", resolution.y * texelScale * repeatScale);
    }
}
