/*
 * A photo effect made from the procedure components on the same GameObject. ProcessEffect runs
 * each enabled procedure, which queues its material with the render manager, and for full-size
 * renders it records this effect's id on the item. When a PhotoEditor instance exists, each effect
 * registers with the effect manager in Awake and unregisters in OnDestroy.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

public class PhotoEffectBase : MonoBehaviour
{
	[SerializeField] private int m_Id;
	public int id { get { return m_Id; } }
	[SerializeField] private LocalizedText m_LabelId;
	public int labelId { get { return (int)m_LabelId; } }
	private RenderTexture m_TextureRender;
	public Texture textureRender { get { return m_TextureRender; } }

	/// <summary>
	/// Price for this effect. 
	/// </summary>
	[SerializeField] private float m_Price;
	public float price { get { return m_Price; } }

	void Awake()
	{
		// 168x100 target with an 8-bit depth buffer, named after the id.
		m_TextureRender = new RenderTexture(168, 100, 8, RenderTextureFormat.ARGB32);
		m_TextureRender.name = "PhotoEffect_" + m_Id.ToString();
		// 只能通过模式来调用的时候，这里会为null
        if (null != PhotoEditor.Instance)
        {
            PhotoEditor.Instance.photoEffectManager.RegisterPhotoEffect(this);
        }

		RefreshEffectProcedures();
	}

	void OnDestroy()
	{
        if (null != PhotoEditor.Instance)
        {
            PhotoEditor.Instance.photoEffectManager.UnregisterPhotoEffect(this);
        }
	}

	private PhotoEffectProcedureBase[] m_EffectProcedures;
	public void ProcessEffect(ItemPhoto item, bool thumbnail)
	{
		// In realtime mode the procedures are fetched again on each call, so added or removed
		// components are picked up.
		if (PhotoEditor.Instance.photoRenderManager.m_RealtimeRender)
		{
			RefreshEffectProcedures();
		}
		
		if (null != m_EffectProcedures)
		{
			for (int i = 0, cnt = m_EffectProcedures.Length; i < cnt; ++i)
			{
				if(m_EffectProcedures[i].enabled)
				{
					m_EffectProcedures[i].ProcessEffect();
				}
			}

			// Thumbnails leave the item's chosen effect unchanged.
			if (null != item && !thumbnail)
			{
				item.SetDesiredEffect(id);
			}
		}
	}

	private void RefreshEffectProcedures()
	{
		m_EffectProcedures = GetComponents<PhotoEffectProcedureBase>();
	}
}
