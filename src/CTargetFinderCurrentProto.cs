/*
 * Prototype whose Create builds a finder over the requester's current targets.
 */
using System.Xml.Serialization;

public class CTargetFinderCurrentProto : CTargetFinderProto
{
	public override CTargetFinder Create(ISimTargeter requester)
	{
		return new CTargetFinderCurrent(this, requester);
	}
}
