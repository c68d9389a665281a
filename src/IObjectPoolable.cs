// An object kept in a pool: PoolAwake runs each time it is taken from the pool, PoolStart after.
public interface IObjectPoolable
{
	void PoolAwake();
	void PoolStart();
}
