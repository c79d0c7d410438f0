/*
 * On Start, stores the vector from the ground point under the screen center to the camera, for
 * subclasses to use.
 */
using UnityEngine;

public class OffsetBasedCamera : MonoBehaviour
{

	protected Vector3 offset;

	 // Use this for initialization
	 public virtual void Start () {
	    RaycastHit hit;
		Physics.Raycast(GetComponent<Camera>().ScreenPointToRay(new Vector3(Screen.width/2, Screen.height/2)), out hit, 1000, LayerLibrary.groundLayer);
		offset = transform.position-hit.point;
	 }
}
