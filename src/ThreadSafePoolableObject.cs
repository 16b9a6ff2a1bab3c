/// <summary>
/// Declares two parameterless methods, CheckOut and CheckIn, that every implementing type must
/// provide.
/// </summary>
public interface ThreadSafePoolableObject
{
    void CheckOut();

    void CheckIn();
}
