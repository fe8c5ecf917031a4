/*
 * Forwards this camera's pre-cull and post-render callbacks to the ModelShadow component on the
 * parent, looked up on every call.
 */
using UnityEngine;

[AddComponentMenu("")]
public class ModelShadowHelper : MonoBehaviour
{
	private void OnPreCull()
	{
		ModelShadow modelShadow = (ModelShadow)base.transform.parent.GetComponent(typeof(ModelShadow));
		modelShadow.OnPreCull();
	}

	private void OnPostRender()
	{
		ModelShadow modelShadow = (ModelShadow)base.transform.parent.GetComponent(typeof(ModelShadow));
		modelShadow.OnPostRender();
	}
}
