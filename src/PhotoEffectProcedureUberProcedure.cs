/*
 * Drives one configurable material that combines basic filters (black-and-white, sepia, emboss,
 * negative), contrast, colour correction, a gradient map and an overlay. Start loads a private
 * instance of the material. Update rescales the RGB weights each frame so they sum to one.
 * ProcessEffect turns the public settings into shader keywords and uniforms, then queues the
 * material with the photo editor's render manager.
 */
using UnityEngine;

public class PhotoEffectProcedureUberProcedure : PhotoEffectProcedureBase
{
	private static string materialResourcePath
	{
		get { return "Materials/PhotoEditor/PhotoEffects/"; }
	}
	
	private Material m_Material = null;
	private Texture2D gradientTexture = null;

	// Basic
	public bool  m_UseBW = false;
	public bool  m_UseSepia = false;
	public bool	m_UseEmboss = false;
	[Range( 1, 10 )] public int  m_EmbossShiftX = 1;
	[Range( 1, 10 )] public int  m_EmbossShiftY = 1;	
	public bool  m_UseNegative = false;
	
	[Range( 0.0f, 1.0f )] public float m_WeightR = 1.0f/3.0f;
	[Range( 0.0f, 1.0f )] public float m_WeightG = 1.0f/3.0f;
	[Range( 0.0f, 1.0f )] public float m_WeightB = 1.0f/3.0f;
	// Contrast
	public bool	m_UseContrast = false;
	/// <summary>
	/// Converted to the multiplier (100+v)/100, so -100 gives 0, 0 gives 1 and 100 gives 2.
	/// </summary>
	[Range( -100.0f, 100.0f )] public float m_ContrastIntensity = 0;
	// Color Correction
	public bool	m_UseColorCorrection = false;
	/// <summary>
	/// Each offset is divided by 255 before it reaches the shader; e.g. 51 becomes 0.2.
	/// </summary>
	[Range( -256, 256 )] public int m_ColorCorrectionR_Offset = 0;
	[Range( -256, 256 )] public int	m_ColorCorrectionG_Offset = 0;
	[Range( -256, 256 )] public int	m_ColorCorrectionB_Offset = 0;
	// gradient map
	public bool m_UseGradientMap = false;
	public bool m_Use3GradientColors = false;
	public bool m_UseSeparateColors = false;
	
	public Color m_GradientColorLeft = Color.blue;
	public Color m_GradientColorRight = Color.green;
	public Color m_GradientColorMid = Color.yellow;

	/// <summary>
	/// The 0..100 intensities are scaled by 0.01, so the shader receives values from 0 to 1.
	/// </summary>
	[Range( 0, 100 )] public float m_GradientIntensity = 0;
	// overlay
	public Texture2D m_OverlayTexture = null;
	[Range( 0, 100 )] public float m_OverlayIntensity = 0;
	
	public override void ProcessEffect()
	{
		PreparePXShader();
		
		PhotoEditor.Instance.photoRenderManager.AddRenderCommand( m_Material );
	}
	
	void Start()
	{
		if( null == m_Material )
		{
			Material tmpLoad = Resources.Load( materialResourcePath + "PhotoEffectUberShader", typeof(Material)) as Material;
			m_Material = Object.Instantiate( tmpLoad ) as Material;
			Resources.UnloadAsset( tmpLoad );
		}
	}
	
	void Update()
	{
		// Keeps the weights proportional; e.g. 0.5, 0.5 and 1.0 become 0.25, 0.25 and 0.5 before
		// they are sent as _Ratios.
		float total = m_WeightR + m_WeightG + m_WeightB;
		
		m_WeightR = m_WeightR / total;
		m_WeightG = m_WeightG / total;
		m_WeightB = m_WeightB / total;
	}
	
