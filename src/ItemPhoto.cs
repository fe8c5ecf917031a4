using UnityEngine;

/// <summary>
/// One saved photo of a model. The full image and the thumbnail are read from disc when first
/// needed (GameSave.LoadPhoto/LoadPhotoThumbnail). textureRender and materialRender are the render
/// slot the editor lends the photo to draw it with its effect and frame. effectId and borderId are
/// the effect and frame saved with the photo; the ones chosen in the editor (effectIdDesire,
/// borderIdDesire) are saved, with a new thumbnail, by UpgradeAndSaveThumbnail.
/// </summary>
public class ItemPhoto
{
	private const string SHADER_NAME = "TALNOVIO/Particles/Alpha Blended";

	public static int photoSizeX = 1280;
	public static int photoSizeY = 720;

	private static Texture2D m_TexturePhoto = null;

	private PhotoMeta.ItemData m_Data;
	private string m_ModelName;
	private int m_EffectIdDesire;
	private int m_BorderIdDesire;

	private Texture2D m_TextureThumbnail = null;
	private Material m_MaterialThumbnail = null;
	private Texture m_TextureFull = null;
	private Material m_MaterialFull = null;

	/// <summary>
	/// The full size picture that a new photo is read back into before it is saved.
	/// </summary>
	public static Texture2D texturePhoto
	{
		get
		{
			if (null == m_TexturePhoto)
			{
				m_TexturePhoto = new Texture2D(photoSizeX, photoSizeY, TextureFormat.RGB24, false);
				m_TexturePhoto.name = "ItemPhoto-texturePhoto";
			}
			return m_TexturePhoto;
		}
	}

	/// <summary>
	/// Scales the render texture down into the thumbnail (nearest pixel).
	/// </summary>
	public static void DuplicateRenderTextureToThumbnail(Texture2D thumbnail, RenderTexture source)
	{
		Color[] sourcePixels = RenderUtils.GetPixels(source, 0, 0, source.width, source.height, false);
		Color[] thumbnailPixels = new Color[thumbnail.width * thumbnail.height];

		for (int y = 0; y < thumbnail.height; ++y)
		{
			int sourceY = Mathf.FloorToInt((float)y / thumbnail.height * source.height);
			for (int x = 0; x < thumbnail.width; ++x)
			{
				int sourceX = Mathf.FloorToInt((float)x / thumbnail.width * source.width);
				thumbnailPixels[y * thumbnail.width + x] = sourcePixels[sourceY * source.width + sourceX];
			}
		}

		thumbnail.SetPixels(thumbnailPixels);
		thumbnail.Apply();
	}

	public ItemPhoto(PhotoMeta.ItemData data, string packageName)
	{
		m_Data = data;
		m_ModelName = packageName;
		m_EffectIdDesire = data.EffectId;
		m_BorderIdDesire = data.BorderId;
	}

	public string modelName { get { return m_ModelName; } }

	public int effectId { get { return m_Data.EffectId; } }
	public int borderId { get { return m_Data.BorderId; } }
	public int effectIdDesire { get { return m_EffectIdDesire; } }
	public int borderIdDesire { get { return m_BorderIdDesire; } }

	public Texture2D textureThumbnail
	{
		get
		{
			if (null == m_TextureThumbnail)
			{
				m_TextureThumbnail = GameSave.LoadPhotoThumbnail(m_ModelName, m_Data.Guid);
			}
			return m_TextureThumbnail;
		}
	}

	public Material materialThumbnail
	{
		get
		{
			if (null == m_MaterialThumbnail)
			{
				m_MaterialThumbnail = new Material(Shader.Find(SHADER_NAME));
				m_MaterialThumbnail.name = "ItemPhoto-thumb-" + m_Data.Guid;
				m_MaterialThumbnail.mainTexture = textureThumbnail;
			}
			return m_MaterialThumbnail;
		}
	}

	/// <summary>
	/// The photo as taken; setting null frees it until it is needed again.
	/// </summary>
	public Texture textureFull
	{
		get
		{
			if (null == m_TextureFull)
			{
				m_TextureFull = GameSave.LoadPhoto(m_ModelName, m_Data.Guid);
			}
			return m_TextureFull;
		}
		set
		{
			if (null == value && null != m_TextureFull)
			{
				Object.Destroy(m_TextureFull);
			}
			m_TextureFull = value;
		}
	}

	public Material materialFull
	{
		get { return m_MaterialFull; }
		set
		{
			if (null == value && null != m_MaterialFull)
			{
				Object.Destroy(m_MaterialFull);
			}
			m_MaterialFull = value;
		}
	}

	/// <summary>
	/// The editor's render slot; it belongs to the editor, so setting null only lets it go.
	/// </summary>
	public RenderTexture textureRender { get; set; }
	public Material materialRender { get; set; }

	public void SetDesiredEffect(int effectId)
	{
		m_EffectIdDesire = effectId;
	}

	public void SetDesiredBorder(int borderId)
	{
		m_BorderIdDesire = borderId;
	}

	/// <summary>
	/// When another effect or frame was chosen, the thumbnail is made again from the edited
	/// render and saved, and the choice is written to the model's photo list.
	/// </summary>
	public void UpgradeAndSaveThumbnail()
	{
		if (m_Data.EffectId == m_EffectIdDesire && m_Data.BorderId == m_BorderIdDesire)
		{
			return;
		}

		m_Data.EffectId = m_EffectIdDesire;
		m_Data.BorderId = m_BorderIdDesire;

		if (null != textureRender)
		{
			DuplicateRenderTextureToThumbnail(textureThumbnail, textureRender);
			GameSave.SavePhotoThumbnail(m_ModelName, m_Data.Guid, textureThumbnail, PhotoStudio.USE_JPEG, PhotoStudio.JPEG_QUALITY);
		}

		PhotoMeta meta = PhotoMeta.Load(m_ModelName);
		PhotoMeta.ItemData saved = meta.FindItem(m_Data.Guid);
		if (null != saved)
		{
			saved.EffectId = m_Data.EffectId;
			saved.BorderId = m_Data.BorderId;
			meta.Save();
		}
	}

	/// <summary>
	/// Deletes the photo and its thumbnail and takes it off the model's photo list.
	/// </summary>
	public void DeleteTextureFilesFromDisc()
	{
		GameSave.DeletePhoto(m_ModelName, m_Data.Guid);

		PhotoMeta meta = PhotoMeta.Load(m_ModelName);
		meta.RemoveItem(m_Data.Guid);
		meta.Save();
	}

	public void Destroy()
	{
		materialFull = null;
		textureFull = null;

		if (null != m_MaterialThumbnail)
		{
			Object.Destroy(m_MaterialThumbnail);
			m_MaterialThumbnail = null;
		}
		if (null != m_TextureThumbnail)
		{
			Object.Destroy(m_TextureThumbnail);
			m_TextureThumbnail = null;
		}

		materialRender = null;
		textureRender = null;
	}
}
