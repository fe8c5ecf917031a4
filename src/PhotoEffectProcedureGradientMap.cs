/*
 * Gradient-map pass: builds a 256x1 colour ramp from two or three colours, uploads it as
 * _GradientTex, and picks the single- or multi-colour shader variant by keyword. The ramp is
 * rebuilt and uploaded on every ProcessEffect call, reusing one texture.
 */
using System;
using UnityEngine;

public class PhotoEffectProcedureGradientMap : PhotoEffectProcedureBase
{
	public bool m_Use3GradientColors;

	public bool m_UseSeparateColors;

	[Range(0,100)]
	public float m_GradientIntensity;

	public Color m_GradientColorLeft = Color.blue;
	public Color m_GradientColorRight = Color.green;
	public Color m_GradientColorMid = Color.yellow;
	private Material m_Material;
	private Texture2D gradientTexture;

	private static string materialResourcePath
	{
		get { return "Materials/PhotoEditor/PhotoEffects/"; }
	}
	
	public override void ProcessEffect()
	{
		PreparePXShader();
		PhotoEditor.Instance.photoRenderManager.AddRenderCommand(m_Material);
	}
	
	private void Start()
	{
		// Get material
		if (null == m_Material)
		{
			Material material = Resources.Load(materialResourcePath + "PhotoEffectGradientMap", typeof(Material)) as Material;
			m_Material = Instantiate(material) as Material;
			Resources.UnloadAsset(material);
		}
	}
	
	private void PreparePXShader()
	{
		// Both keywords are turned off first, so exactly one variant stays enabled.
		m_Material.DisableKeyword("USE_GRADIENT_MAP_SINGLE");
		m_Material.DisableKeyword("USE_GRADIENT_MAP_MULTI");
		
		if (m_UseSeparateColors)
		{
			m_Material.EnableKeyword("USE_GRADIENT_MAP_MULTI");
		}
		else
		{
			m_Material.EnableKeyword("USE_GRADIENT_MAP_SINGLE");
		}
		
		Color[] gradient = new Color[256];
		ComputeGradient(gradient);
		
		if (null == gradientTexture)
		{
			// Created once and then overwritten; clamp wrap keeps lookups at 0 and 1 from wrapping
			// round to the opposite end.
			gradientTexture = new Texture2D(256, 1);
			gradientTexture.name = "ProcedureGradientMap - gradient";
			gradientTexture.wrapMode = TextureWrapMode.Clamp;
		}
		
		gradientTexture.SetPixels(gradient);
		gradientTexture.Apply();
		
		m_Material.SetTexture("_GradientTex", gradientTexture);
		m_Material.SetFloat("_GradientIntensity", m_GradientIntensity * 0.01f);
	}

	private void ComputeGradient(Color[] gradient)
	{
		// With three colours, entries 0–127 blend left to mid and 128–255 blend mid to right;
		// alpha rises by 1/128 per step, so entry 127 is 1/128 left and 127/128 mid, and entry 128
		// is pure mid.
		if (m_Use3GradientColors)
		{
			float alpha = 0;
			for (int i = 0; i < 128; ++i)
			{
				gradient[i] = m_GradientColorLeft * (1 - alpha) + m_GradientColorMid * alpha;
				alpha += 1 / 128f;
			}
			
			alpha = 0;
			for (int i = 0; i < 128; ++i)
			{
				gradient[i + 128] = m_GradientColorMid * (1 - alpha) + m_GradientColorRight * alpha;
				alpha += 1 / 128f;
			}
		}
		else
		{
			float alpha = 0;
			for (int i = 0; i < 256; ++i)
			{
				gradient[i] = m_GradientColorLeft * (1 - alpha) + m_GradientColorRight * alpha;
				alpha += 1 / 256f;
			}
		}
	}
}
