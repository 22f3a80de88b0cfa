/*
 * Base for element data: Create builds the element for an entity, and Preload does nothing by
 * default.
 */
using System;

[Serializable]
public abstract class CElementProto
{
    public abstract CElement Create(CEntity owner);

    public virtual void Preload()
    {
    }
}
