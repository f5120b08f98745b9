/// <summary>
/// Callbacks for a pooled object, one on initialization and one on release.
/// </summary>
public interface IPoolObject
{
    void OnInitializePoolObject();

    void OnReleasePoolObject();
}
