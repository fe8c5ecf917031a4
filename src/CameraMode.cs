/*
 * Base for camera modes: optional lifecycle hooks and required world-transform getters.
 */
using UnityEngine;

public abstract class CameraMode
{
	public virtual void Activate() {}
	public virtual void Deactivate() {}
    public virtual void Destroy() {}

	public abstract Transform GetWorldTransform();
    public abstract Transform GetDefaultWorldTransform();
}
