/*
 * Picks a tower's target for its TowerEntityLink. The range stat and a single target move type are
 * read once at construction. Each late update that finds no ability executing assigns the first
 * creep in the game's sorted list that has that move type and lies within range, or clears the
 * target if none does.
 */
using UnityEngine;

public class CTowerController : CEntityController {
    private CStatRange mCachedRangeStat;
    private eEntityMoveType mCachedTargetMoveType = eEntityMoveType.Land;

    public CTowerController(CEntity entity) : base(entity) {
        mCachedRangeStat = entity.StatElement.GetStat<CStatRange>();
        mCachedTargetMoveType = DetermineTargetMoveType(entity);
    }

    private eEntityMoveType DetermineTargetMoveType(CEntity entity) {
        // Defaults to Land when no target finder lists any move type.
        eEntityMoveType moveType = eEntityMoveType.Land;
        bool found = false;
        // takes the first move type found rather than aggregating the move types from abilities
        for (int i = 0; i < entity.AbilityElement.Abilities.Count; i++) {
            var ability = entity.AbilityElement.Abilities[i].GetProto();
            for (int j = 0; j < ability.TargetFinders.Count; j++) {
                if (ability.TargetFinders[j].ValidTargetMoveTypes.Count > 0) {
                    moveType = ability.TargetFinders[j].ValidTargetMoveTypes[0];
                    found = true;
                    break;
                }
            }

            if (found) break;
        }

        return moveType;
    }

    public override void OnLateUpdate() {
        // A target stays fixed while any ability is executing.
        if (!ControlTarget.AbilityElement.IsAnyAbilityInState(eAbilityState.Executing)) {
            UpdateCurrentTarget();
        }

        base.OnLateUpdate();
    }

    void UpdateCurrentTarget() {
        var link = ControlTarget.ObjectLink as TowerEntityLink;
        // Without a link or a range stat, the previous target is left as it is.
        if(link == null) return;

        if (mCachedRangeStat == null) return;

        var foundTarget = false;
        var creeps = CGame.Instance.SortedCreepTargets;
        for(int i = 0; i < creeps.Count; i++) {
            if (creeps[i].GetMoveType() != mCachedTargetMoveType) continue;

            // Compares squared distance against range squared, strictly less, and the first
            // qualifying creep in list order wins.
            if((creeps[i].GetPosition() - ControlTarget.GetPosition()).sqrMagnitude < mCachedRangeStat * mCachedRangeStat) {
                link.CurrentTarget = creeps[i];
                foundTarget = true;
                break;
            }
        }

        if (foundTarget == false) {
            link.CurrentTarget = null;
        }
    }
}
