/*
 * Contract for anything that takes combat damage: it gives its position and stat element, and gets
 * damage reports with health and shield amounts kept separate.
 */
using UnityEngine;

public interface ICombatParticipant
{
    Vector3 GetPosition();
    CStatElement GetStatElement();
    void OnDamaged(CCombat combat, float healthDamage, float shieldDamage);
}
