/*
 * Builds a list of targets for a requester according to a prototype. AddTargets clears a reused
 * scratch list and fills it from game entity lists or a subclass source. It then filters by
 * conditions, move types, range and each candidate's own consent, sorts, trims to the maximum
 * count, and appends the survivors to the caller's list. The finder is also the query object
 * handed to conditions, exposing the requester's team. Because the scratch list is shared state,
 * calls on one finder must not overlap.
 */
using System.Collections.Generic;
using UnityEngine;

public class CTargetFinder : IConditionQuery
{
    private CTargetFinderProto mProto;
    private ISimTargeter mRequester;
    /// <summary>
    /// Subclasses fill this list in PopulateScratchPad; it is cleared at the start of every
    /// AddTargets.
    /// </summary>
    protected List<ISimTargetable> mScratchpad = new List<ISimTargetable>();

    public CTargetFinder(CTargetFinderProto proto, ISimTargeter requester)
    {
        mProto = proto;
        mRequester = requester;
    }

    public CTargetFinderProto Proto { get { return mProto; } }

    public ISimTargeter Requester { get { return mRequester; } }

    /// <summary>
    /// targets is only appended to, so results from several finders can accumulate in one list.
    /// </summary>
    public void AddTargets(ref List<ISimTargetable> targets)
    {
        mScratchpad.Clear();
        PopulateScratchPad();
        FilterScratchpad();

        targets.AddRange(mScratchpad);
    }

    protected virtual void PopulateScratchPad()
    {
        // ClosestToGoal takes the game's presorted creep list as is, skipping the requester, owner
        // and targetability checks below.
        if (Proto.SortMode == eTargetSortMode.ClosestToGoal) {
            mScratchpad.AddRange(CGame.Instance.SortedCreepTargets);
            return;
        }

        // GlobalClosestToGoal draws only from creeps; other modes draw from every entity.
        var entities = Proto.SortMode == eTargetSortMode.GlobalClosestToGoal ?
            CGame.Instance.CreepEntities : CGame.Instance.Entities;
        
        for (var e = 0; e < entities.Count; e++)
        {
            var candidate = entities[e];

            // Skips the requester itself, its owner and any candidate that cannot be targeted at
            // all.
            if (candidate == mRequester) continue;
            if (candidate == mRequester.GetOwner()) continue;
            if (!candidate.CanBeTargeted()) continue;

            // Insertion keeps the list ordered by ascending waypoints to goal. Scanning from the
            // end, the candidate goes after the last entry with fewer waypoints, or at the front.
            // For example, [2, 5] plus 3 becomes [2, 3, 5], and on a tie the newer candidate lands
            // before the older.
            if (Proto.SortMode == eTargetSortMode.GlobalClosestToGoal) {
                bool targetInserted = false;
                for (int i = mScratchpad.Count - 1; i >= 0; i--) {
                    var other = mScratchpad[i];
                    if (other.GetWaypointsToGoal() < candidate.GetWaypointsToGoal()) {
                        mScratchpad.Insert(i+1, candidate);
                        targetInserted = true;
                        break;
                    }
                }

                if (!targetInserted) {
                    mScratchpad.Insert(0,candidate);
                }
            }
            else {
                mScratchpad.Add(candidate);
            }
        }
    }

