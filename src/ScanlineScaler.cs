using UnityEngine;

// The scale is passed to the shaders as a Vector4 via Shader.SetGlobalVector, under the name _ScanlineScale.
public class ScanlineScaler
{
    public ScanlineScaler()
    {
    }

    public static void ApplyScale( bool fromEditorScript = false )
    {
        int yres = PerformanceManager.GetNativeResolutionY();
        // One scanline per two screen rows, per 16-pixel texture height: at 720 rows this is 22.5.
        float numLinesPerTextureHeight = 0.5f * yres / 16.0f;

        // Above 1000 rows the count is halved again, e.g. 1080 rows gives 33.75 / 2 = 16.875.
        if( yres > 1000 )
        {
            numLinesPerTextureHeight *= 0.5f; // divide by 2 again for high resolutions
        }

        Vector4 scanlineScale = Vector4.zero;
        scanlineScale.x = 1.0f;
        scanlineScale.y = numLinesPerTextureHeight;
        scanlineScale.z = numLinesPerTextureHeight;
        // One over half the screen height, e.g. 1 / 540 at 1080 rows.
        scanlineScale.w = 1.0f / ( yres * 0.5f );

        Shader.SetGlobalVector( "_ScanlineScale", scanlineScale );
    }
}
