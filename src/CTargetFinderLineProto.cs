/*
 * Prototype for line finders. LineWidth is multiplied by shot count and halved to give the sweep
 * radius.
 */
using System.Xml.Serialization;

public class CTargetFinderLineProto : CTargetFinderProto
{
    public float LineWidth { get; set; }

    public override CTargetFinder Create(ISimTargeter requester)
    {
        return new CTargetFinderLine(this, requester);
    }
}