	void PreparePXShader()
	{
		// Every group is first put back into its NONE_ state so options from an earlier call do
		// not linger; each enabled option below then turns its group's NONE_ keyword off.
		m_Material.EnableKeyword( "NONE_BASIC" );
		m_Material.EnableKeyword( "NONE_CONTRAST" );
		m_Material.EnableKeyword( "NONE_COLOR_CORRECTION" );
		m_Material.EnableKeyword( "NONE_GRADIENT_MAP" );

		m_Material.DisableKeyword( "USE_BW" );
		m_Material.DisableKeyword( "USE_SEPIA" );
		m_Material.DisableKeyword( "USE_EMBOSS" );
		m_Material.DisableKeyword( "USE_NEGATIVE" );
		m_Material.DisableKeyword( "USE_CONTRAST" );
		m_Material.DisableKeyword( "USE_COLOR_CORRECTION" );
		m_Material.DisableKeyword( "USE_GRADIENT_MAP_SINGLE" );
		m_Material.DisableKeyword( "USE_GRADIENT_MAP_MULTI" );

		// The basic filters can be combined: several USE_ keywords may be on at once, and any one
		// of them clears NONE_BASIC.
		if( m_UseBW )
		{
			m_Material.EnableKeyword( "USE_BW" );
			m_Material.DisableKeyword( "NONE_BASIC" );
		}
		if ( m_UseSepia )
		{
			m_Material.EnableKeyword( "USE_SEPIA" );
			m_Material.DisableKeyword( "NONE_BASIC" );
		}
		if( m_UseEmboss )
		{
			m_Material.EnableKeyword( "USE_EMBOSS" );
			m_Material.DisableKeyword( "NONE_BASIC" );
		}
		if ( m_UseNegative )
		{
			m_Material.EnableKeyword( "USE_NEGATIVE" );
			m_Material.DisableKeyword( "NONE_BASIC" );
		}
		if( m_UseContrast )
		{
			m_Material.EnableKeyword( "USE_CONTRAST" );
			m_Material.DisableKeyword( "NONE_CONTRAST" );
		}
		if( m_UseColorCorrection )
		{
			m_Material.EnableKeyword( "USE_COLOR_CORRECTION" );
			m_Material.DisableKeyword( "NONE_COLOR_CORRECTION" );
		}
		if( m_UseGradientMap )
		{
			m_Material.DisableKeyword( "NONE_GRADIENT_MAP" );
						
			// m_UseSeparateColors chooses between the keyword variants, while m_Use3GradientColors
			// only changes how the gradient colours are computed.
			if( m_UseSeparateColors )
			{
				m_Material.EnableKeyword( "USE_GRADIENT_MAP_MULTI" );
			}
			else
			{
				m_Material.EnableKeyword( "USE_GRADIENT_MAP_SINGLE" );
			}
			
			Color[] gradient = new Color[256];
			
			ComputeGradient( gradient );
									
			// The gradient texture is created once and rewritten on later calls; Clamp wrapping
			// stops lookups at either end from sampling the opposite edge.
			if( null == gradientTexture )
			{
				gradientTexture = new Texture2D( 256, 1 );
				gradientTexture.name = "UberProcedure - gradient";
				gradientTexture.wrapMode = TextureWrapMode.Clamp;
			}
			gradientTexture.SetPixels( gradient );
			gradientTexture.Apply();

			m_Material.SetTexture( "_GradientTex", gradientTexture );
		}

		// These uniforms are set on every call, even for features that are off, because only the
		// keywords switch features on and off.
		m_Material.SetVector( "_Ratios", new Vector4( m_WeightR, m_WeightG, m_WeightB, 0 ) );
		m_Material.SetTexture( "_OverlayTex", m_OverlayTexture );
		m_Material.SetFloat( "_Contrast", (100f+m_ContrastIntensity)/100f );
		m_Material.SetVector( "_ColorCorrection", new Vector4( m_ColorCorrectionR_Offset/255f, m_ColorCorrectionG_Offset/255f, m_ColorCorrectionB_Offset/255f, 0 ) );
		m_Material.SetFloat( "_GradientIntensity", m_GradientIntensity*0.01f  );
		m_Material.SetFloat( "_OverlayIntensity", m_OverlayIntensity*0.01f );
		
		float shiftX = m_EmbossShiftX;
		float shiftY = m_EmbossShiftY;
		m_Material.SetVector( "_EmbossShift", new Vector4( shiftX, shiftY, 0, 0 ) );
	}
	
	void ComputeGradient( Color[] gradient )
	{
		// In three-colour mode entries 0–127 blend from left to mid and entries 128–255 blend from
		// mid to right, so index 128 is exactly the mid colour and index 255 stops one step short
		// of the right colour.
		if( m_Use3GradientColors )
		{
			float step = 0;
			for( int i = 0; i < 128; ++i )
			{
				gradient[i] = m_GradientColorLeft * (1.0f-step) + m_GradientColorMid * step;
				step += 1.0f / 128;
			}		

			step = 0;
			for( int i = 0; i < 128; ++i )
			{
				gradient[i+128] = m_GradientColorMid * (1.0f-step) + m_GradientColorRight * (step);
				step += 1.0f / 128;
			}		
		}
		else
		{
			// In two-colour mode step rises by 1/256 per entry, so index 128 is an even 50/50 mix
			// of left and right.
			float step = 0;
			for( int i = 0; i < 256; ++i )
			{
				gradient[i] = m_GradientColorLeft * (1.0f-step) + m_GradientColorRight * (step);
				step += 1.0f / 256;
			}
		}
	}
}
