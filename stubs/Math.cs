// Stand-in for Managed DirectX (Microsoft.DirectX), which no registry serves and which does not
// run here. Only the members the game calls; the vector and matrix math is real, in Direct3D's
// row-vector, left-handed convention, because the game moves its letters through it.
using System;

namespace Microsoft.DirectX
{
	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
		public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }

		/// <summary>
		/// Dot, Cross and Normalize are internal in this stub, while Managed DirectX's Vector3
		/// offers them publicly.
		/// </summary>
		internal static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
		internal static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
		internal static Vector3 Normalize(Vector3 a) { return a * (1.0f / (float)Math.Sqrt(Dot(a, a))); }
	}

	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static Matrix Identity
		{
			get
			{
				Matrix m = new Matrix();
				m.M11 = m.M22 = m.M33 = m.M44 = 1.0f;
				return m;
			}
		}

		public static Matrix Translation(float x, float y, float z)
		{
			Matrix m = Identity;
			m.M41 = x; m.M42 = y; m.M43 = z;
			return m;
		}

		public static Matrix Scaling(float x, float y, float z)
		{
			Matrix m = Identity;
			m.M11 = x; m.M22 = y; m.M33 = z;
			return m;
		}

		public static Matrix RotationZ(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			Matrix m = Identity;
			m.M11 = c; m.M12 = s;
			m.M21 = -s; m.M22 = c;
			return m;
		}

		public static Matrix LookAtLH(Vector3 eye, Vector3 at, Vector3 up)
		{
			Vector3 z = Vector3.Normalize(at - eye);
			Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
			Vector3 y = Vector3.Cross(z, x);
			Matrix m = Identity;
			m.M11 = x.X; m.M12 = y.X; m.M13 = z.X;
			m.M21 = x.Y; m.M22 = y.Y; m.M23 = z.Y;
			m.M31 = x.Z; m.M32 = y.Z; m.M33 = z.Z;
			m.M41 = -Vector3.Dot(x, eye); m.M42 = -Vector3.Dot(y, eye); m.M43 = -Vector3.Dot(z, eye);
			return m;
		}

		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspect, float near, float far)
		{
			float yScale = 1.0f / (float)Math.Tan(fieldOfViewY / 2);
			Matrix m = new Matrix();
			m.M11 = yScale / aspect;
			m.M22 = yScale;
			m.M33 = far / (far - near);
			m.M34 = 1.0f;
			m.M43 = -near * far / (far - near);
			return m;
		}

		float this[int row, int col]
		{
			get
			{
				switch (row * 4 + col)
				{
					case 0: return M11; case 1: return M12; case 2: return M13; case 3: return M14;
					case 4: return M21; case 5: return M22; case 6: return M23; case 7: return M24;
					case 8: return M31; case 9: return M32; case 10: return M33; case 11: return M34;
					case 12: return M41; case 13: return M42; case 14: return M43; default: return M44;
				}
			}
		}

		public static Matrix operator *(Matrix a, Matrix b)
		{
			float[] r = new float[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r[i * 4 + j] += a[i, k] * b[k, j];
			Matrix m;
			m.M11 = r[0]; m.M12 = r[1]; m.M13 = r[2]; m.M14 = r[3];
			m.M21 = r[4]; m.M22 = r[5]; m.M23 = r[6]; m.M24 = r[7];
			m.M31 = r[8]; m.M32 = r[9]; m.M33 = r[10]; m.M34 = r[11];
			m.M41 = r[12]; m.M42 = r[13]; m.M43 = r[14]; m.M44 = r[15];
			return m;
		}
	}

	/// <summary>
	/// The vertices a locked vertex buffer hands out.
	/// </summary>
	public class GraphicsStream
	{
		/// <summary>
		/// Here the stream only holds the vertex array, which Geometry.ComputeBoundingBox reads
		/// directly, unlike Managed DirectX, where GraphicsStream is a Stream over locked memory.
		/// </summary>
		internal Vector3[] Vertices;

		internal GraphicsStream(Vector3[] vertices)
		{
			Vertices = vertices;
		}
	}
}
