/*
 * Runs a queue of materials as full-screen passes over an input photo, alternating between two
 * render textures, then copies the result into an output texture through a print material. Effect
 * procedures call AddRenderCommand to queue their materials. ExecuteRenderBatch then optionally
 * appends the two logo materials, renders the first pass from the input texture, alternates the
 * remaining passes between the two targets, and clears the queue. Each pass is drawn by a
 * PhotoEffectWall found among the children, which Awake initializes with m_PhotoCamera. The input
 * and output textures must be set before a batch runs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

public class PhotoEditorRenderManager : MonoBehaviour
{
	public Camera m_PhotoCamera;
	public Material m_TelrotroLogo;
	
	/// <summary>
	/// Logo size as a percentage of the texture's pixel size, measured against a 1920x1080 frame;
	/// see the rectangle math in SetModelNameLogoTextureName.
	/// </summary>
	[Range(10,1000)]
	public float m_TelrotroLogoScaleX = 100;
	[Range(10,1000)]
	public float m_TelrotroLogoScaleY = 100;
	/// <summary>
	/// Offset in normalized frame units, taken from the left or the right edge depending on
	/// m_TelrotroLogoAllign; Center ignores it.
	/// </summary>
	[Range(0, 1)]
	public float m_TelrotroLogoPosX;
	[Range(0, 1)]
	public float m_TelrotroLogoPosY;
	[Range(0,1)]
	public float m_TelrotroLogoAlpha = 0.4f;
	/// <summary>
	/// Read only by SetTelrotroLogo, which runs once from Awake.
	/// </summary>
	public E_LogoAllign m_TelrotroLogoAllign;

	/// <summary>
	/// Template material; Awake makes a copy, so texture and rectangle settings change the copy and
	/// not this asset.
	/// </summary>
	public Material m_ModelNameLogo;
	
	[Range(10,1000)]
	public float m_ModelNameLogoScaleX = 100;
	[Range(10,1000)]
	public float m_ModelNameLogoScaleY = 100;
	[Range(0, 1)]
	public float m_ModelNameLogoPosX;
	[Range(0, 1)]
	public float m_ModelNameLogoPosY;
	[Range(0,1)]
	public float m_ModelNameLogoAlpha = 0.4f;
	public E_LogoAllign m_ModelNameLogoAllign;

	/// <summary>
	/// Whether to repeatingly process the procedures of each effect.
	/// Note that it will make quite an impact on the performance, and the values
	/// of each procedure parameter might be changed (first constructor).
	/// </summary>
	public bool m_RealtimeRender;

	/// <summary>
	/// Materials queued for the next ExecuteRenderBatch, in draw order; emptied at the end of each
	/// batch.
	/// </summary>
	private List<S_RenderCommand> m_RenderBatch;
	/// <summary>
	/// Static, so it is shared by all instances; each Awake replaces it with a fresh pair.
	/// </summary>
	private static List<RenderTexture> m_RenderTextures = null;
	private Texture m_IntputTexture;
	private Texture m_OutputTexture;
	/// <summary>
	/// Index (0 or 1) of the render texture holding the latest pass result.
	/// </summary>
	private int m_SourceRenderTextureIndex;
	private PhotoEffectWall m_PhotoWall;
	private Material m_PrintOutputMaterial;

	private Material m_TelrotroLogoMaterial;
	
	private string m_ModelNameTextureName;
	/// <summary>
	/// Setting this unloads the previous model-name texture and loads the new one from Resources;
	/// it reads back null if null was set or the load failed.
	/// </summary>
	public string modelNameTextureName
	{
		get
		{
			return m_ModelNameTextureName;
		}
		set
		{
			SetModelNameLogoTextureName(value);
		}
	}
	private Material m_ModelNameMaterial;
	private Texture m_ModelNameTexture;
	private static string nameLogoTextureResourcePath
	{
		get { return "Textures/ModelNameLogos/"; }
	}
	
	public enum E_LogoAllign
	{
		Left = 0,
		Right,
		Center
	};

	public void SetInputTexture(Texture inputTexture)
	{
		m_IntputTexture = inputTexture;
	}
	public void SetOutputTexture(Texture outputTexture)
	{
		m_OutputTexture = outputTexture;
	}

	public void SetOutputScale(float scale)
	{
		m_PrintOutputMaterial.SetFloat("_Scale", scale);
	}

	public void AddRenderCommand(Material material)
	{
		m_RenderBatch.Add(new S_RenderCommand(material));
	}
	
	/// <summary>
	/// With logos true, the logo passes are queued last, so they are drawn over every effect; the
	/// model-name pass is added only when its texture loaded.
	/// </summary>
	public void ExecuteRenderBatch(bool logos = true)
	{
	    if (logos)
	    {
            AddRenderCommand(m_TelrotroLogoMaterial);
            if (null != m_ModelNameMaterial && null != m_ModelNameTexture)
            {
                AddRenderCommand(m_ModelNameMaterial);
            }
	    }

		m_SourceRenderTextureIndex = 0;
		// 两条RenderTexture轮番画：
		// temporary render texture => [effect 0] => [effect 1] => [effect 2] => [final head]

		// render input texture through head effect
		if (0 < m_RenderBatch.Count)
		{
			// The first pass reads the input texture and writes target 0.
			m_PhotoWall.Render(m_RenderBatch[0].m_Material, m_IntputTexture, m_RenderTextures[m_SourceRenderTextureIndex]);
			// then render before-head-effect texture through other effects
			for (int i = 1, cnt = m_RenderBatch.Count; i < cnt; ++i)
			{
				// (index + 1) & 1 toggles between 0 and 1: with three queued materials the passes
				// write 0, then 1, then 0, leaving the result in target 0.
				int destRenderTextureIndex = (m_SourceRenderTextureIndex + 1) & 0x1;
				m_PhotoWall.Render(m_RenderBatch[i].m_Material, m_RenderTextures[m_SourceRenderTextureIndex], m_RenderTextures[destRenderTextureIndex]);
				m_SourceRenderTextureIndex = destRenderTextureIndex; // 'swap' RenderTextures
			}
		}

		// The output must be a RenderTexture, because Render reads the target's width and height.
		if (null != m_OutputTexture)
		{
			m_PhotoWall.Render(m_PrintOutputMaterial, (m_RenderTextures[m_SourceRenderTextureIndex]), m_OutputTexture as RenderTexture);
		}

		// Clearing the queue and resetting the print scale to 1 makes each batch start empty, and
		// a SetOutputScale call lasts for one batch only.
		m_RenderBatch.Clear();
		SetOutputScale(1.0f);
	}

	/// <summary>
	/// With an empty batch nothing is drawn, and index 0 is returned.
	/// </summary>
	public RenderTexture GetLastUsedRenderTarget()
	{
		return m_RenderTextures[m_SourceRenderTextureIndex];
	}
	
	private void Awake()
	{
		m_RenderBatch = new List<S_RenderCommand>();
		m_RenderTextures = new List<RenderTexture>();
		// Both targets use the photo size from ItemPhoto with no depth buffer, and point
		// filtering, so passes sample texels without interpolation.
		m_RenderTextures.Add(new RenderTexture(ItemPhoto.photoSizeX, ItemPhoto.photoSizeY, 0, RenderTextureFormat.ARGB32));
		m_RenderTextures.Add(new RenderTexture(ItemPhoto.photoSizeX, ItemPhoto.photoSizeY, 0, RenderTextureFormat.ARGB32));
		m_RenderTextures[0].name = "EffectRenderTexture0";
		m_RenderTextures[1].name = "EffectRenderTexture1";
		
		m_RenderTextures[0].filterMode = FilterMode.Point;
		m_RenderTextures[1].filterMode = FilterMode.Point;
		
		m_RenderTextures[0].Create();
		m_RenderTextures[1].Create();

		m_PhotoWall = GetComponentInChildren<PhotoEffectWall>();
		if (null != m_PhotoWall)
		{
			m_PhotoWall.Initialize(m_PhotoCamera);
			// A copy of the wall's own material, so SetOutputScale changes only this instance.
			m_PrintOutputMaterial = Instantiate(m_PhotoWall.renderer.sharedMaterial) as Material;
		}
		
		// The material must exist before modelNameTextureName is set, or no texture is loaded.
		m_ModelNameMaterial = Instantiate(m_ModelNameLogo) as Material;

		m_TelrotroLogoMaterial = Instantiate(m_TelrotroLogo) as Material;
		SetTelrotroLogo();
	}

	private void OnDestroy()
	{
		// Goes through the property setter, which unloads the current model-name texture.
		modelNameTextureName = null;
		if (null != m_RenderTextures[0])
		{
			Destroy(m_RenderTextures[0]);
		}
		if (null != m_RenderTextures[1])
		{
			Destroy(m_RenderTextures[1]);
		}
	}

	private void SetModelNameLogoTextureName(string textureName)
	{
		// The old texture is unloaded first; the name is then replaced even if the new load is
		// skipped or fails.
		if (null != m_ModelNameTexture)
		{
			Resources.UnloadAsset(m_ModelNameTexture);
		}
		m_ModelNameTextureName = textureName;
		// Before Awake creates the material, or for a null name, only the stored name changes.
		if (null != m_ModelNameMaterial && null != textureName)
		{
			m_ModelNameTexture = Resources.Load(nameLogoTextureResourcePath + m_ModelNameTextureName, typeof(Texture)) as Texture;
			if (null != m_ModelNameTexture)
			{
				m_ModelNameMaterial.SetTexture("_LogoTex", m_ModelNameTexture);
				// Example: a 384x108 texture at scale 100 gives z = 384/1920 = 0.2 and w =
				// 108/1080 = 0.1; right-aligned with PosX 0.05, x = 1 - 0.05 - 0.2 = 0.75.
				float fScaleX = m_ModelNameTexture.width * m_ModelNameLogoScaleX * 0.01f / 1920;
				float fScaleY = m_ModelNameTexture.height * m_ModelNameLogoScaleY * 0.01f / 1080;
				Vector4 fRect = Vector4.zero;
				switch (m_ModelNameLogoAllign)
				{
					case E_LogoAllign.Left:
					{
						fRect.x = m_ModelNameLogoPosX;
					}break;
					case E_LogoAllign.Right:
					{
						fRect.x = 1.0f - m_ModelNameLogoPosX - fScaleX;
					}break;
					case E_LogoAllign.Center:
					{
						// A logo 0.2 wide starts at 0.5 - 0.1 = 0.4.
						fRect.x = 0.5f - 0.5f * fScaleX;
					}break;
				}
				fRect.y = m_ModelNameLogoPosY;
				fRect.z = fScaleX;
				fRect.w = fScaleY;
			
				m_ModelNameMaterial.SetVector("_Rect", fRect);
				m_ModelNameMaterial.SetFloat("_Alpha", m_ModelNameLogoAlpha);
			}
			else
			{
				// A failed load clears the name, and the null texture makes ExecuteRenderBatch
				// skip the model-name pass.
				m_ModelNameTextureName = null;
			}
		}
	}

	/// <summary>
	/// Same placement as the model-name logo, sized from the texture already assigned to _LogoTex;
	/// without one, the material keeps its own values.
	/// </summary>
	private void SetTelrotroLogo()
	{
		if (null != m_TelrotroLogoMaterial && null != m_TelrotroLogoMaterial.GetTexture("_LogoTex"))
		{
			float fScaleX = m_TelrotroLogoMaterial.GetTexture("_LogoTex").width * m_TelrotroLogoScaleX * 0.01f / 1920;
			float fScaleY = m_TelrotroLogoMaterial.GetTexture("_LogoTex").height * m_TelrotroLogoScaleY * 0.01f / 1080;
			Vector4 fRect = Vector4.zero;
			switch (m_TelrotroLogoAllign)
			{
				case E_LogoAllign.Left:
				{
					fRect.x = m_TelrotroLogoPosX;
				}break;
				case E_LogoAllign.Right:
				{
					fRect.x = 1.0f - m_TelrotroLogoPosX - fScaleX;
				}break;
				case E_LogoAllign.Center:
				{
					fRect.x = 0.5f - 0.5f * fScaleX;
				}break;
			}
			fRect.y = m_TelrotroLogoPosY;
			fRect.z = fScaleX;
			fRect.w = fScaleY;

			m_TelrotroLogoMaterial.SetVector("_Rect", fRect);
			m_TelrotroLogoMaterial.SetFloat("_Alpha", m_TelrotroLogoAlpha);
		}
	}
	
	/// <summary>
	/// Wraps one queued material.
	/// </summary>
	private struct S_RenderCommand
	{
		public Material m_Material;
		
		public S_RenderCommand(Material material)
		{
			m_Material = material;
		}
	};
}
