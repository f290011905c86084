using UnityEngine;

public enum GroceryType
{
	None = 0,
	Produce,
	Dairy,
	Bakery,
	Meat,
	Seafood,
	Frozen,
	Canned,
	Beverage,
	Snack,
	Household,
}

[System.Serializable]
public class GroceryData
{
	[HideInInspector]
	public BAG_Grocery owner;
	public GroceryType groceryType;
	public bool isBroken;
	// The cells it covers, counted in grid cells from its own cell.
	public Vector3[] shape = { Vector3.zero };

	public int GetShapeSize()
	{
		return shape.Length;
	}
}
