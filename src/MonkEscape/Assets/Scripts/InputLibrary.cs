/*
 * Casts a ray from the active camera through the mouse onto the ground layer, up to 1000 units. On
 * a miss it logs and returns Vector3.zero.
 */
using UnityEngine;

public class InputLibrary
{
	public static Vector3 MouseGroundPosition(){
		RaycastHit hit;
		if(Physics.Raycast(CameraManager.activeCamera.ScreenPointToRay(Input.mousePosition), out hit, 1000, LayerLibrary.groundLayer)){
			return hit.point;
		} else {
			Debug.Log("Failed Mouse Ground Raycast!");
			return Vector3.zero;
		}
	}
}
