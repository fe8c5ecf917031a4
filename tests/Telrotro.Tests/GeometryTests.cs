/*
 * Checks the game's small maths helpers against hand-worked numbers: roots, a quaternion rebuilt
 * from a matrix, a sliding average, line intersection, angle wrapping, sorting hits, and merging
 * meshes. The tests share no state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Telrotro.Tests {
	// The game's own maths helpers, through the engine stand-in.
	public class GeometryTests : EngineTest {
		[Fact]
		public void QuadraticGivesBothRootsAndLinearFallback() {
			float[] x = new float[2];
			// x² − 3x + 2 = (x − 1)(x − 2), so the two roots come out in ascending order as 1 and
			// 2. x² + 1 has no real root.
			Assert.Equal(2, Roots.Quadratic(1f, -3f, 2f, x));
			Assert.Equal(1f, x[0], 4); Assert.Equal(2f, x[1], 4);
			Assert.Equal(0, Roots.Quadratic(1f, 0f, 1f, x));
			// With a = 0 the equation falls back to 2x − 4 = 0, which has the single root 2.
			Assert.Equal(1, Roots.Quadratic(0f, 2f, -4f, x));
			Assert.Equal(2f, x[0], 4);
		}

		[Fact]
		public void QuatFromMatrixMatchesTheRotation() {
			Quaternion q = Quaternion.Euler(30f, 200f, -45f);
			Quaternion r = Quat.Create(Matrix4x4.TRS(Vector3.zero, q, Vector3.one));
			Assert.True(Quaternion.Angle(q, r) < 0.1f);
			Assert.True(Vector3.Distance(q * Vector3.forward, Quat.GetAxis(q, 2)) < 1e-4f);
		}

		[Fact]
		public void AverageCountsOnlyTheSamplesSeenThenSlides() {
			AveragedFloat avg = new AveragedFloat(2);
			avg.AddSample(2f); avg.AddSample(4f);
			Assert.Equal(3f, avg.Value);
			// With a window of 2, the samples 2 and 4 average to 3. Adding 10 drops the 2, giving
			// (4 + 10) / 2 = 7.
			avg.AddSample(10f);
			Assert.Equal(7f, avg.Value);
			Assert.Equal(0.5f, new BellFunction(0f, 1f, 3f).Value(2f), 4);
		}

		[Fact]
		public void BookLinesIntersectAndParallelsMiss() {
			bool hit = false;
			Vector3 p = BookHelper.LineIntersection(new Vector3(0, 0), new Vector3(2, 2), new Vector3(0, 2), new Vector3(2, 0), ref hit);
			Assert.True(hit);
			Assert.Equal(new Vector3(1, 1, 0), p);
			// hit is still true from the first call, so a false here shows the call itself clears
			// it for the two parallel horizontal segments at y 0 and y 1.
			BookHelper.LineIntersection(Vector3.zero, Vector3.right, Vector3.up, Vector3.up + Vector3.right, ref hit);
			Assert.False(hit);
			Assert.Equal(0.5f, BookHelper.AngleClip(Mathf.PI * 2f + 0.5f), 4);
		}

		[Fact]
		public void HitsSortNearestFirst() {
			GameObject go = new GameObject("box");
			go.AddComponent<BoxCollider>();
			go.transform.position = new Vector3(0, 0, 5);
			List<RaycastHit> hits = new List<RaycastHit>();
			RaycastHit hit;
			foreach (float z in new[] { -10f, 0f }) {
				Assert.True(go.GetComponent<Collider>().Raycast(new Ray(new Vector3(0, 0, z), Vector3.forward), out hit, 100f));
				hits.Add(hit);
			}
			// The box's near face is at z 4.5, so the two rays hit at 14.5 and 4.5. They are added
			// farthest first, and the sort puts 4.5 first.
			hits.Sort(CollisionUtils.CompareHits);
			Assert.Equal(4.5f, hits[0].distance, 3);
		}

		[Fact]
		public void MeshCombinerAppendsAttachmentsOnAwake() {
			GameObject bone = new GameObject("bone");
			Mesh body = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, triangles = new[] { 0, 1, 2 } };
			Mesh hat = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.left }, triangles = new[] { 0, 1, 2 } };
			GameObject hatObject = new GameObject("hat");
			SkinnedMeshRenderer hatSkin = hatObject.AddComponent<SkinnedMeshRenderer>();
			hatSkin.sharedMesh = hat; hatSkin.bones = new[] { bone.transform };

			GameObject figure = new GameObject("figure");
			// The figure is inactive while it is set up, so its Awake, and with it the combining,
			// runs only on SetActive(true), after the mesh, bones and attachment are in place.
			figure.SetActive(false);
			SkinnedMeshRenderer skin = figure.AddComponent<SkinnedMeshRenderer>();
			skin.sharedMesh = body; skin.bones = new[] { bone.transform };
			figure.AddComponent<MeshCombiner>().m_Attachements = new[] { new MeshCombiner.Attachement { m_Mesh = hatSkin } };
			figure.SetActive(true);

			Assert.Equal(6, skin.sharedMesh.vertices.Length);
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, skin.sharedMesh.triangles);
			// The hat's three vertices follow the body's, and its indices are shifted by 3. The
			// original body mesh still has 3 vertices, so the result is a new mesh, not an edit of
			// the shared one.
			Assert.Equal(3, body.vertices.Length);
		}
	}
}
