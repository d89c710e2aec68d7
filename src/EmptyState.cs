/// <summary>
/// Holds no data or behavior; its only member is an empty constructor.
/// </summary>
public sealed class EmptyState
{
	public EmptyState()
	{
	}
}
