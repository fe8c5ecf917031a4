/*
 * Adds a solid frame to the photo: Start clones a material from Resources once, and each
 * ProcessBorder call writes the colour and thickness into it and queues it with the render
 * manager.
 */
using System;
using UnityEngine;

public class PhotoBorderProcedureFilmBorder : PhotoBorderProcedureBase
{
    [Range(0.0f, 20.0f)]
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
            Material originalMaterial = Resources.Load(materialResourcePath + "PhotoBorderFilmBorder", typeof(Material)) as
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
        // Size runs from 0 to 20, so the shader receives 0 to 0.2; for example, 5 becomes 0.05.
        m_Material.SetFloat("_Border", m_Size * .01f);
    }
}
