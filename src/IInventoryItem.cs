/// <summary>
/// Empty marker interface: it adds no members, only a type tag.
/// </summary>
public interface IInventoryItem
{
}
