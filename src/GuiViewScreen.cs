/*
 * Base for full screens. Each one hides the views beneath it on the stack and, on initialize, adds
 * a header prefab once, moves it into the root and sets its caption text ID. Closing a screen also
 * pops the settings view if it is on the stack.
 */
using UnityEngine;

	public abstract class GuiViewScreen : GuiView
	{
		public const string HEADER = "Header";
		public const string CAPTION = "CaptionLabel";

		[SerializeField]
		private GuiBehaviour m_Header;
		[LocalizedTextID]
		[SerializeField]
		private int          m_CaptionID;
	
		public GuiViewScreen()
		{
			StackModifier = E_GuiStackModifier.HideUnderlayingViews;
		}
	
		protected override void OnInitialize()
		{
			base.OnInitialize();
		
			// The name check keeps a second initialize from adding another header.
			if (m_Header != null && GetChild<GuiBehaviour>(HEADER, false) == null)
			{
				var go = m_Header.Instantiate();
				go.Name = HEADER;
			
				GuiBehaviour header = go.GetComponent<GuiBehaviour>();
				header.GuiTransform.Parent = Root.GuiTransform;
			
				// Shifts the header by the negative of the root's local position.
				header.GuiTransform.MoveTopLeftBy(-Root.GuiTransform.LocalPosition.x, -Root.GuiTransform.LocalPosition.y);
			
				GuiText caption = header.GetChild<GuiText>(CAPTION, false);
				caption.TextID = m_CaptionID;
			}
		}
	
		protected override void OnClosed()
		{
			if (Frontend.Contains<GuiViewSettings>())
			{
				Frontend.PopView<GuiViewSettings>();
			}
		}
	
		protected void ShowScreen(string name)
		{
			Frontend.PushView(name);
		}	
	}