    protected virtual void FilterScratchpad()
    {
        // Conditions here run over the whole presorted creep list.
        if (Proto.SortMode == eTargetSortMode.ClosestToGoal &&
                Proto.Conditions.Count > 0) 
        {
            CLog.Warn("you have conditions on a ClosestToGoal ability, " + 
                        "which is not good for perf");
        }

        // Each condition removes the candidates it rejects, and iterating backward keeps indices
        // valid across RemoveAt. Candidates that are not an IConditionQuery reach the condition as
        // null.
        for (int c = 0; c < Proto.Conditions.Count; c++)
        {
            var condProto = Proto.Conditions[c];

            for (int i = mScratchpad.Count - 1; i >= 0; i--)
            {
                if (!condProto.IsSatisfied(this, mScratchpad[i] as IConditionQuery))
                    mScratchpad.RemoveAt(i);
            }
        }

        // An empty move-type list allows every type; otherwise a candidate must match at least one
        // listed type.
        if (Proto.ValidTargetMoveTypes.Count > 0)
        {
            for (int i = mScratchpad.Count - 1; i >= 0; i--)
            {
                var foundMatch = false;
                for (int s = 0; s < Proto.ValidTargetMoveTypes.Count; s++) {
                    if (mScratchpad[i].GetMoveType() == Proto.ValidTargetMoveTypes[s]) {
                        foundMatch = true;
                        break;
                    }
                }

                if (!foundMatch) {
                    mScratchpad.RemoveAt(i);
                }
            }
        }

        // A non-positive RangeMultiplier disables this filter. For example, multiplier 1.5 with
        // range 10 gives a 15-unit radius, compared as 225 squared. The x and z bounds reject far
        // candidates before the squared distance is checked, and y only counts in the squared
        // distance.
        if (Proto.RangeMultiplier > 0f)
        {
            float maxRange = Proto.RangeMultiplier * Requester.GetRange();
            float maxRangeSqr = maxRange*maxRange;
            Vector3 candidatePos = Vector3.zero, disp;
            Vector3 requesterPos = Requester.GetPosition();

            // Out-of-range entries are grouped into contiguous runs from first up to last, and
            // each run is removed with one RemoveRange. For example, flags [in, out, out, in]
            // scanned from the end remove indices 1 and 2 when index 0 is reached.
            int last = mScratchpad.Count;
            int first = -1;
            for (int i = mScratchpad.Count - 1; i >= 0; i--)
            {
                candidatePos = mScratchpad[i].GetPosition();
                disp = candidatePos - requesterPos;

                if (disp.x > maxRange || disp.z > maxRange ||
                        disp.x < -maxRange || disp.z < -maxRange ||
                        disp.sqrMagnitude > maxRangeSqr)
                {
                    first = i;
                }
                else
                {
                    if (first >= 0) {
                        mScratchpad.RemoveRange(first, last-first);
                    }
                    last = i;
                    first = -1;
                }
            }

            // A run that reaches index 0 is still pending after the loop and is removed here.
            if (first >= 0) {
                mScratchpad.RemoveRange(first, last-first);
            }
        }

        // Each surviving candidate can still refuse this particular requester.
        for (int i = mScratchpad.Count - 1; i >= 0; i--)
        {
            if (!mScratchpad[i].CanBeTargetedBy(mRequester)) 
                mScratchpad.RemoveAt(i);
        }

        // Sorting after filtering compares only survivors, and trimming after sorting lets
        // MaxCount keep the best-ranked entries; MaxCount 0 means no limit.
        SortScratchpad();

        if (Proto.MaxCount > 0 && mScratchpad.Count > Proto.MaxCount)
        {
            mScratchpad.RemoveRange(Proto.MaxCount, mScratchpad.Count - Proto.MaxCount);
        }
    }

    protected virtual void SortScratchpad()
    {
        switch (Proto.SortMode)
        {
            case eTargetSortMode.Nearest:
                // Nearest orders by ascending squared distance from the requester, re-reading
                // positions in every comparison.
                mScratchpad.Sort((x, y) => (x.GetPosition() - Requester.GetPosition()).sqrMagnitude.CompareTo((y.GetPosition() - Requester.GetPosition()).sqrMagnitude));
                break;

            case eTargetSortMode.Farthest:
                // Negating the comparison gives descending distance for Farthest.
                mScratchpad.Sort((x, y) => -(x.GetPosition() - Requester.GetPosition()).sqrMagnitude.CompareTo((y.GetPosition() - Requester.GetPosition()).sqrMagnitude));
                break;

            case eTargetSortMode.ClosestToGoal:
            case eTargetSortMode.GlobalClosestToGoal:
                // already sorted, added in order
                break;

            default:
                break;
        }

    }

    /// <summary>
    /// Required by IConditionQuery; a target finder cannot answer this and throws if asked.
    /// </summary>
    public bool AllEnemiesDefeated()
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Conditions that query the finder see the requester's team.
    /// </summary>
    public int GetTeamID()
    {
        return mRequester.GetTeamID();
    }
}
