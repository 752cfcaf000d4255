/*
 * Blurs a texture into a target RenderTexture through a material built lazily from a shader looked
 * up by name. ApplyBlur blits the source through shader pass 0 into a temporary texture of the
 * source's size. Each iteration then runs passes 1 and 2, releasing each temporary once it has
 * been read, and the result is finally copied into the target.
 */
using UnityEngine;

public static class BlurHelper
{

    /// <summary>
    /// Created once and reused; HideAndDontSave keeps it hidden and out of saved scenes.
    /// </summary>
    static Material blurMaterial;

    static Material BlurMaterial
    {
        get
        {
            if( blurMaterial == null )
            {
                blurMaterial = new Material( Shader.Find( "Alsanor/Blur/FastBlur" ) )
                {
                    hideFlags =
                    (HideFlags.HideAndDontSave)
                };
            }
            return blurMaterial;
        }
    }

    public static void ApplyBlur ( Texture source, RenderTexture targetTexture, int BlurIterations = 2, float BlurSize = 1.0f, int DownSample = 0 )
    {
        // The offset scale is 1/2^DownSample: DownSample 0 gives 1 and DownSample 2 gives 0.25.
        // The temporary textures keep the source's size regardless.
        float offsetMod = ( 1.0f / ( ( 1.0f ) * ( 1 << DownSample ) ) );

        BlurMaterial.SetVector( "_Parameter", new Vector2( BlurSize * offsetMod, -BlurSize * offsetMod ) );

        int width = source.width;
        int height = source.height;

        RenderTexture rtSource = RenderTexture.GetTemporary( width, height, 0, targetTexture.format );
        rtSource.filterMode = FilterMode.Bilinear;
        rtSource.wrapMode = TextureWrapMode.Clamp;
        Graphics.Blit( source, rtSource, BlurMaterial, 0 );

        for( int iteration = 0; iteration < BlurIterations; iteration++ )
        {

            // Each iteration widens the offset by one more unit: with BlurSize 1 and DownSample 0,
            // iteration 0 uses ±1 and iteration 1 uses ±2.
            float iterationOffs = ( iteration * 1.0f );
            BlurMaterial.SetVector( "_Parameter", new Vector4( BlurSize * offsetMod + iterationOffs, -BlurSize * offsetMod - iterationOffs, 0f, 0f ) );

            RenderTexture rtDest = RenderTexture.GetTemporary( width, height, 0, targetTexture.format );
            rtDest.filterMode = FilterMode.Bilinear;
            Graphics.Blit( rtSource, rtDest, BlurMaterial, 1 );
            RenderTexture.ReleaseTemporary( rtSource );
            rtSource = rtDest;

            rtDest = RenderTexture.GetTemporary( width, height, 0, targetTexture.format );
            rtDest.filterMode = FilterMode.Bilinear;
            Graphics.Blit( rtSource, rtDest, BlurMaterial, 2 );
            RenderTexture.ReleaseTemporary( rtSource );
            rtSource = rtDest;

        }

        // The source is read only by the first blit, so the target may also be the source, as in
        // BluredRawImage's in-place call.
        targetTexture.DiscardContents();
        Graphics.Blit( rtSource, targetTexture );
        rtSource.DiscardContents();
        RenderTexture.ReleaseTemporary( rtSource );
    }
}
