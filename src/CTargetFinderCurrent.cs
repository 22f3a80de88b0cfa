/// <summary>
/// Starts from the requester's current targets, then filters, sorts and limits them as usual.
/// </summary>
public class CTargetFinderCurrent : CTargetFinder
{
	public CTargetFinderCurrent(CTargetFinderCurrentProto proto, ISimTargeter requester) : base(proto, requester) { }

	protected override void PopulateScratchPad()
	{
		Requester.AddCurrentTargets(ref mScratchpad);
	}
}
