/// <summary>
/// Empty marker interface whose implementers gain no members from it.
/// </summary>
public interface IPreloadable
{
}
