/*
 * Marks an object with a waypoint number set in the inspector.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour {

	public int WaypointNumber;
}
