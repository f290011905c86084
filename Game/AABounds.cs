using UnityEngine;

public class AABounds : MonoBehaviour 
{
	// declarations
	Bounds bounds;

	// definitions
	public Vector3 center = Vector3.zero;
	public Vector3 size = Vector3.one;

	/// <summary>
	/// Recomputed on every call, so the box always follows the transform's current state.
	/// </summary>
	public Bounds GetBounds() {
		UpdateBounds();
		return bounds;
	}
	
	private void UpdateBounds() {
		// start with original center/size
		Vector3 c = center;
		Vector3 s = size;
		
		// get rotation around z-axis for collider
		int rotZ = Mathf.RoundToInt(transform.rotation.eulerAngles.z);
		
		// get front-end-scaling, to use when dealing with rotation
		Vector3 scaleSize = transform.lossyScale;
		
		// if z-rotation flip back to the default box orientation
		if (rotZ == 90 || rotZ == 270) {
			// After a quarter turn, local y lies along world x. At 90, center (1,2,0) becomes
			// (-2,1,0), and at 270 (2,-1,0).
			c.x = center.y;
			c.y = center.x;
			if (rotZ == 90)
				c.x *= -1;
			else
				c.y *= -1;
			
			s.x = size.y;
			s.y = size.x;
			
			// Each size component keeps the scale of the local axis it came from.
			s.x *= scaleSize.y;
			s.y *= scaleSize.x;
		}
		
		// flip X and Y center when rotated by 180 degrees
		if (rotZ == 0 || rotZ == 180) {
			if (rotZ == 180) {
				c.x *= -1;
				c.y *= -1;
			}
			
			// adjust for scale
			s.x *= scaleSize.x;
			s.y *= scaleSize.y;
		}
		
		// adjust components for scale; after a quarter turn x and y keep the scale of the local axis they came from
		bool quarterTurn = rotZ == 90 || rotZ == 270;
		c.x *= quarterTurn ? scaleSize.y : scaleSize.x;
		c.y *= quarterTurn ? scaleSize.x : scaleSize.y;
		c.z *= scaleSize.z;
		s.z *= scaleSize.z;
		
		// make world space position
		bounds.center = transform.position + c;
		bounds.size = s;
	}

	void OnDrawGizmosSelected() {
		UpdateBounds();
		
		Vector3 p1, p2, p3, p4, p5, p6, p7, p8;

        // p1-p4 form the max-z face and p5-p8 the min-z face. The last four lines join the two
        // faces.
        p1.x = bounds.min.x; p1.y = bounds.min.y; p1.z = bounds.max.z;
        p2.x = bounds.max.x; p2.y = bounds.min.y; p2.z = bounds.max.z;
        p3.x = bounds.min.x; p3.y = bounds.max.y; p3.z = bounds.max.z;
        p4.x = bounds.max.x; p4.y = bounds.max.y; p4.z = bounds.max.z;

        p5.x = bounds.min.x; p5.y = bounds.min.y; p5.z = bounds.min.z;
        p6.x = bounds.max.x; p6.y = bounds.min.y; p6.z = bounds.min.z;
        p7.x = bounds.min.x; p7.y = bounds.max.y; p7.z = bounds.min.z;
        p8.x = bounds.max.x; p8.y = bounds.max.y; p8.z = bounds.min.z;	

		Gizmos.DrawLine(p1, p2);
        Gizmos.DrawLine(p2, p4);
        Gizmos.DrawLine(p4, p3);
        Gizmos.DrawLine(p3, p1);

        Gizmos.DrawLine(p5, p6);
        Gizmos.DrawLine(p6, p8);
        Gizmos.DrawLine(p8, p7);
        Gizmos.DrawLine(p7, p5);

        Gizmos.DrawLine(p1, p5);
        Gizmos.DrawLine(p2, p6);
        Gizmos.DrawLine(p4, p8);
        Gizmos.DrawLine(p3, p7);
	}
}
