/*
 * Builds an extruded 3D text mesh from a font, reads its vertices once to get a bounding box, and
 * keeps a matrix shifting the text left by half its width.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace JalraVan
{
	public class TextMesh
	{
		private Mesh m_mesh;
		private Matrix m_matrix;
		private Vector3 m_min;
		private Vector3 m_max;
		public TextMesh( Device device, System.Drawing.Font font, string str, float deviation, float extrusion )
		{
			m_mesh = Mesh.TextFromFont( device, font, str, deviation, extrusion );

			using(VertexBuffer vb = m_mesh.VertexBuffer)
			{
				GraphicsStream stm = vb.Lock( 0, 0, 0 );

				// The vertex buffer must stay locked while the bounding box is computed.
				Geometry.ComputeBoundingBox( stm, m_mesh.NumberVertices, m_mesh.VertexFormat, out m_min, out m_max );
				vb.Unlock();
			}

			// For example, X from 1 to 5 gives a shift of -2.
			m_matrix = Matrix.Translation( -(m_max.X - m_min.X) / 2, 0, 0 );
		}
		public void Draw()
		{
			m_mesh.DrawSubset( 0 );
		}
		public float Width
		{
			get
			{
				return Math.Abs( m_max.X - m_min.X );
			}
		}
		public Matrix Matrix
		{
			get
			{
				return m_matrix;
			}
		}
	}
}
