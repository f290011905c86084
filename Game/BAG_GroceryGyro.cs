/*
 * Each frame, pushes every listed grocery's rigidbody by the device tilt in x and y, scaled by
 * strength, skipping entries without an owner or rigidbody.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pushes the bag's groceries along the device tilt each frame.
/// </summary>
public class BAG_GroceryGyro : MonoBehaviour
{
	public float strength = 10.0f;

	List<GroceryData> affectedGroceries = new List<GroceryData>();

	public void SetAffectedGroceries(List<GroceryData> groceries)
	{
		// Keeps the caller's list itself, so later adds and removes are followed.
		affectedGroceries = groceries;
	}

	void Update()
	{
		Vector3 tilt = Input.acceleration;
		foreach (GroceryData groceryData in affectedGroceries)
		{
			if (groceryData.owner != null && groceryData.owner.rigidbody != null)
				groceryData.owner.rigidbody.AddForce(new Vector3(tilt.x, tilt.y, 0) * strength);
		}
	}
}
