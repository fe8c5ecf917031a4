using UnityEngine;

/// <summary>
/// Base of the CloudTester component, a debug tool for the cloud actions that a scene or the editor
/// may carry. No scene of the game places it and nothing calls into it, so it adds no behaviour of
/// its own.
/// </summary>
public class CloudTesterBase : MonoBehaviour
{
}
