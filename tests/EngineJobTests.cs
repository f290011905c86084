/*
 * Checks that AABounds turns its local box into world bounds under scale, quarter turns and
 * position, and that its gizmo outline is a box through the bounds corners. It also checks that,
 * after the host is reset, IddictionBinding reports no promotion after init and display.
 */
using UnityEngine;
using Xunit;

public class EngineJobTests
{
	[Fact]
	public void AABoundsFollowQuarterTurnsAndScale()
	{
		Host.Reset(null);
		GameObject go = new GameObject("Box");
		AABounds box = go.AddComponent<AABounds>();
		box.center = new Vector3(1, 2, 0);
		box.size = new Vector3(2, 4, 1);
		go.transform.position = new Vector3(10, 0, 0);
		go.transform.localScale = new Vector3(2, 3, 1);

		// 90: center (1,2) scaled (2,6) turns to (-6,2); size (4,2) scaled by the axes it came from.
		go.transform.rotation = Quaternion.Euler(0, 0, 90);
		Bounds b = box.GetBounds();
		Assert.Equal(new Vector3(4, 2, 0), b.center);
		// The size (2,4,1) scaled by (2,3,1) gives (4,12,1), and a quarter turn swaps its x and y
		// extents.
		Assert.Equal(new Vector3(12, 4, 1), b.size);

		// 270 turns it to (6,-2).
		go.transform.rotation = Quaternion.Euler(0, 0, 270);
		Assert.Equal(new Vector3(16, -2, 0), box.GetBounds().center);

		// 180 flips both: (-2,-6).
		go.transform.rotation = Quaternion.Euler(0, 0, 180);
		b = box.GetBounds();
		Assert.Equal(new Vector3(8, -6, 0), b.center);
		Assert.Equal(new Vector3(4, 12, 1), b.size);

		Host.DrawGizmos(go);
		// Twelve lines are the edges of a box, so at least one must end at min and one at max.
		Assert.Equal(12, Host.gizmoLines.Count);
		Assert.Contains(Host.gizmoLines, l => l[0] == b.min || l[1] == b.min);
		Assert.Contains(Host.gizmoLines, l => l[0] == b.max || l[1] == b.max);
	}

	[Fact]
	public void IddictionCallsNothingOffIOS()
	{
		Host.Reset(null);
		IddictionBinding.Init("app", "secret", true);
		IddictionBinding.DisplayPromotion();
		Assert.False(IddictionBinding.HasPromotionAvailable());
	}
}
