using UnityEngine;

/// <summary>
/// The camera looking at the kit box: the box camera, standing where the box's camera default is.
/// </summary>
public class CameraModeBoxView : CameraMode
{
	private Box Box
	{
		get
		{
			Model model = Game.Instance.Model;
			return (model != null && model.hasBox) ? model.Box : null;
		}
	}

	public override void Activate()
	{
		base.Activate();

		GameCamera.Instance.SetCurrentCamera(GameCamera.E_CameraId.Box);
	}

	public override Transform GetWorldTransform()
	{
		return GetDefaultWorldTransform();
	}

	public override Transform GetDefaultWorldTransform()
	{
		return Box != null ? Box.cameraDefault : null;
	}
}
