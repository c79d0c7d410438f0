/*
 * Supplies movement axes, an action target point and two button states.
 */
using UnityEngine;

public interface InputSource {
    Vector3 GetControlAxes();

    Vector3 GetActionTarget();

    bool GetPrimaryInput();

    bool GetSecondaryInput();
}
