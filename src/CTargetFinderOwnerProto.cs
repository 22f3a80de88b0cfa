/*
 * Prototype whose Create builds a finder targeting the requester or its owner.
 */
using System.Xml.Serialization;

public class CTargetFinderOwnerProto : CTargetFinderProto
{
    public override CTargetFinder Create(ISimTargeter requester)
    {
        return new CTargetFinderOwner(this, requester);
    }
}
