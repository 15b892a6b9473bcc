/// <summary>
/// Marks a Singleton that outlives a scene reload.
/// </summary>
public interface IPersistentSingleton
{
}
