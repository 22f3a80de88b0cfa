/// <summary>
/// Targets the requester itself when it is targetable, otherwise its owner if it has one, and
/// leaves the list empty when neither applies.
/// </summary>
public class CTargetFinderOwner : CTargetFinder
{
    public CTargetFinderOwner(CTargetFinderOwnerProto proto, ISimTargeter requester) : base(proto, requester) 
    {
    }

    protected override void PopulateScratchPad()
    {
        if (Requester is ISimTargetable) {
            mScratchpad.Add(Requester as ISimTargetable);
        }
        else if (Requester.GetOwner() != null) {
            mScratchpad.Add(Requester.GetOwner());
        }
    }
}
