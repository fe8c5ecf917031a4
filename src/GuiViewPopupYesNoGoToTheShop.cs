/*
 * A yes/no popup whose close button just closes it, with a placement setter that snaps its group
 * into one of two screen-width columns and keeps it vertically on screen.
 */
using UnityEngine;

public sealed class GuiViewPopupYesNoGoToTheShop : GuiViewPopupYesNo
{
	private const string GROUP_CHILD_NAME = "Group";

	[UnityEngine.Range(0.0f,0.5f)]
	[SerializeField]
	private float HorizontalShift = 0.25f;
	
	private GuiGroup m_Group;
	
	
	protected override void OnInitialize()
    {
        base.OnInitialize();
		
		m_Group = GetChild<GuiGroup>(GROUP_CHILD_NAME, false);
		
		CloseButton.Released = button => 
		{
			Close();
			return;
		};
    }
		
	protected override void OnDeinitialize()
	{
		
		base.OnDeinitialize();
	}
	
	public Vector2 initPosition
	{
		set { SetInitPosition(value); }
	}
	
	private void SetInitPosition(Vector2 pos)
	{
		if (m_Group == null)
		{
			return;
		}
		
		Vector2 threshold =  Frontend.Canvas.ScreenSize;
		
		// For example, with a width of 1000 and a shift of 0.25, x = 300 becomes 250 and x = 700
		// becomes 750.
		if (pos.x <= threshold.x*0.5f)
		{
			pos.x = threshold.x * HorizontalShift;
		}
		else
		{	
			pos.x = threshold.x * (HorizontalShift + 0.5f);
		}
		
		Rect rt = m_Group.GuiTransform.LocalPosition;
		
		// Clamps y so the group stays on screen with about a 1% margin. For example, with a height
		// of 200 and a screen height of 1000, y = 950 becomes 891.
		if ( pos.y + rt.height * 0.5f > threshold.y)
		{
			pos.y = (threshold.y - rt.height * 0.5f) * 0.99f;
		}
		else if (pos.y - rt.height * 0.5f < 0.0f)
		{
			pos.y = rt.height * 0.5f * 1.01f;
		}
		
		rt.center = pos;
		
		m_Group.GuiTransform.LocalPosition = rt;
		
	}
	
}
