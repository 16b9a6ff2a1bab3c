/// <summary>
/// Hooks a pooled object runs when it leaves or returns to a pool.
/// </summary>
public interface PoolableObject
{
    void CheckOut();

    void CheckIn();
}
