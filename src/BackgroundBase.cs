/*
 * Builds a 128x104 RGB thumbnail for a background by nearest-neighbour sampling a texture loaded
 * from Resources, and registers the component with the studio's background manager while it
 * exists. Awake builds the thumbnail and registers only when PhotoStudio.Instance exists;
 * otherwise the textureGui getter builds the thumbnail lazily. OnDestroy unregisters and clears
 * the thumbnail through the setter, which destroys the generated texture unless the category is
 * E_CPhoto.
 */
using UnityEngine;

public class BackgroundBase : MonoBehaviour 
{
	public enum E_Category
	{
		E_CPlane,
		E_CModel,
		E_CPhoto
	}

	[SerializeField] private string m_Id = null;
	[SerializeField] private E_Category m_Category = E_Category.E_CPlane;
	[SerializeField] private string m_TextureName = null;

	[SerializeField] private Texture2D m_TextureGui = null;
	/// <summary>
	/// The getter returns null when the resource load fails, because PrepareThumbnail then leaves
	/// the field unset, so each later read tries the load again.
	/// </summary>
	public Texture2D textureGui
	{
		get 
		{ 
			if( null == m_TextureGui )
			{
				PrepareThumbnail();
			}
			return m_TextureGui;
		}
		set
		{
			// For E_CPhoto every assignment is ignored, so the thumbnail is neither replaced nor
			// destroyed; for other categories, assigning null destroys the texture object instead
			// of only dropping the reference.
			if( category != E_Category.E_CPhoto )
			{
				if( null == value )
				{
					if( null != m_TextureGui )
					{
						Destroy( m_TextureGui );
						m_TextureGui = null;
					}
				}
				else
				{
					m_TextureGui = value;
				}
			}
		}
	}
		
	public string textureFullName { get { return m_TextureName; } set { m_TextureName = value; } }
	public string id { get { return m_Id; } }
	public E_Category category { get { return m_Category; } }

	void Awake()
	{
		if( null != PhotoStudio.Instance )
		{
			PrepareThumbnail();

			PhotoStudio.Instance.backgroundManager.RegisterBackground( this );
		}
	}
	
	void OnDestroy()
	{
		if( null != PhotoStudio.Instance )
		{
			PhotoStudio.Instance.backgroundManager.UnregisterBackground( this );
			textureGui = null;
		}
	}

	void PrepareThumbnail()
	{		
		Texture2D tmpTexture = Resources.Load( Background.backgroundTextureResourcePath + m_TextureName, typeof( Texture2D ) ) as Texture2D;
		if( null != tmpTexture )
		{
			m_TextureGui = new Texture2D( 128, 104, TextureFormat.RGB24, false );
			m_TextureGui.name = "GuiBackgItem-" + m_TextureName;

			Color[] srcColorArr = tmpTexture.GetPixels();
			Color[] destColorArr = m_TextureGui.GetPixels();

			float srcTexWidth = tmpTexture.width;
			float srcTexHeight = tmpTexture.height;

			float destWidth = m_TextureGui.width;
			float destHeight = m_TextureGui.height;

			for( int y = 0; y < m_TextureGui.height; ++y )
			{
				// y/destHeight stays below 1, so the source row stays inside the image; e.g. y=103
				// with a 208-pixel-high source gives uvy≈0.990 and row 206.
				float uvy = Mathf.Clamp( y / destHeight, 0.0f, 1.0f );

				int srcTexY = Mathf.FloorToInt( uvy * srcTexHeight );
								
				for( int x = 0; x < m_TextureGui.width; ++x )
				{
					float uvx = Mathf.Clamp( x / destWidth, 0.0f, 1.0f );

					int srcTexX = Mathf.FloorToInt( uvx * srcTexWidth );

					int destTexIndex = y * m_TextureGui.width + x;
					// Both arrays are indexed row by row, matching the layout GetPixels and
					// SetPixels use, so the destination keeps the source orientation.
					int srcTexIndex = srcTexY * tmpTexture.width + srcTexX;

					destColorArr[destTexIndex] = srcColorArr[srcTexIndex];
				}
			}
			
			m_TextureGui.SetPixels( destColorArr );
            m_TextureGui.Apply();			
			
			// Only the loaded source is released; the thumbnail holds its own copied pixels.
			Resources.UnloadAsset( tmpTexture );
		}
	}
}
