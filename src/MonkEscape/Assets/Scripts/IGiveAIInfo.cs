/*
 * Declares two time-to-danger values and two parry checks an object reports.
 */
using UnityEngine;

public interface IGiveAIInfo
{
    float TimeToDanger();
    float AdvancedTimeToDanger();
    bool CanParry();
    bool CanBeParried();

}
