using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BagData
{
    /// <summary>
    /// Measured on the 0 to 100 scale that GetFullnessPercentage returns.
    /// </summary>
    public float minimumFullnessPercent = 40; //minimum fullness percentage the laucher needs to be to be useable


    [UnityEngine.HideInInspector]
    public Bag owner;
    [UnityEngine.HideInInspector]
    public float bagStartTime; //time this bag was first loaded
    [UnityEngine.HideInInspector]
    public float bagEndTime; //time bag was launched
    [UnityEngine.HideInInspector]
    public float fullnessPercent; //the percentage of the bag that was filled when it was launched
    [UnityEngine.HideInInspector]
    public List<GroceryData> groceries; //the data of all of the groceries added to this bag

    public void Init(Bag dataOwner)
    {
        this.owner = dataOwner;
        this.groceries = new List<GroceryData>();

        // Measured from the current level load, so start and end times are only comparable within
        // one level.
        this.bagStartTime = Time.timeSinceLevelLoad;
    }

    public float GetFullnessPercentage()
    {
        // Returns 0 when there is no owner or grid.
        float result = 0f;

        if (this.owner != null && this.owner.grid != null)
        {
            result = this.GetFullnessPercentage(this.owner.grid.gridX, this.owner.grid.gridY);
        }

        return result;
    }

    public float GetFullnessPercentage(int gridX, int gridY)
    {
        int gridSizeInCells = 0;

        //gridsize on X and Y are in cells, one more than the size of the launcher
        //since launcher is total size minus the side edges
        for (int i = 0; i < this.groceries.Count; i++)
        {
            gridSizeInCells += this.groceries[i].GetShapeSize();
        }

        // Total grocery cells over grid cells times 100; for example 12 cells in a 4 by 5 grid
        // gives 60. A zero-size grid gives a float infinity or NaN, not an exception.
        float result = (float)gridSizeInCells / (float)(gridX * gridY) * 100;

        return result;
    }
}
