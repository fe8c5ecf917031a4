/*
 * Blends a texture over the photo as a border step: Start clones the overlay material from the
 * effects folder, and ProcessBorder sets the texture and its strength before queuing the material
 * with the render manager.
 */
using System;
using UnityEngine;

public class PhotoBorderProcedureOverlayTexture : PhotoBorderProcedureBase
{
    public Texture2D m_OverlayTexture = null;

    [Range(0.0f, 100.0f)]
    public float m_OverlayIntensity;

    private Material m_Material;

    private static string materialResourcePath
    {
        get
        {
            return "Materials/PhotoEditor/PhotoEffects/";
        }
    }

    public override void ProcessBorder()
    {
        PreparePXShader();

        PhotoEditor.Instance.photoRenderManager.AddRenderCommand(m_Material);
    }

    void Start()
    {
        if (null == m_Material)
        {
            Material originalMaterial = Resources.Load(materialResourcePath + "PhotoEffectOverlayTexture", typeof(Material)) as
                                        Material;

            m_Material = Instantiate(originalMaterial) as Material;

            Resources.UnloadAsset(originalMaterial);
        }
    }

    private void PreparePXShader()
    {
        m_Material.SetTexture("_OverlayTex", m_OverlayTexture);
        // Intensity is a 0–100 percentage scaled to 0–1; for example, 40 becomes 0.4.
        m_Material.SetFloat("_OverlayIntensity", m_OverlayIntensity * 0.01f);
    }
}
