// Stand-in for Unity's UI VertexHelper (headless): a plain list of vertices.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		private readonly List<UIVertex> m_vertices = new List<UIVertex>();

		public int currentVertCount
		{
			get { return m_vertices.Count; }
		}

		public void PopulateUIVertex(ref UIVertex vertex, int i)
		{
			vertex = m_vertices[i];
		}

		public void SetUIVertex(UIVertex vertex, int i)
		{
			m_vertices[i] = vertex;
		}

		/// <summary>
		/// Copies the vertex list as it is, unlike Unity, which writes the vertices out as
		/// triangles by their indices.
		/// </summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			stream.AddRange(m_vertices);
		}
	}
}
