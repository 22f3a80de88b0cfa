/*
 * One spawnable wave entry: the entity proto name, the proto type name that CMap resolves, a spawn
 * distance range around the spawner, and whether it starts shielded. The defaults place it exactly
 * at the spawn point, unshielded.
 */
using System;

[Serializable]
public class CRDSEntity : CRDSSerializableObject
{
    public CRDSEntity()
    {
        ProtoName = string.Empty;
        ProtoType = string.Empty;
        DistanceMin = 0f;
        DistanceMax = 0f;
        Shielded = false;
    }

    public string ProtoName
    {
        get;
        set;
    }

    public string ProtoType
    {
        get;
        set;
    }

    public float DistanceMin
    {
        get;
        set;
    }

    public float DistanceMax
    {
        get;
        set;
    }

    public bool Shielded
    {
        get;
        set;
    }

    public override string ToString()
    {
        return "CRDSEntity: " + ProtoName + base.ToString();
    }
}
