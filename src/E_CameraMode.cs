/// <summary>
/// The camera modes: orbiting the work group, looking at the kit box, and the hub's camera.
/// </summary>
public enum E_CameraMode
{
	Orbit,
	BoxView,
	Hub
}
