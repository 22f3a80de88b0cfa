/// <summary>
/// Empty marker interface; implementing it adds a type tag, nothing more.
/// </summary>
public interface ISaveable
{
}
