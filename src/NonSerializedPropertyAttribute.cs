/// <summary>
/// Marks a property that the inspector must not show or store.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Property)]
public sealed class NonSerializedPropertyAttribute : System.Attribute
{
}
