/*
 * Shows a blurred snapshot of what a canvas's camera renders, on a RawImage. Init must run first
 * to fetch the image. Blur renders the camera once into a half-resolution temporary texture, blurs
 * it in place and displays it. Dispose hides the image and clears its texture, which lets the next
 * Blur take a new snapshot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[RequireComponent( typeof(RawImage) )]
public class BluredRawImage : MonoBehaviour, IDisposable
{
    const RenderTextureFormat TextureFormat = RenderTextureFormat.RGB565;
    const RenderTextureFormat FallbackTextureFormat = RenderTextureFormat.ARGB32;

    RawImage image;
    RenderTexture renderTexture;
    public Canvas canvas;

    public void Init()
    {
        image = GetComponent<RawImage>();
        image.enabled = false;
        gameObject.SetActive(true);
    }

    public void Blur ( float factor )
    {
        // A snapshot is already shown, so Blur does nothing until Dispose clears it.
        if( image.texture != null )
        {
            return;
        }

        var cam = canvas.worldCamera;
        // The shift halves the screen size, so a 1920x1080 screen gives 960x540; the texture below
        // has a 16-bit depth buffer.
        int width = Screen.width >> 1;
        int height = Screen.height >> 1;

        renderTexture = RenderTexture.GetTemporary ( width, height, 16 );
        renderTexture.autoGenerateMips = false;
        renderTexture.filterMode = FilterMode.Bilinear;
        renderTexture.DiscardContents();
        // Renders once into the texture, then detaches it so the camera draws to the screen again.
        cam.targetTexture = renderTexture;
        cam.Render();
        cam.targetTexture = null;

        BlurHelper.ApplyBlur( renderTexture, renderTexture, 3, factor );
        image.texture = renderTexture;
        image.enabled = true;
    }

    static RenderTextureFormat GetTextureFormat ()
    {
        return SystemInfo.SupportsRenderTextureFormat( TextureFormat ) ? TextureFormat : FallbackTextureFormat;
    }

    public void Dispose ()
    {
        if( image != null )
        {
            image.texture = null;
            image.enabled = false;
        }

        if( renderTexture != null )
        {
            renderTexture.DiscardContents();
            renderTexture.Release();
            RenderTexture.ReleaseTemporary( renderTexture );
            renderTexture = null;
        }
    }
}
