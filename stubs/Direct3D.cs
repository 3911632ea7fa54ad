// Stand-in for Managed DirectX's Direct3D (Microsoft.DirectX.Direct3D), a renderer that does not
// run here. The device keeps what it is given and draws nothing. Meshes keep a real bounding box
// as their vertices, so the game can lay out its letters: text is measured with System.Drawing.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	public enum DeviceType { Hardware, Software }
	[Flags] public enum CreateFlags { HardwareVertexProcessing = 1, MultiThreaded = 2 }
	public enum SwapEffect { Discard }
	public enum Cull { Clockwise }
	public enum FillMode { Solid }
	[Flags] public enum ClearFlags { Target = 1 }
	[Flags] public enum LockFlags { }
	[Flags] public enum VertexFormats { }

	public class PresentParameters
	{
		public bool Windowed;
		public SwapEffect SwapEffect;
	}

	public struct Material
	{
		public Color Ambient;
	}

	public class Transforms
	{
		public Matrix World = Matrix.Identity;
		public Matrix View = Matrix.Identity;
		public Matrix Projection = Matrix.Identity;
	}

	public class RenderStates
	{
		public bool Lighting;
		public Color Ambient;
		public Cull CullMode;
		public FillMode FillMode;
	}

	public class Device : IDisposable
	{
		public Material Material;
		public readonly Transforms Transform = new Transforms();
		public readonly RenderStates RenderState = new RenderStates();

		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, PresentParameters presentationParameters)
		{
		}

		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) { }
		public void BeginScene() { }
		public void EndScene() { }
		public void Present() { }
		public void Dispose() { }
	}

	public class VertexBuffer : IDisposable
	{
		readonly Vector3[] m_vertices;

		internal VertexBuffer(Vector3[] vertices)
		{
			m_vertices = vertices;
		}

		public GraphicsStream Lock(int offsetToLock, int sizeToLock, LockFlags flags)
		{
			return new GraphicsStream(m_vertices);
		}

		public void Unlock() { }
		public void Dispose() { }
	}

	public class Mesh
	{
		readonly Vector3[] m_vertices;

		Mesh(Vector3 min, Vector3 max)
		{
			m_vertices = new Vector3[] { min, max };
		}

		/// <summary>
		/// The mesh is the box of the text in the font, scaled so that the font's height is one
		/// unit, starting at the origin and as deep as the extrusion.
		/// </summary>
		public static Mesh TextFromFont(Device device, Font font, string text, float deviation, float extrusion)
		{
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				SizeF size = graphics.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
				float unit = font.GetHeight(graphics);
				return new Mesh(new Vector3(0, 0, 0), new Vector3(size.Width / unit, size.Height / unit, extrusion));
			}
		}

		public static Mesh Box(Device device, float width, float height, float depth)
		{
			Vector3 half = new Vector3(width, height, depth) * 0.5f;
			return new Mesh(new Vector3(0, 0, 0) - half, half);
		}

		public VertexBuffer VertexBuffer { get { return new VertexBuffer(m_vertices); } }
		public int NumberVertices { get { return m_vertices.Length; } }
		public VertexFormats VertexFormat { get { return 0; } }
		public void DrawSubset(int attributeId) { }
	}

	public static class Geometry
	{
		public static void ComputeBoundingBox(GraphicsStream pointsFvf, int numVertices, VertexFormats vertexFormat, out Vector3 min, out Vector3 max)
		{
			min = max = pointsFvf.Vertices[0];
			for (int i = 1; i < numVertices; i++)
			{
				Vector3 v = pointsFvf.Vertices[i];
				min = new Vector3(Math.Min(min.X, v.X), Math.Min(min.Y, v.Y), Math.Min(min.Z, v.Z));
				max = new Vector3(Math.Max(max.X, v.X), Math.Max(max.Y, v.Y), Math.Max(max.Z, v.Z));
			}
		}
	}
}
