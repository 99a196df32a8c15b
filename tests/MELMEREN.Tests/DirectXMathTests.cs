using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace MELMEREN.Tests
{
	// The Managed DirectX stand-in (stubs/ManagedDirectX) computes the 3D math the runtime's
	// movement, camera and picking rest on: row vectors times left-handed matrices, quaternions
	// whose product applies the left one first, frustum planes and ray-mesh intersection.
	public class DirectXMathTests
	{
		const float Tolerance = 1e-4f;

		static void Near(float expected, float actual)
		{
			Assert.True(Math.Abs(expected - actual) < Tolerance, "expected " + expected + ", got " + actual);
		}

		static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).Length() < Tolerance, "expected " + expected + ", got " + actual);
		}

		static void Near(Matrix expected, Matrix actual)
		{
			Near(new Vector3(expected.M11, expected.M12, expected.M13), new Vector3(actual.M11, actual.M12, actual.M13));
			Near(new Vector3(expected.M21, expected.M22, expected.M23), new Vector3(actual.M21, actual.M22, actual.M23));
			Near(new Vector3(expected.M31, expected.M32, expected.M33), new Vector3(actual.M31, actual.M32, actual.M33));
			Near(new Vector3(expected.M41, expected.M42, expected.M43), new Vector3(actual.M41, actual.M42, actual.M43));
			Near(new Vector3(expected.M14, expected.M24, expected.M34), new Vector3(actual.M14, actual.M24, actual.M34));
			Near(expected.M44, actual.M44);
		}

		[Fact]
		public void MatricesApplyLeftFactorFirstAndInvertBack()
		{
			// Turning +z by a quarter turn about y gives +x (left-handed, y up); the translation
			// applies after it because it is the right factor.
			Matrix m = Matrix.RotationY((float)Math.PI / 2) * Matrix.Translation(5, 0, 0);
			Near(new Vector3(6, 0, 0), Vector3.TransformCoordinate(new Vector3(0, 0, 1), m));
			Near(new Vector3(5, 0, -1), Vector3.TransformCoordinate(new Vector3(1, 0, 0), m));

			Matrix world = Matrix.Scaling(2, 3, 0.5f) * Matrix.RotationX(0.3f) * Matrix.RotationZ(-1.1f) * Matrix.Translation(1, -2, 7);
			Near(Matrix.Identity, world * Matrix.Invert(world));
			Vector3 p = new Vector3(0.25f, -4, 9);
			Near(p, Vector3.TransformCoordinate(Vector3.TransformCoordinate(p, world), Matrix.Invert(world)));

			Matrix normalTransform = Matrix.Identity;
			normalTransform.Transpose(Matrix.Invert(world));
			Assert.Equal(Matrix.Invert(world).M12, normalTransform.M21);
		}

		[Fact]
		public void LookAtAndPerspectiveMapTheViewFrustumToDepthZeroToOneAndUnprojectBack()
		{
			// The camera's view matrix as XSpaceUtility.MatrixLookAtLH builds it: unit axes in the
			// columns, the eye moved to the origin.
			Vector3 eye = new Vector3(3, 4, -10), forward = Vector3.Normalize(new Vector3(-0.3f, -0.4f, 1));
			Vector3 xAxis = Vector3.Normalize(Vector3.Cross(new Vector3(0, 1, 0), forward));
			Vector3 yAxis = Vector3.Cross(forward, xAxis);
			Matrix view = Matrix.Identity;
			view.M11 = xAxis.X; view.M21 = xAxis.Y; view.M31 = xAxis.Z; view.M41 = -Vector3.Dot(xAxis, eye);
			view.M12 = yAxis.X; view.M22 = yAxis.Y; view.M32 = yAxis.Z; view.M42 = -Vector3.Dot(yAxis, eye);
			view.M13 = forward.X; view.M23 = forward.Y; view.M33 = forward.Z; view.M43 = -Vector3.Dot(forward, eye);
			Near(new Vector3(0, 0, 0), Vector3.TransformCoordinate(eye, view));
			Near(new Vector3(0, 0, 2), Vector3.TransformCoordinate(eye + forward * 2, view));

			Matrix projection = Matrix.PerspectiveFovLH((float)Math.PI / 4, 4f / 3f, 0.5f, 100);
			Matrix viewProjection = view * projection;
			Near(0, Vector3.TransformCoordinate(eye + forward * 0.5f, viewProjection).Z);
			Near(1, Vector3.TransformCoordinate(eye + forward * 100, viewProjection).Z);
			// The top edge of the 45 degree field of view lands on y = 1.
			Near(1, Vector3.TransformCoordinate(eye + forward * 10 + yAxis * (10 * (float)Math.Tan(Math.PI / 8)), viewProjection).Y);

			Viewport viewport = new Viewport();
			viewport.Width = 640;
			viewport.Height = 480;
			viewport.MaxZ = 1;
			Vector3 target = new Vector3(1, 2, 3);
			Vector3 clip = Vector3.TransformCoordinate(target, viewProjection);
			Vector3 screen = new Vector3((clip.X + 1) / 2 * 640, (1 - clip.Y) / 2 * 480, clip.Z);
			Near(target, Vector3.Unproject(screen, viewport, projection, view, Matrix.Identity));
			// The centre of the screen at depth 0 is the point on the near plane straight ahead.
			Near(eye + forward * 0.5f, Vector3.Unproject(new Vector3(320, 240, 0), viewport, projection, view, Matrix.Identity));

			Matrix ortho = Matrix.OrthoLH(20, 10, 1, 11);
			Near(new Vector3(1, -1, 0.5f), Vector3.TransformCoordinate(new Vector3(10, -5, 6), ortho));
		}

		[Fact]
		public void QuaternionsRotateLikeTheirMatricesAndCompose()
		{
			Quaternion turn = Quaternion.RotationAxis(new Vector3(0, 2, 0), (float)Math.PI / 2);
			Near(Matrix.RotationY((float)Math.PI / 2), Matrix.RotationQuaternion(turn));

			Quaternion a = Quaternion.RotationAxis(new Vector3(1, 0, 0), 0.4f);
			Quaternion b = Quaternion.RotationAxis(new Vector3(0.2f, 1, -0.5f), 1.3f);
			Near(Matrix.RotationQuaternion(a) * Matrix.RotationQuaternion(b), Matrix.RotationQuaternion(a * b));
			Near(Matrix.RotationZ(0.3f) * Matrix.RotationX(-0.7f) * Matrix.RotationY(2.1f),
				Matrix.RotationQuaternion(Quaternion.RotationYawPitchRoll(2.1f, -0.7f, 0.3f)));

			Quaternion back = Quaternion.RotationMatrix(Matrix.RotationQuaternion(b));
			Near(Matrix.RotationQuaternion(b), Matrix.RotationQuaternion(back));

			Quaternion half = Quaternion.Slerp(Quaternion.Identity, turn, 0.5f);
			Near(Matrix.RotationY((float)Math.PI / 4), Matrix.RotationQuaternion(half));

			// BaltieSpace reads a figure's direction back as axis and angle.
			Vector3 axis = Vector3.Empty;
			float angle = 0;
			Quaternion.ToAxisAngle(Quaternion.RotationAxis(new Vector3(0, -1, 0), 1.5f), ref axis, ref angle);
			Near(new Vector3(0, -1, 0), axis);
			Near(1.5f, angle);
		}

		[Fact]
		public void VectorsNormalizeCrossAndProject()
		{
			Vector3 v = new Vector3(3, 0, 4);
			Near(5, v.Length());
			v.Normalize();
			Near(new Vector3(0.6f, 0, 0.8f), v);
			Near(new Vector3(0, 0, 1), Vector3.Cross(new Vector3(1, 0, 0), new Vector3(0, 1, 0)));
			Near(new Vector3(0, 0, 0), Vector3.Normalize(Vector3.Empty));

			Matrix projective = Matrix.Identity;
			projective.M34 = 1;
			projective.M44 = 0;
			Near(new Vector3(0.5f, 1, 1), Vector3.TransformCoordinate(new Vector3(1, 2, 2), projective));
			Near(new Vector3(1, 1, 0), Vector3.BaryCentric(new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 2, 0), 0.5f, 0.5f));
			Near(new Vector3(4, 0, 0), Vector3.Hermite(new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(4, 0, 0), new Vector3(1, 0, 0), 1));
		}

		[Fact]
		public void PlanesThroughPointsAndFrustumPlanesGiveSignedDistances()
		{
			Vector3 p1 = new Vector3(0, 2, 0), p2 = new Vector3(0, 2, 1), p3 = new Vector3(1, 2, 0);
			Vector3 n = Vector3.Cross(p2 - p1, p3 - p1);
			Plane plane = new Plane();
			plane.A = n.X * 7;
			plane.B = n.Y * 7;
			plane.C = n.Z * 7;
			plane.D = -Vector3.Dot(n, p1) * 7;
			plane = Plane.Normalize(plane);
			Near(3, plane.Dot(new Vector4(5, 5, -2, 1)));
			Near(-2, plane.Dot(new Vector4(0, 0, 9, 1)));

			// XCamera's near and far planes from the projection: inside points are on the positive side.
			Matrix vp = Matrix.PerspectiveFovLH(1, 1, 1, 50);
			Plane near = new Plane();
			near.A = vp.M13; near.B = vp.M23; near.C = vp.M33; near.D = vp.M43;
			Plane far = new Plane();
			far.A = vp.M14 - vp.M13; far.B = vp.M24 - vp.M23; far.C = vp.M34 - vp.M33; far.D = vp.M44 - vp.M43;
			near = Plane.Normalize(near);
			far = Plane.Normalize(far);
			Near(4, near.Dot(new Vector4(0, 0, 5, 1)));
			Near(45, far.Dot(new Vector4(0, 0, 5, 1)));
			Assert.True(far.Dot(new Vector4(0, 0, 60, 1)) < 0);
		}

		[Fact]
		public unsafe void RaysHitTheNearestFaceOfAMeshBuiltThroughItsBuffers()
		{
			// Two unit quads facing the origin, at z = 5 and z = 8, written through the locked streams.
			using (Mesh mesh = new Mesh(4, 8, MeshFlags.Managed, CustomVertex.PositionNormal.Format, null))
			{
				using (GraphicsStream vertices = mesh.LockVertexBuffer(LockFlags.None))
				{
					Assert.Equal(8 * sizeof(CustomVertex.PositionNormal), vertices.Length);
					CustomVertex.PositionNormal* v = (CustomVertex.PositionNormal*)vertices.InternalDataPointer;
					float[] zs = { 5, 8 };
					for (int q = 0; q < 2; q++)
						for (int c = 0; c < 4; c++)
						{
							v[q * 4 + c].X = c == 1 || c == 2 ? 1 : -1;
							v[q * 4 + c].Y = c >= 2 ? 1 : -1;
							v[q * 4 + c].Z = zs[q];
						}
				}
				mesh.UnlockVertexBuffer();
				using (GraphicsStream indices = mesh.LockIndexBuffer(LockFlags.None))
				{
					short[] faces = { 0, 2, 1, 0, 3, 2, 4, 6, 5, 4, 7, 6 };
					foreach (short i in faces)
						indices.Write(BitConverter.GetBytes(i), 0, 2);
					Assert.Equal(indices.Length, indices.Position);
				}
				mesh.UnlockIndexBuffer();

				Vector3 origin = new Vector3(0.5f, -0.25f, 0);
				IntersectInformation hit;
				Assert.True(mesh.Intersect(origin, new Vector3(0, 0, 2), out hit));
				Near(2.5f, hit.Dist);
				Assert.True(hit.FaceIndex < 2);
				int f = hit.FaceIndex * 3;
				short[] corners = { 0, 2, 1, 0, 3, 2 };
				Vector3 c0 = Corner(corners[f]), c1 = Corner(corners[f + 1]), c2 = Corner(corners[f + 2]);
				Near(new Vector3(0.5f, -0.25f, 5), Vector3.BaryCentric(c0, c1, c2, hit.U, hit.V));

				IntersectInformation[] all;
				Assert.True(mesh.Intersect(origin, new Vector3(0, 0, 1), out all));
				Assert.Equal(2, all.Length);
				Assert.False(mesh.Intersect(origin, new Vector3(0, 0, -1), out hit));
				Assert.False(mesh.Intersect(new Vector3(3, 0, 0), new Vector3(0, 0, 1), out hit));
				// From behind, the nearer face is the far quad's back.
				Assert.True(mesh.Intersect(new Vector3(0, 0, 10), new Vector3(0, 0, -1), out hit));
				Near(2, hit.Dist);

				mesh.ComputeNormals();
				using (GraphicsStream vertices = mesh.LockVertexBuffer(LockFlags.ReadOnly))
					Near(new Vector3(0, 0, -1), new Vector3(((CustomVertex.PositionNormal*)vertices.InternalDataPointer)[5].Nx,
						((CustomVertex.PositionNormal*)vertices.InternalDataPointer)[5].Ny, ((CustomVertex.PositionNormal*)vertices.InternalDataPointer)[5].Nz));
			}
		}

		[Fact]
		public void TextXFilesLoadAsOneMeshPlacedByTheirFrames()
		{
			// The runtime's models are X files: a textured quad in a frame moved 10 along x, and a
			// triangle in a child frame without materials (drawn white).
			string x = "xof 0303txt 0032\n"
				+ "Material Red { 1.0;0.0;0.0;1.0;; 5.0; 1.0;1.0;1.0;; 0.0;0.0;0.0;; TextureFilename { \"red.png\"; } }\n"
				+ "Frame Root {\n FrameTransformMatrix { 1,0,0,0, 0,1,0,0, 0,0,1,0, 10,0,0,1;; }\n"
				+ " Mesh Quad { 4; -1;-1;0;, 1;-1;0;, 1;1;0;, -1;1;0;; 1; 4;0,1,2,3;;\n"
				+ "  MeshTextureCoords { 4; 0;1;, 1;1;, 1;0;, 0;0;; }\n  MeshMaterialList { 1; 1; 0;; {Red} } }\n"
				+ " Frame Child { Mesh { 3; 0;0;5;, 1;0;5;, 0;1;5;; 1; 3;0,1,2;; } }\n}\n";
			GraphicsStream adjacency;
			ExtendedMaterial[] materials;
			using (Mesh mesh = Mesh.FromStream(new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes(x)), MeshFlags.Managed, null, out adjacency, out materials))
			{
				Assert.Equal(3, mesh.NumberFaces);
				Assert.Equal(VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1, mesh.VertexFormat);
				Assert.Equal(2, materials.Length);
				Assert.Equal("red.png", materials[0].TextureFilename);
				Assert.Equal(0f, materials[0].Material3D.DiffuseColor.Green);
				Assert.Equal(1f, materials[1].Material3D.DiffuseColor.Green);
				AttributeRange[] table = mesh.GetAttributeTable();
				Assert.Equal(2, table.Length);
				Assert.Equal(2, table[0].FaceCount);
				Assert.Equal(1, table[1].AttributeId);

				IntersectInformation hit;
				Assert.True(mesh.Intersect(new Vector3(10.5f, 0.5f, -3), new Vector3(0, 0, 1), out hit));
				Near(3, hit.Dist);
				Assert.True(mesh.Intersect(new Vector3(10.2f, 0.2f, 8), new Vector3(0, 0, -1), out hit));
				Assert.Equal(2, hit.FaceIndex);
				// The two triangles of the quad share their diagonal.
				Assert.Equal(12 * 3, adjacency.Length);
				byte[] data = new byte[adjacency.Length];
				adjacency.Read(data, 0, data.Length);
				Assert.Contains(1, new[] { BitConverter.ToInt32(data, 0), BitConverter.ToInt32(data, 4), BitConverter.ToInt32(data, 8) });
			}
		}

		static Vector3 Corner(int c)
		{
			return new Vector3(c == 1 || c == 2 ? 1 : -1, c >= 2 ? 1 : -1, 5);
		}
	}
}
