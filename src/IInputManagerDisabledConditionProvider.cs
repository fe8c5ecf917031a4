/// <summary>
/// Asked by the InputManager every frame; while InputDisabledCondition is true no input reaches the GUI.
/// </summary>
public interface IInputManagerDisabledConditionProvider
{
	bool InputDisabledCondition { get; }
}
