/*
 * Runs a grocery through its states: GotoState records the new state and, for IN_BAG and BROKEN,
 * fires the matching event with the grocery's GroceryData. A hard enough hit breaks it once. Awake
 * points the data's owner back at this component, so event listeners can reach the grocery.
 */
using UnityEngine;

public enum GroceryState
{
	IDLE,
	IN_BAG,
	BROKEN,
	SLEEP,
}

public enum ReactionType
{
	None,
	LookDown,
}

[System.Serializable]
public class GroceryFragility
{
	public bool fragilityEnabled = true;
	// A collision at this speed or more breaks the grocery.
	public float breakSpeed = 5.0f;
}

/// <summary>
/// A grocery: bagged, broken or put to sleep through its states.
/// </summary>
public class BAG_Grocery : MonoBehaviour
{
	public GroceryData groceryData;
	public bool notGameplayRelated;
	public GroceryFragility fragility;
	public BAG_GroceryAnim groceryAnim;
	public GroceryState state;
	[HideInInspector]
	public Transform _transform;

	void Awake()
	{
		_transform = transform;
		groceryData.owner = this;
	}

	void OnCollisionEnter(Collision collision)
	{
		// isBroken prevents a second break event. With breakSpeed 5, a hit at relative speed 4.9
		// does nothing, and a hit at 5.0 breaks the grocery.
		if (fragility.fragilityEnabled && !groceryData.isBroken && collision.relativeVelocity.magnitude >= fragility.breakSpeed)
			GotoState(GroceryState.BROKEN);
	}

	public void SetPhysics(bool on)
	{
		if (rigidbody != null)
			rigidbody.isKinematic = !on;
		foreach (Collider groceryCollider in GetComponentsInChildren<Collider>())
			groceryCollider.enabled = on;
	}

	public void GotoState(GroceryState newState)
	{
		state = newState;
		if (newState == GroceryState.IN_BAG)
		{
			EventManager.FireEvent(new EventGroceryAdded(groceryData));
		}
		else if (newState == GroceryState.BROKEN)
		{
			groceryData.isBroken = true;
			EventManager.FireEvent(new EventGroceryBroken(groceryData));
		}
		else if (newState == GroceryState.SLEEP)
		{
			// Sleep makes the rigidbody kinematic and disables every child collider; only a later
			// SetPhysics(true) brings them back.
			SetPhysics(false);
		}
	}

	public void Destruct()
	{
		Destroy(gameObject);
	}
}
