/// <summary>
/// Base for an entity's parts; each keeps the entity that owns it.
/// </summary>
public abstract class CElement
{
    protected CElement(CEntity owner)
    {
        OwnerEntity = owner;
    }

    public CEntity OwnerEntity { get; protected set; }
}
