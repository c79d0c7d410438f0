/*
 * Finds units from a position, direction and normalized time, and places a splat relative to a
 * caster.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ISearchArea
{
    List<Unit> GetTargets(Vector3 position, Vector3 direction, float normalizedTime);
    void PlaceSplat(Splat splat, Vector3 casterPosition, Vector3 offset, Vector3 direction, Transform follow);



}
