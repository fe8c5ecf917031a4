/*
 * Turns touch or mouse camera input into the player's desired camera state each frame. Update
 * polls both camera helpers and takes this frame's deltas from touch if it changed, otherwise from
 * mouse. It scales them by the camera option sensitivity over the GUI dpi ratio and applies axis
 * inversion. It then adds the turn to the desired rotation, clamps it with ClampAngles, and writes
 * zoom, move and pan deltas and the reset flags to the blackboard's Desire.
 */
using UnityEngine;

public class CameraController : ControllerBase
{
	public override bool
	Update(bool inputConsumed)
	{
		// When an earlier controller consumed the input, nothing is polled and Desire is left
		// untouched.
		if (inputConsumed)
			return false;

		float horz = 0.0f;
		float vert = 0.0f;
		float zoomDelta = 0.0f;
		Vector2 panDelta = Vector2.zero;
		Vector2 moveDelta = Vector2.zero;
		bool resetZoom = false;
		bool resetPan = false;
		BlackBoard bb = Player.Instance.BlackBoard;

		// Both helpers are updated every frame, even though only one is read, so their own change
		// tracking stays current.
		m_TouchControl.Update();
		m_MouseControl.Update();

		MoveActive = false;
		MoveActive |= m_TouchControl.MoveActive;
		MoveActive |= m_MouseControl.MoveActive;
		
		PanActive = false;
		PanActive |= m_TouchControl.PanActive;
		PanActive |= m_MouseControl.PanActive;

		// Touch wins when both devices changed in the same frame; if neither changed, false is
		// returned and Desire keeps its previous deltas.
		if (m_TouchControl.Changed)
		{
			horz = m_TouchControl.HorizontalDelta;
			vert = m_TouchControl.VerticalDelta;
			zoomDelta = m_TouchControl.ZoomDelta;
			panDelta = m_TouchControl.PanDelta;
			moveDelta = m_TouchControl.MoveDelta;
			resetZoom = m_TouchControl.ResetZoom;
			resetPan = m_TouchControl.ResetPan;
		}
		else if (m_MouseControl.Changed)
		{
			horz = m_MouseControl.HorizontalDelta;
			vert = m_MouseControl.VerticalDelta;
			zoomDelta = m_MouseControl.ZoomDelta;
			panDelta = m_MouseControl.PanDelta;
			moveDelta = m_MouseControl.MoveDelta;
			resetZoom = m_MouseControl.ResetZoom;
			resetPan = m_MouseControl.ResetPan;
		}
		else
		{
			return false;
		}
		
		// Sensitivity is divided by the dpi ratio: a delta of 2 with sensitivity 3 and ratio 1.5
		// becomes 4, and inversion then flips its sign. Pan deltas are scaled but not inverted.
		vert *= Options.Instance.CameraSettings.SensitivityX / GameGui.dpi_ratio;
		horz *= Options.Instance.CameraSettings.SensitivityY / GameGui.dpi_ratio;
		vert *= Options.Instance.CameraSettings.InvertAxisX ? -1 : 1;
		horz *= Options.Instance.CameraSettings.InvertAxisY ? -1 : 1;
		moveDelta.x *= Options.Instance.CameraSettings.SensitivityX / GameGui.dpi_ratio;
		moveDelta.x *= Options.Instance.CameraSettings.InvertAxisX ? -1 : 1;
		moveDelta.y *= Options.Instance.CameraSettings.SensitivityY / GameGui.dpi_ratio;
		moveDelta.y *= Options.Instance.CameraSettings.InvertAxisY ? -1 : 1;
		panDelta.x *= Options.Instance.CameraSettings.SensitivityX / GameGui.dpi_ratio;
		panDelta.y *= Options.Instance.CameraSettings.SensitivityY / GameGui.dpi_ratio;

		Vector3 delta = new Vector3(horz, vert);
		// Turns with a squared length up to 0.0001 (about 0.01 long) leave the rotation as it was.
		if (delta.sqrMagnitude > 0.0001f)
		{
			Vector3 camrot = bb.Desire.CameraRotation.eulerAngles + delta;

			ClampAngles(ref camrot);
			bb.Desire.CameraRotation.eulerAngles = camrot;
		}
		else
		{
			delta = Vector3.zero;
		}

		bb.Desire.ZoomDelta =  zoomDelta;
		bb.Desire.MoveDelta =  moveDelta;
		bb.Desire.PanDelta = panDelta;
		// Resets are ORed with the pending ones, so a reset requested earlier is not cleared here.
		bb.Desire.ResetZoom = resetZoom || bb.Desire.ResetZoom;
		bb.Desire.ResetPan = resetPan || bb.Desire.ResetPan;

		return true;
	}

	void
	ClampAngles(ref Vector3 angles)
	{
		// Pitch is wrapped by a single turn: 365 becomes 5 and -365 becomes -5.
		if (angles.x <= -360.0f)
			angles.x += 360.0f;
		else if (angles.x >= 360.0f)
			angles.x -= 360.0f;

		// Pitch strictly between 90 and 270 snaps to the nearer limit: 120 becomes 90 and 200
		// becomes 270.
		if (angles.x > 90.0f && angles.x < 180.0f)
			angles.x = 90.0f;
		else if (angles.x < 270.0f && angles.x >= 180.0f)
			angles.x = 270.0f;

		if (angles.y <= -360.0f)
			angles.y += 360.0f;
		else if (angles.y >= 360.0f)
			angles.y -= 360.0f;

		// Roll is always reset to zero.
		angles.z = 0.0f;
	}

	public bool MoveActive
	{
		get;
		private set;
	}

	public bool PanActive
	{
		get;
		private set;
	}

	/// <summary>
	/// Each helper keeps its previous-frame state, so these instances must live as long as the
	/// controller.
	/// </summary>
	private MouseCameraControl m_MouseControl = new MouseCameraControl();
	private TouchCameraControl m_TouchControl = new TouchCameraControl();
}
