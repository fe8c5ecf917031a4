using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sticker mode of the game. Show(true) opens a workbench on the current model: the list of its
/// stickers (Model.Stickers) and the one being edited. Starting to edit the id one past the last
/// sticker places a new one. The model hears of every change through its sticker delegates:
/// ModifySticker while a sticker is edited, ApplySticker when the editing stops, DeleteSticker when
/// it is deleted.
/// </summary>
public static class StickerShop
{
	private static ModelWorkbench m_Workbench = null;

	/// <summary>
	/// The workbench while sticker mode is shown, else null.
	/// </summary>
	public static ModelWorkbench Workbench
	{
		get { return m_Workbench; }
	}

	/// <summary>
	/// The categories of the sticker sets in the scene that hold at least one sticker.
	/// </summary>
	public static Category[] NonEmptyCategories
	{
		get
		{
			List<Category> categories = new List<Category>();
			foreach (StickerSet stickerSet in Object.FindObjectsOfType<StickerSet>())
			{
				foreach (Category category in stickerSet.GetComponentsInChildren<Category>(true))
				{
					if (category.GetComponentInChildren<Paint>(true) != null)
					{
						categories.AddUnique(category);
					}
				}
			}
			return categories.ToArray();
		}
	}

	public static void Show(bool show)
	{
		if (m_Workbench != null)
		{
			m_Workbench.StopEditing();
		}
		m_Workbench = show ? new ModelWorkbench(Game.Instance.Model) : null;
	}

	public class ModelWorkbench
	{
		private Model m_Model;
		private int m_ActiveStickerId = -1;
		private bool m_DelayedRender = false;

		public ModelWorkbench(Model model)
		{
			m_Model = model;
		}

		public int ActiveStickerId { get { return m_ActiveStickerId; } }

		public bool IsEditing { get { return m_ActiveStickerId >= 0; } }

		public int Count { get { return m_Model.Stickers.Count; } }

		public Model.StickerRecord this[int index] { get { return m_Model.Stickers[index]; } }

		/// <summary>
		/// Edits the sticker; the id one past the last places a new sticker, any other id that
		/// doesn't exist edits none. With deferRender the model is told of it only by
		/// ProcessDelayedRenderTexture.
		/// </summary>
		public void StartEditing(int id, bool deferRender)
		{
			StopEditing();
			if (id == Count)
			{
				m_Model.Stickers.Add(new Model.StickerRecord());
			}
			if (id < 0 || id >= Count)
			{
				return;
			}

			m_ActiveStickerId = id;
			m_DelayedRender = deferRender;
			if (!deferRender)
			{
				Render();
			}
		}

		public void StopEditing()
		{
			if (!IsEditing)
			{
				return;
			}

			Model.StickerRecord record = this[m_ActiveStickerId];
			m_ActiveStickerId = -1;
			m_DelayedRender = false;
			if (m_Model.ApplySticker != null)
			{
				m_Model.ApplySticker(record);
			}
		}

		public void Delete()
		{
			if (!IsEditing)
			{
				return;
			}

			Model.StickerRecord record = this[m_ActiveStickerId];
			m_Model.Stickers.RemoveAt(m_ActiveStickerId);
			m_ActiveStickerId = -1;
			m_DelayedRender = false;
			if (m_Model.DeleteSticker != null)
			{
				m_Model.DeleteSticker(record);
			}
		}

		/// <summary>
		/// Later stickers are drawn over earlier ones: up swaps the edited sticker with the next.
		/// </summary>
		public void MoveUp()
		{
			Swap(m_ActiveStickerId + 1);
		}

		public void MoveDown()
		{
			Swap(m_ActiveStickerId - 1);
		}

		public void Modify(Vector3 position, Quaternion rotation, float size, float distance, E_CameraAlign align,
						   Paint paint, bool passThrough, bool twins, bool mirror)
		{
			if (!IsEditing)
			{
				return;
			}

			Model.StickerRecord record = this[m_ActiveStickerId];
			record.Projector.Position = position;
			record.Projector.Rotation = rotation;
			record.Projector.Size = size;
			record.Camera.Distance = distance;
			record.Camera.Align = align;
			record.Paint = paint;
			record.PassThrough = passThrough;
			record.Twins = twins;
			record.Mirror = mirror;

			if (!m_DelayedRender)
			{
				Render();
			}
		}

		/// <summary>
		/// The point of the model's work group under a screen point.
		/// </summary>
		public bool Intersection(Vector2 screenPoint, out Vector3 hit)
		{
			Ray ray = GameCamera.Instance.WorldCamera.ScreenPointToRay(screenPoint);
			float distance;
			if (m_Model.WorkGroup.bounds.IntersectRay(ray, out distance))
			{
				hit = ray.origin + ray.direction * distance;
				return true;
			}
			hit = Vector3.zero;
			return false;
		}

		/// <summary>
		/// Whether a sticker of this size projected along the ray touches the work group.
		/// </summary>
		public bool Intersect(Ray ray, float size)
		{
			Bounds bounds = m_Model.WorkGroup.bounds;
			return new Bounds(bounds.center, bounds.size + Vector3.one * (size * 2.0f)).IntersectRay(ray);
		}

		public void ProcessDelayedRenderTexture()
		{
			if (!m_DelayedRender)
			{
				return;
			}
			m_DelayedRender = false;
			Render();
		}

		void Render()
		{
			if (IsEditing && m_Model.ModifySticker != null)
			{
				m_Model.ModifySticker(this[m_ActiveStickerId]);
			}
		}

		void Swap(int other)
		{
			if (!IsEditing || other < 0 || other >= Count)
			{
				return;
			}

			Model.StickerRecord record = this[m_ActiveStickerId];
			m_Model.Stickers[m_ActiveStickerId] = m_Model.Stickers[other];
			m_Model.Stickers[other] = record;
			m_ActiveStickerId = other;
		}
	}
}
