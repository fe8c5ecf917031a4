using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Procedure components sit on a PhotoEffectBase object, and each one queues one material pass.
/// </summary>
public abstract class PhotoEffectProcedureBase : MonoBehaviour
{
	/// <summary>
	/// This function is called once per each PhotoEffectBase.
	/// </summary>
	public abstract void ProcessEffect();
}
