/*
 * Finds units inside a capsule swept forward from the requester. The capsule's radius grows with
 * line width and shot count, and its sweep length grows with the range stat. Each hit collider's
 * EntityLink supplies a candidate, and the usual filters then apply.
 */
using UnityEngine;

public class CTargetFinderLine : CTargetFinder
{
    private LayerMask mUnitLayerMask;

    public CTargetFinderLine(CTargetFinderLineProto proto, ISimTargeter requester) : base(proto, requester) 
    {
        // Mask with only the "Unit" layer bit set, so the sweep ignores colliders on every other
        // layer.
        mUnitLayerMask = 1 << LayerMask.NameToLayer("Unit");
    }

    private CTargetFinderLineProto GetProto()
    {
        return Proto as CTargetFinderLineProto;
    }

    protected override void PopulateScratchPad()
    {
        CStatElement element = Requester.GetElement<CStatElementProto>() as CStatElement;
        // The radius is half of width times shot count. For example, width 2 and 3 shots give
        // radius 3, and with range 10 the sweep length becomes 13.
        float lineWidth = 0.5f*GetProto().LineWidth * element.GetStatValue<CStatNumShots>();
        float range = element.GetStatValue<CStatRange>() + lineWidth;
        Vector3 forwardVec = Requester.GetForwardVector();
        // The capsule starts one radius behind the requester, and its axis runs one up-vector
        // length downward from there.
        Vector3 lineBottom = Requester.GetPosition() - forwardVec * lineWidth;
        Vector3 lineTop = lineBottom - Requester.GetUpVector();

        RaycastHit[] hits = Physics.CapsuleCastAll(lineBottom, lineTop, lineWidth, forwardVec, range, mUnitLayerMask);

        for (int i = 0; i < hits.Length; i++)
        {  
            EntityLink link = hits[i].transform.GetComponent<EntityLink>();

            // Hits without a linked entity, such as colliders lacking EntityLink, are skipped.
            if (link == null || link.Entity == null) 
                continue;

        	mScratchpad.Add(link.Entity);
        }
    }
}
