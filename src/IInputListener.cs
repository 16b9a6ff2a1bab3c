/// <summary>
/// A receiver of the frame's input, called by the InputScheduler in ascending priority order.
/// </summary>
public interface IInputListener
{
	/// <summary>
	/// Callbacks order: lower values are asked first.
	/// </summary>
	int GetPriority();

	/// <summary>
	/// Returning false consumes the input; true lets lower-priority listeners handle it.
	/// </summary>
	bool ProcessInput();
}
