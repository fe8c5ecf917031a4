/// <summary>
/// A pair of values. Serialized to JSON it is an object with the members First and Second.
/// </summary>
public class mu<T1, T2>
{
	public T1 First;
	public T2 Second;

	public mu(T1 first, T2 second)
	{
		First = first;
		Second = second;
	}
}
