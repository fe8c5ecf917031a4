using UnityEngine;

/// <summary>
/// Adds this component under the Telrotro/Game menu. All its behaviour comes from CloudTesterBase.
/// </summary>
[AddComponentMenu("Telrotro/Game/CloudTester")]
public class CloudTester : CloudTesterBase
{
}
