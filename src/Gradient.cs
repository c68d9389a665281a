/*
 * Recolours a UI graphic's mesh with a vertical blend from bottomColor at its lowest vertex to
 * topColor at its highest, replacing each vertex's colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
	public Color32 topColor = Color.white;
	public Color32 bottomColor = Color.black;

	public override void ModifyMesh(VertexHelper helper)
	{
		if (!IsActive() || helper.currentVertCount == 0)
		{
			return;
		}

		List<UIVertex> vertices = new List<UIVertex>();
		helper.GetUIVertexStream(vertices);

		// Both bounds start from the first vertex and widen as the loop finds lower or higher
		// ones.
		float bottomY = vertices[0].position.y;
		float topY = vertices[0].position.y;

		for (int i = 1; i < vertices.Count; i++)
		{
			float y = vertices[i].position.y;
			if (y > topY)
			{
				topY = y;
			}
			else if (y < bottomY)
			{
				bottomY = y;
			}
		}

		// A mesh of zero height makes this zero; it then takes bottomColor.
		float uiElementHeight = topY - bottomY;
		UIVertex vertex = new UIVertex();
		for (int i = 0; i < helper.currentVertCount; i++)
		{
			helper.PopulateUIVertex(ref vertex, i);
			// Example: with bottomY 0 and topY 50, a vertex at y 25 gets the colour halfway
			// between the two.
			vertex.color = Color32.Lerp(bottomColor, topColor, uiElementHeight > 0f ? (vertex.position.y - bottomY) / uiElementHeight : 0f);
			helper.SetUIVertex(vertex, i);
		}
	}
}
