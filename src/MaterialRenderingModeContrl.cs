/*
 * Switches a material between opaque and premultiplied-alpha transparent rendering by writing the
 * blend factors, the depth-write flag, the shader keywords and the render queue, the same values
 * Player's material formatting prints.
 */
using UnityEngine;

/// <summary>
/// 材质渲染模式切换：设置该模式的混合方式、深度写入、关键字和渲染队列
/// </summary>
public static class MaterialRenderingModeContrl
{
    public enum RenderingMode
    {
        Opaque,
        Transparent
    }

    public static void SetMaterialRenderingMode(Material material, RenderingMode renderingMode)
    {
        switch (renderingMode)
        {
            case RenderingMode.Opaque:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 1);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                // A queue of -1 makes Unity use the shader's own render queue.
                material.renderQueue = -1;
                break;
            case RenderingMode.Transparent:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                // One and OneMinusSrcAlpha blend premultiplied colour: result = source +
                // destination × (1 − source alpha), so alpha 0.25 keeps 75% of what lies behind.
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                // With depth writes off, queue 3000 draws the material with transparent geometry
                // after opaque objects.
                material.renderQueue = 3000;
                break;
        }
    }
}
