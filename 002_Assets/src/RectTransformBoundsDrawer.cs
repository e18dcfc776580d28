/*
 * Draws a wireframe box around this RectTransform's bounds every frame, including in edit mode.
 * Start caches the RectTransform, and Update then calls CalcPositions and DrawBox in that order.
 * CalcPositions fills the eight world-space corner fields, and DrawBox reads them to draw the
 * twelve edges as debug lines in the chosen color.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(RectTransform))]
public class RectTransformBoundsDrawer : MonoBehaviour
{

	public Color color = Color.green;

	public RectTransform root;

	/// <summary>
	/// Corner fields are written by CalcPositions and read by DrawBox. "Front" corners use the
	/// smaller local z (center.z - extents.z).
	/// </summary>
	private Vector3 _v3FrontTopLeft;
	private Vector3 _v3FrontTopRight;
	private Vector3 _v3FrontBottomLeft;
	private Vector3 _v3FrontBottomRight;

	private Vector3 _v3BackTopLeft;
	private Vector3 _v3BackTopRight;
	private Vector3 _v3BackBottomLeft;
	private Vector3 _v3BackBottomRight;
	
	private RectTransform _targetRectTransform;

	#region MonoBehaviour Functions

	void Start(){
		_targetRectTransform = GetComponent<RectTransform> ();
	}

	void Update(){

		CalcPositions ();
		DrawBox ();
	}
	
	#endregion

	#region Private Methods

	void CalcPositions(){

		// The single-argument overload returns bounds in this transform's own local space,
		// covering it and its child RectTransforms.
		Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds (_targetRectTransform);

		Vector3 center = bounds.center;
		Vector3 extents = bounds.extents;

		// Each corner picks plus or minus extents on each axis. For example, center (0,0,0) with
		// extents (50,20,0) gives front top left (-50,20,0). Flat UI has extents.z of 0, so front
		// and back corners coincide.
		_v3FrontTopLeft = new Vector3 (center.x - extents.x, center.y + extents.y, center.z - extents.z);
		_v3FrontTopRight = new Vector3 (center.x + extents.x, center.y + extents.y, center.z - extents.z);
		_v3FrontBottomLeft = new Vector3 (center.x - extents.x, center.y - extents.y, center.z - extents.z);
		_v3FrontBottomRight = new Vector3 (center.x + extents.x, center.y - extents.y, center.z - extents.z);
		
		_v3BackTopLeft = new Vector3 (center.x - extents.x, center.y + extents.y, center.z + extents.z);
		_v3BackTopRight = new Vector3 (center.x + extents.x, center.y + extents.y, center.z + extents.z);
		_v3BackBottomLeft = new Vector3 (center.x - extents.x, center.y - extents.y, center.z + extents.z);
		_v3BackBottomRight = new Vector3 (center.x + extents.x, center.y - extents.y, center.z + extents.z);

		// Debug.DrawLine expects world coordinates, so each local corner is mapped through this
		// transform's position, rotation and scale.
		_v3FrontTopLeft = transform.TransformPoint (_v3FrontTopLeft);
		_v3FrontTopRight = transform.TransformPoint (_v3FrontTopRight);
		_v3FrontBottomLeft = transform.TransformPoint (_v3FrontBottomLeft);
		_v3FrontBottomRight = transform.TransformPoint (_v3FrontBottomRight);

		_v3BackTopLeft = transform.TransformPoint (_v3BackTopLeft);
		_v3BackTopRight = transform.TransformPoint (_v3BackTopRight);
		_v3BackBottomLeft = transform.TransformPoint (_v3BackBottomLeft);
		_v3BackBottomRight = transform.TransformPoint (_v3BackBottomRight);

	}

	void DrawBox(){
		
		// With no duration given, each line shows for one frame, which is why Update redraws the
		// box every frame.
		Debug.DrawLine (_v3FrontTopLeft, _v3FrontTopRight, color);
		Debug.DrawLine (_v3FrontTopRight, _v3FrontBottomRight, color);
		Debug.DrawLine (_v3FrontBottomRight, _v3FrontBottomLeft, color);
		Debug.DrawLine (_v3FrontBottomLeft, _v3FrontTopLeft, color);
		
		Debug.DrawLine (_v3BackTopLeft, _v3BackTopRight, color);
		Debug.DrawLine (_v3BackTopRight, _v3BackBottomRight, color);
		Debug.DrawLine (_v3BackBottomRight, _v3BackBottomLeft, color);
		Debug.DrawLine (_v3BackBottomLeft, _v3BackTopLeft, color);

		// These four edges join the front and back faces, completing the twelve box edges.
		Debug.DrawLine (_v3FrontTopLeft, _v3BackTopLeft, color);
		Debug.DrawLine (_v3FrontTopRight, _v3BackTopRight, color);
		Debug.DrawLine (_v3FrontBottomRight, _v3BackBottomRight, color);
		Debug.DrawLine (_v3FrontBottomLeft, _v3BackBottomLeft, color);

	}

	#endregion

}
