/*
 * Targeter side: fills a caller's target list by ref, and exposes element lookup, orientation,
 * range, team and owner.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ISimTargeter
{
    void AddCurrentTargets(ref List<ISimTargetable> targets);
    CElement GetElement<T>() where T : CElementProto;
    Vector3 GetForwardVector();
    ISimTargetable GetOwner();
    Vector3 GetPosition();
    float GetRange();
    int GetTeamID();
    Vector3 GetUpVector();
}
