/*
 * At Awake, merges the geometry of the attached skinned meshes into this object's skinned mesh so
 * they deform with its skeleton. Attach first copies the shared mesh, then AttachMeshes appends
 * each attachment's vertex streams and triangles. Bone indices are rewritten by looking up each
 * bone's name in this object's renderer through FindBoneIndex. The result is a single submesh.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Utils/MeshCombiner")]
public class MeshCombiner : MonoBehaviour {
	[System.Serializable]
	public class Attachement {
		public SkinnedMeshRenderer m_Mesh;
	}

	public Attachement[] m_Attachements;

	void Awake () {
		Attach();
	}

	void Attach () {
		SkinnedMeshRenderer skin = GetComponent<SkinnedMeshRenderer>();
		if (skin && skin.sharedMesh && m_Attachements.Length > 0) {
			// The mesh is instantiated before editing, so the appended geometry goes into a copy
			// and the asset the renderer was sharing stays unchanged.
			skin.sharedMesh = (Mesh)Instantiate(skin.sharedMesh);
			AttachMeshes(skin.sharedMesh, m_Attachements);
		}
	}

	/// <summary>
	/// Linear search by name over this renderer's bones; returns -1 when no bone has that name.
	/// </summary>
	int FindBoneIndex (string boneId) {
		SkinnedMeshRenderer skin = GetComponent<SkinnedMeshRenderer>();
		if (skin != null) {
			for (int i = 0; i < skin.bones.Length; i++) {
				if (skin.bones[i].name == boneId) {
					return i;
				}
			}
		}
		
		return -1;
	}

	void AttachMeshes (Mesh mesh, Attachement[] attachements) {
		Vector3[] vertices = mesh.vertices;
		Vector3[] normals = mesh.normals;
		BoneWeight[] boneWeights = mesh.boneWeights;
		Color32[] colors = mesh.colors32;
		Vector4[] tangents = mesh.tangents;
		Vector2[] uv = mesh.uv;
		Vector2[] uv2 = mesh.uv2;
		int[] triangles = mesh.triangles;

		List<Vector3> verts = new List<Vector3>(vertices);
		List<Vector3> normals2 = new List<Vector3>(normals);
		List<BoneWeight> bones = new List<BoneWeight>(boneWeights);
		List<Color32> colors2 = new List<Color32>(colors);
		List<Vector4> tangents2 = new List<Vector4>(tangents);
		List<Vector2> uv3 = new List<Vector2>(uv);
		List<Vector2> uv4 = new List<Vector2>(uv2);
		List<int> triangles2 = new List<int>(triangles);

		foreach (Attachement attach in attachements) {
			SkinnedMeshRenderer attachedSkinMesh = attach.m_Mesh;
			if (attachedSkinMesh != null) {
				Mesh attachedMesh = attach.m_Mesh.sharedMesh;
				Vector3[] vertices2 = attachedMesh.vertices;
				Vector3[] normals3 = attachedMesh.normals;
				BoneWeight[] boneWeights2 = attachedMesh.boneWeights;
				Color32[] colors3 = attachedMesh.colors32;
				Vector4[] tangents3 = attachedMesh.tangents;
				Vector2[] uv5 = attachedMesh.uv;
				Vector2[] uv6 = attachedMesh.uv2;
				int[] triangles3 = attachedMesh.triangles;

				// The attachment's triangle indices refer to its own vertices, so they are shifted
				// by the vertex count already gathered. With a parent of 500 vertices, attachment
				// index 3 becomes 503.
				int offset = verts.Count;

				// Maps each attachment bone slot to the parent slot whose bone has the same name,
				// since the two renderers order their bone arrays independently.
				int[] remapBoneIndices = new int[attachedSkinMesh.bones.Length];
				for (int b = 0; b < remapBoneIndices.Length; b++) {
					int boneIndex = FindBoneIndex(attachedSkinMesh.bones[b].name);
					remapBoneIndices[b] = boneIndex;
					if (boneIndex < 0) {
						Debug.LogError("Bone " + attachedSkinMesh.bones[b].name + " not found in parent mesh");
					}
				}

				// Each of the four influences is rewritten through the map. An influence on a
				// missing bone is pointed at bone 0 with weight 0, so it contributes nothing.
				for (int w = 0; w < boneWeights2.Length; w++) {
					int boneIndex = remapBoneIndices[boneWeights2[w].boneIndex0];
					boneWeights2[w].boneIndex0 = boneIndex;
					if (boneIndex < 0) {
						boneWeights2[w].boneIndex0 = 0;
						boneWeights2[w].weight0 = 0.0f;
					}
					boneIndex = remapBoneIndices[boneWeights2[w].boneIndex1];
					boneWeights2[w].boneIndex1 = boneIndex;
					if (boneIndex < 0) {
						boneWeights2[w].boneIndex1 = 0;
						boneWeights2[w].weight1 = 0.0f;
					}
					boneIndex = remapBoneIndices[boneWeights2[w].boneIndex2];
					boneWeights2[w].boneIndex2 = boneIndex;
					if (boneIndex < 0) {
						boneWeights2[w].boneIndex2 = 0;
						boneWeights2[w].weight2 = 0.0f;
					}
					boneIndex = remapBoneIndices[boneWeights2[w].boneIndex3];
					boneWeights2[w].boneIndex3 = boneIndex;
					if (boneIndex < 0) {
						boneWeights2[w].boneIndex3 = 0;
						boneWeights2[w].weight3 = 0.0f;
					}
				}

				verts.AddRange(vertices2);
				normals2.AddRange(normals3);
				bones.AddRange(boneWeights2);
				colors2.AddRange(colors3);
				tangents2.AddRange(tangents3);
				uv3.AddRange(uv5);
				uv4.AddRange(uv6);
				foreach (int tri in triangles3) {
					triangles2.Add(tri + offset);
				}
			}
		}

		// Vertices are assigned first so that the other streams and the indices are checked
		// against the new, larger vertex count.
		mesh.vertices = verts.ToArray();
		mesh.normals = normals2.ToArray();
		mesh.boneWeights = bones.ToArray();
		mesh.colors32 = colors2.ToArray();
		mesh.tangents = tangents2.ToArray();
		mesh.uv = uv3.ToArray();
		mesh.uv2 = uv4.ToArray();
		// All triangles, the parent's and the attachments', go into submesh 0, and the submesh
		// count is then set to 1.
		mesh.SetIndices(triangles2.ToArray(), MeshTopology.Triangles, 0);
		mesh.subMeshCount = 1;
	}
}
