/*
 * Forwards this role's physics trigger enter, stay and exit callbacks to onTriggerHappen, passing
 * the nearest MazeWidget on the collider or its parents, which can be null. Nothing is sent before
 * a handler is assigned, or while the MazeRole on the same object has activeAmanda set.
 */
using UnityEngine;


public class MazeRoleTrigger : MonoBehaviour {


	public enum	TriggerEvent{
		ENTER,
		STAY,
		EXIT
	}
	public delegate void OnTriggerHappen (TriggerEvent trigger, MazeWidget widget);
	public OnTriggerHappen onTriggerHappen;

	private MazeRole role;

	// Use this for initialization
	void Start () {
		role = GetComponent<MazeRole> ();
	}
	
	private void OnTriggerEnter(Collider col)
	{
		
		if (onTriggerHappen != null && !role.activeAmanda) {
			onTriggerHappen(TriggerEvent.ENTER, col.gameObject.GetComponentInParent<MazeWidget> ());
		}
		return;
	}
	
	private void OnTriggerStay(Collider col)
	{
		if (onTriggerHappen != null && !role.activeAmanda) {
			onTriggerHappen(TriggerEvent.STAY, col.gameObject.GetComponentInParent<MazeWidget> ());
		}
		return;
	}
	
	private void OnTriggerExit(Collider col)
	{
		if (onTriggerHappen != null && !role.activeAmanda) {
			onTriggerHappen(TriggerEvent.EXIT, col.gameObject.GetComponentInParent<MazeWidget>());
		}
		return;
	}
}
