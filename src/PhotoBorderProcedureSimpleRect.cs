/*
 * Draws a plain coloured rectangle frame: Start clones its material from Resources once, and
 * ProcessBorder sets the colour and width, then queues the material for the render batch.
 */
using System;
using UnityEngine;

public class PhotoBorderProcedureSimpleRect : PhotoBorderProcedureBase
{
    [Range(0.0f, 5.0f)]
    public float m_Size = 0;
    public Color m_Color;

    private Material m_Material;

    private static string materialResourcePath
    {
        get
        {
            return "Materials/PhotoEditor/PhotoBorders/";
        }
    }

    void Start()
    {
        if (null == m_Material)
        {
            Material originalMaterial = Resources.Load(materialResourcePath + "PhotoBorderSimpleRect", typeof(Material)) as
                                        Material;

            m_Material = Instantiate(originalMaterial) as Material;

            Resources.UnloadAsset(originalMaterial);
        }
    }

    public override void ProcessBorder()
    {
        PreparePXShader();

        PhotoEditor.Instance.photoRenderManager.AddRenderCommand(m_Material);
    }

    private void PreparePXShader()
    {
        m_Material.SetColor("_Color", m_Color);
        // Size is limited to 0–5, which gives the shader at most 0.05; for example, 2.5 becomes
        // 0.025.
        m_Material.SetFloat("_Border", m_Size * .01f);
    }
}
