/*
 * Maps the bag's child groceries onto a gridX by gridY array and finds groups of touching
 * groceries of one type. CheckGroupings always rebuilds cells first through GridHasChanged, so it
 * sees current child positions, and it clears and refills groupings on each call, searching
 * outward from each unvisited filled cell through its four neighbours.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The bag's grid: gridX by gridY cells, one unit a cell, holding the groceries placed in it.
/// </summary>
public class BAG_Grid : MonoBehaviour
{
	public int gridX = 4;
	public int gridY = 5;
	// The grocery in each cell, null where empty.
	public BAG_Grocery[,] cells;
	// Groceries of one type that touch, two or more a group.
	public List<List<BAG_Grocery>> groupings = new List<List<BAG_Grocery>>();

	public void GridHasChanged()
	{
		cells = new BAG_Grocery[gridX, gridY];
		foreach (Transform child in transform)
		{
			BAG_Grocery grocery = child.GetComponent<BAG_Grocery>();
			if (grocery == null)
				continue;
			// The rounded local position is the cell of the shape's (0,0). For example, a grocery
			// at (1.2, 2.8) with shape "0,0 1,0" fills (1,3) and (2,3).
			int x = Mathf.RoundToInt(child.localPosition.x);
			int y = Mathf.RoundToInt(child.localPosition.y);
			foreach (Vector3 cell in grocery.groceryData.shape)
			{
				int cx = x + Mathf.RoundToInt(cell.x);
				int cy = y + Mathf.RoundToInt(cell.y);
				// Cells outside the grid are dropped, and where two groceries overlap, the later
				// child overwrites the earlier one.
				if (cx >= 0 && cx < gridX && cy >= 0 && cy < gridY)
					cells[cx, cy] = grocery;
			}
		}
	}

	public void CheckGroupings()
	{
		GridHasChanged();
		groupings.Clear();
		bool[,] visited = new bool[gridX, gridY];
		for (int x = 0; x < gridX; x++)
		{
			for (int y = 0; y < gridY; y++)
			{
				if (visited[x, y] || cells[x, y] == null)
					continue;
				GroceryType type = cells[x, y].groceryData.groceryType;
				List<BAG_Grocery> group = new List<BAG_Grocery>();
				Stack<int[]> open = new Stack<int[]>();
				open.Push(new int[] { x, y });
				visited[x, y] = true;
				while (open.Count > 0)
				{
					int[] c = open.Pop();
					// A grocery covering several cells is reached once per cell, so this check
					// keeps it in the group only once.
					if (!group.Contains(cells[c[0], c[1]]))
						group.Add(cells[c[0], c[1]]);
					Visit(c[0] + 1, c[1], type, visited, open);
					Visit(c[0] - 1, c[1], type, visited, open);
					Visit(c[0], c[1] + 1, type, visited, open);
					Visit(c[0], c[1] - 1, type, visited, open);
				}
				// The count is of groceries, not cells, so one grocery alone never forms a group,
				// however many cells it fills.
				if (group.Count > 1)
					groupings.Add(group);
			}
		}
	}

	void Visit(int x, int y, GroceryType type, bool[,] visited, Stack<int[]> open)
	{
		if (x < 0 || x >= gridX || y < 0 || y >= gridY || visited[x, y] || cells[x, y] == null)
			return;
		if (cells[x, y].groceryData.groceryType != type)
			return;
		visited[x, y] = true;
		open.Push(new int[] { x, y });
	}
}
