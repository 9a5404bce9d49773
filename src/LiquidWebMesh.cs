using UnityEngine;

/// <summary>
/// Dynamic water surface of the world map (TableMap.worldMapWater).
/// </summary>
public class LiquidWebMesh : MonoBehaviour
{
	// Would start a ripple where the water was tapped (screen position). Its only caller,
	// InputHandler.checkWaterClick, is itself never called, so nothing reaches this.
	public void waterPressed(Vector2 screenPos)
	{
	}
}
