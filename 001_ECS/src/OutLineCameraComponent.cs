/*
 * Draws an outline around one target model as a camera image effect. RefreshCommandBuff records
 * the target's renderers in a flat color into a reduced-size render texture. Each frame
 * OnRenderImage runs that buffer, blurs the result through passes 0 and 1 of the outline material,
 * and uses pass 2 to combine it with the camera image. AddTarget and RemoveTarget keep a single
 * target and rebuild the buffer, and until a buffer exists the image is copied unchanged.
 * OnDestroy releases the textures and the buffer.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class OutLineCameraComponent : MonoBehaviour
{
    RenderTexture renderTexture;
    CommandBuffer commandBuffer;

    RenderTexture temp1, temp2;

    [Header("单色shader")]
    public Shader preoutlineShader;
    [Header("描边shader")]
    public Shader shader;

    Material _preoutlineMaterial;
    Material _material;
    public Material mMaterial
    {
        get
        {
            if (_material == null)
            {
                _material = GenerateMaterial(shader);
                // The color is copied only when the material is first made, so later changes to
                // outLineColor do not reach it; the flat-color material likewise takes its color
                // once, in Awake.
                _material.SetColor("_OutlineColor", outLineColor);
            }
            return _material;
        }
    }

    [Header("降分辨率，与描边宽度对应")]
    public int downSample = 2;
    [Header("描边强度")]
    [Range(0f, 10f)]
    public float outLineStrength = 3;
    public Color outLineColor;
    private void Awake()
    {
        _preoutlineMaterial = GenerateMaterial(preoutlineShader);
        _preoutlineMaterial.SetColor("_MainColor", outLineColor);
    }
    protected Material GenerateMaterial(Shader shader)
    {
        // Returns null for a missing or unsupported shader, which makes OnRenderImage fall back to
        // a plain copy when this is the outline shader.
        if (shader == null) return null;
        if (!shader.isSupported) return null;
        Material material = new Material(shader);
        material.hideFlags = HideFlags.DontSave;
        if (material)
            return material;
        return null;
    }

    BaseModel targetModel;
    public void AddTarget(BaseModel target)
    {
        targetModel = target;
        RefreshCommandBuff();
    }
    /// <summary>
    /// Clears the target when it matches, then rebuilds the command buffer without it.
    /// </summary>
    public void RemoveTarget(BaseModel target)
    {
        if (targetModel == target) targetModel = null;
        RefreshCommandBuff();
    }

    public void RefreshCommandBuff()
    {
        // The previous render textures are released here and requested again on every refresh.
        if (renderTexture) RenderTexture.ReleaseTemporary(renderTexture);
        if (temp1) RenderTexture.ReleaseTemporary(temp1);
        if (temp2) RenderTexture.ReleaseTemporary(temp2);

        // Integer division, so downSample must be positive: a 1920 x 1080 screen with downSample 2
        // gives three 960 x 540 textures.
        int width = Screen.width / downSample;
        int height = Screen.height / downSample;
        renderTexture = RenderTexture.GetTemporary(width, height, 0);
        temp1 = RenderTexture.GetTemporary(width, height, 0);
        temp2 = RenderTexture.GetTemporary(width, height, 0);

        commandBuffer = new CommandBuffer();
        commandBuffer.SetRenderTarget(renderTexture);
        commandBuffer.ClearRenderTarget(true, true, Color.black);

        // With no target the buffer only clears the texture to black.
        for (int i = 0; targetModel != null && i < targetModel._ModelData._MeshRenderers.Length; i++)
        {
            Renderer target = targetModel._ModelData._MeshRenderers[i];
            commandBuffer.DrawRenderer(target, _preoutlineMaterial);
        }
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (mMaterial && renderTexture && commandBuffer != null)
        {
            Graphics.ExecuteCommandBuffer(commandBuffer);

            Graphics.Blit(renderTexture, temp1, mMaterial, 0);//先横向模糊
            mMaterial.SetTexture("_BlurTex", temp1);

            Graphics.Blit(renderTexture, temp2, mMaterial, 1);//再纵向模糊
            // Pass 2 reads _BlurTex, which at this point holds the vertical blur in temp2.
            mMaterial.SetTexture("_BlurTex", temp2);

            mMaterial.SetFloat("_OutlineStrength", outLineStrength);
            Graphics.Blit(source, destination, mMaterial, 2);//描边算法
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }
    private void OnDestroy()
    {
        if (renderTexture)
        {
            RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture = null;
        }
        if (temp1)
        {
            RenderTexture.ReleaseTemporary(temp1);
            temp1 = null;
        }
        if (temp2)
        {
            RenderTexture.ReleaseTemporary(temp2);
            temp2 = null;
        }
        if (commandBuffer != null)
        {
            commandBuffer.Release();
            commandBuffer = null;
        }
    }
}
