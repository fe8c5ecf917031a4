/*
 * Static helpers for parts, products, camera framing and materials. The Check* and CountParts
 * methods test a Group against lists of Part or MultiPart objects, skipping null entries. Products
 * are classified as Model or ProductDlc, collected from a hierarchy, wrapped in new DLC
 * containers, or loaded as prefabs from the Tutorial and BuiltInProducts Resources folders.
 * OptimizeMaterials drives material merging: for each renderer slot it calls
 * GetIdenticalMaterials, which relies on CompareMaterials and its per-shader comparers, then puts
 * one shared instanced copy into every matching slot. The name suffix constants tie instancing,
 * light-map skipping and already-merged detection together.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

////////////////////////////////////////////////////////////////////////////////////////////////

public class TelrotroUtils
{
    ////////////////////////////////////////////////////////////////////////////////////////////
    ////////////////////////////////////// HELPER STRUCTS //////////////////////////////////////

    public struct RendererMaterialPair
    {
        /// <summary>
        /// Addresses one material slot: rendererIndex indexes the renderer array scanned by
        /// OptimizeMaterials, and materialIndex indexes that renderer's sharedMaterials array.
        /// </summary>
        public int rendererIndex;
        public int materialIndex;

        public RendererMaterialPair(int ri, int mi)
        {
            rendererIndex = ri;
            materialIndex = mi;
        }
    }

    ////////////////////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////// HELPER VARS ////////////////////////////////////////

    public 	const string materialInstanceSuffix = " (Instance)";
    /// <summary>
    /// OptimizeMaterials skips any slot whose material name contains this text, and
    /// CompareMaterials rejects a second material containing it unless ignoreLM is set.
    /// </summary>
    public const string materialLightMapSuffix = "_LM";
    /// <summary>
    /// Appended to every merged material. Because CompareMaterials rejects a first material
    /// containing it unless ignoreOPT is set, a merged material is not merged again when the loop
    /// reaches its slot.
    /// </summary>
    public const string materialOptimizedSuffix = "_OPT";

    private static Dictionary<string, int> bit;

    ////////////////////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////// HELPER METHODS /////////////////////////////////////

#region PART UTILS

    public static bool CheckRequiredParts(List<Part> requiredParts, Group group) {
        // Null or destroyed entries are skipped through Unity's object-to-bool conversion, so an
        // empty list or a list of only nulls returns true. The first live part missing from the
        // group returns false.
        for (int iPart = 0; iPart < requiredParts.Count; ++iPart) {
            if (requiredParts[iPart] && group.Contains(requiredParts[iPart]) == false) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// With atLeastOne true, each live MultiPart is tested as a whole through Group.Contains on the
    /// MultiPart. With it false, every live Part inside every MultiPart must be in the group. For
    /// example, with MultiPart M holding parts A and B and a group holding only A, false returns
    /// false at B, while true gives whatever Group.Contains(M) decides. An empty list returns true.
    /// </summary>
    public static bool CheckRequiredMultiParts(List<MultiPart> requiredMultiParts, Group group, bool atLeastOne) {
        for (int iPart = 0; iPart < requiredMultiParts.Count; ++iPart) {
            if (atLeastOne) {
                if (requiredMultiParts[iPart] && group.Contains(requiredMultiParts[iPart]) == false) {
                    return false;
                }
            } else if (requiredMultiParts[iPart]) {
                for (int iRequiredPart = 0; iRequiredPart < requiredMultiParts[iPart].parts.Count; ++iRequiredPart) {
                    if (requiredMultiParts[iPart].parts[iRequiredPart] && group.Contains(requiredMultiParts[iPart].parts[iRequiredPart]) == false) {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The reverse of CheckRequiredParts: it returns true as soon as one live listed part is in the
    /// group, and false for an empty list or when none is present.
    /// </summary>
    public static bool CheckGroupForRequiredPart(List<Part> requiredParts, Group group) {
        for (int iPart = 0; iPart < requiredParts.Count; ++iPart) {
            if (requiredParts[iPart] && group.Contains(requiredParts[iPart])) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks inside each live MultiPart and returns true on the first of its live parts found in
    /// the group. Null MultiParts are skipped, and an empty list returns false.
    /// </summary>
    public static bool CheckGroupForRequiredMultiPart(List<MultiPart> requiredMultiParts, Group group) {
        for (int iMultiPart = 0; iMultiPart < requiredMultiParts.Count; ++iMultiPart) {
            if (!requiredMultiParts[iMultiPart]) {
                continue;
            }
            for (int iPart = 0; iPart < requiredMultiParts[iMultiPart].parts.Count; ++iPart) {
                if (requiredMultiParts[iMultiPart].parts[iPart] && group.Contains(requiredMultiParts[iMultiPart].parts[iPart])) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same test as the atLeastOne branch of the three-argument overload: each live MultiPart must
    /// be contained in the group as a whole.
    /// </summary>
    public static bool CheckRequiredMultiParts(List<MultiPart> requiredMultiParts, Group group) {
        for (int iPart = 0; iPart < requiredMultiParts.Count; ++iPart) {
            if (requiredMultiParts[iPart] && group.Contains(requiredMultiParts[iPart]) == false) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True as soon as any live banned part is in the group; an empty list or a list of nulls gives
    /// false.
    /// </summary>
    public static bool CheckBannedParts(List<Part> bannedParts, Group group) {
        for (int iPart = 0; iPart < bannedParts.Count; ++iPart) {
            if (bannedParts[iPart] && group.Contains(bannedParts[iPart])) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// MultiPart form of CheckBannedParts, testing each live MultiPart as a whole with
    /// Group.Contains.
    /// </summary>
    public static bool CheckBannedMultiParts(List<MultiPart> bannedMultiParts, Group group) {
        for (int iPart = 0; iPart < bannedMultiParts.Count; ++iPart) {
            if (bannedMultiParts[iPart] && group.Contains(bannedMultiParts[iPart])) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Duplicates in the list are counted each time, so [A, A, null] with A in the group gives 2.
    /// </summary>
    public static int CountParts(List<Part> parts, Group group) {
        int count = 0;
        for (int iPart = 0; iPart < parts.Count; ++iPart) {
            if (parts[iPart] && group.Contains(parts[iPart])) {
                count++;
            }
        }

        return count;
    }

#endregion

    ////////////////////////////////////////////////////////////////////////////////////////////

    public static void DestroyOtherPartsInHierarchy(Part part) {
        // Only direct children of the part's own GameObject are visited, from last to first.
        Transform root = part.gameObject.transform;
        for (int iChild = root.childCount - 1; iChild >= 0; --iChild) {

            // If child is a sub-part, we don't want to destroy it
            if (part.SubParts.Find(subPart => subPart.gameObject == root.GetChild(iChild).gameObject) != null) {
                // For a child that is the GameObject of one of the part's sub-parts, only
                // GameObjects in that child's subtree that carry a Part component are destroyed,
                // inactive ones included. The rest of the subtree stays. Children listed in
                // part.bones are never touched, nor is anything under them.
                Part[] parts = root.GetChild(iChild).GetComponentsInChildren<Part>(true);
                for (int iPart = parts.Length - 1; iPart >= 0; --iPart) {
                    Object.Destroy(parts[iPart].gameObject);
                }
            } else if (part.bones.Contains(root.GetChild(iChild)) == false) {
                // A non-bone child without its own Part component keeps its GameObject, losing
                // only the Part-bearing objects below it. A child that carries a Part is destroyed
                // whole, along with all its descendants.
                Part p = root.GetChild(iChild).GetComponent<Part>();
                if (p == null) {
                    Part[] parts = root.GetChild(iChild).GetComponentsInChildren<Part>(true);
                    for (int iPart = parts.Length - 1; iPart >= 0; --iPart) {
                        Object.Destroy(parts[iPart].gameObject);
                    }
                } else {
                    Object.Destroy(root.GetChild(iChild).gameObject);
                }
            }
        }
    }

    ////////////////////////////////////////////////////////////////////////////////////////////
    ////////////////////////////////////////// MODEL BASE //////////////////////////////////////

    public static E_ModelNature GetModelNature(ProductBase modelBase) {
        // Null maps to Unknown, a Model to CookedIn and a ProductDlc to Downloadable. Any other
        // ProductBase subtype also falls through to Unknown.
        if (modelBase == null) {
            return E_ModelNature.Unknown;
        } else if (modelBase is Model) {
            return E_ModelNature.CookedIn;
        } else if (modelBase is ProductDlc) {
            return E_ModelNature.Downloadable;
        }

        return E_ModelNature.Unknown;
    }

    /// <summary>
    /// A cooked-in product is itself the Model, while a downloadable one yields whatever its model
    /// field holds. Null and Unknown give null.
    /// </summary>
    public static Model GetModel(ProductBase modelBase) {
        switch (GetModelNature(modelBase)) {
            case E_ModelNature.CookedIn: {
                return modelBase as Model;
            }
            case E_ModelNature.Downloadable: {
                return (modelBase as ProductDlc).model;
            }
        }

        return null;
    }

    /// <summary>
    /// Searches root and all descendants, inactive ones included. Models come first in the result,
    /// then ProductDlc components, and other ProductBase subtypes are not collected. Capacity is
    /// set to the exact total before both AddRange calls.
    /// </summary>
    public static List<ProductBase> GetAvailableModels(Transform root) {
        List<ProductBase> availableModels = new List<ProductBase>();

        ProductBase[] models = root.GetComponentsInChildren<Model>(true);
        ProductBase[] productsDlc = root.GetComponentsInChildren<ProductDlc>(true);

        availableModels.Capacity = models.Length + productsDlc.Length;
        availableModels.AddRange(models);
        availableModels.AddRange(productsDlc);

        return availableModels;
    }

    /// <summary>
    /// Returns true on the first Downloadable entry, and false for an empty list.
    /// </summary>
    public static bool HasDownloadableModel(List<ProductBase> models) {
        for (int iModel = 0; iModel < models.Count; ++iModel) {
            if (TelrotroUtils.GetModelNature(models[iModel]) == E_ModelNature.Downloadable) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a new GameObject named after MainAssetName plus "_DLC" with a ProductDlc already
    /// attached, and hands it the ProductInfo.
    /// </summary>
    public static ProductDlc CreateProductDlc(Transform parent, ProductInfo productInfo) {
        GameObject productDlcContainer = new GameObject(productInfo.MainAssetName + "_DLC", typeof(ProductDlc));
        // Assigning transform.parent keeps the object's world position, rotation and scale.
        productDlcContainer.transform.parent = parent;

        ProductDlc productDlcComponent = productDlcContainer.GetComponent<ProductDlc>();
        productDlcComponent.SetProductInfo(productInfo);

        // Built-in and tutorial packages take the product's own Version as cached version, so
        // cached and current always agree. Every other product reads its cached version from
        // GameSave by ProductId.
        if (IsBuiltInProduct(productInfo) == false && IsTutorialModel(productInfo) == false) {
            productDlcComponent.dlcPackage.cachedVersion = GameSave.GetProductCachedVersion(productInfo.ProductId);
        } else {
            productDlcComponent.dlcPackage.cachedVersion = productInfo.Version; // no version checks for these packages
        }

        return productDlcComponent;
    }

    ////////////////////////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////// TUTORIAL MODELS //////////////////////////////////////

    public static Model LoadTutorialModel() {
        // Dereferences Tutorial.Instance without a null check, unlike IsTutorialModel, so a
        // Tutorial instance must exist first. The prefab is looked up under the Tutorial Resources
        // folder by startModel.
        return Resources.Load<Model>("Tutorial/" + Tutorial.Instance.startModel);
    }

    /// <summary>
    /// False when no Tutorial instance exists. The match is by PackageName, while IsBuiltInProduct
    /// matches by MainAssetName.
    /// </summary>
    public static bool IsTutorialModel(ProductInfo productInfo) {
        return Tutorial.Instance != null && productInfo.PackageName == Tutorial.Instance.startModel;
    }

    ////////////////////////////////////////////////////////////////////////////////////////////
    ////////////////////////////////////// BUILT IN MODELS /////////////////////////////////////

    public static Model LoadBuiltInModel(string modelPrefabName) {
        // Resources.Load returns null when no Model prefab with that name exists under
        // BuiltInProducts.
        return Resources.Load<Model>("BuiltInProducts/" + modelPrefabName);
    }

    /// <summary>
    /// Returns null when the prefab is missing, is not a GameObject, or has no ProductBase
    /// component; otherwise returns that component's ProductInfo.
    /// </summary>
    public static ProductInfo LoadBuiltInProduct(string productPrefabName) {
        GameObject productGameObject = Resources.Load("BuiltInProducts/" + productPrefabName) as GameObject;
        if (productGameObject == null) {
            return null;
        }
        ProductBase product = productGameObject.GetComponent<ProductBase>();
        if (product == null) {
            return null;
        }

        return product.ProductInfo;
    }

    /// <summary>
    /// False when no BuiltInProducts instance exists; otherwise the product is looked up by its
    /// MainAssetName.
    /// </summary>
    public static bool IsBuiltInProduct(ProductInfo productInfo) {
        return BuiltInProducts.Instance != null && BuiltInProducts.Instance.ContainsModel(productInfo.MainAssetName);
    }

    ////////////////////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////// MISC METHODS ///////////////////////////////////////

    public static void SetStyleColor(GUIStyle style, Color color) {
        // Only the normal, hover and active states are recoloured; other GUIStyle states keep
        // their text colours.
        style.normal.textColor = color;
        style.hover.textColor = color;
        style.active.textColor = color;
    }

    /// <summary>
    /// Returns a null reference typed as T.
    /// </summary>
    public static T CreateNull<T>() where T : UnityEngine.Object {
        return (T)(System.Object)null;
    }

    /// <summary>
    /// An extension with all sizes zero is ignored, so a default Bounds at the origin never drags
    /// original toward (0,0,0). Example: original min (-1,-1,-1) max (1,1,1) with extension min
    /// (2,0,0) max (3,1,1) becomes min (-1,-1,-1) max (3,1,1).
    /// </summary>
    public static void ExtendBounds(ref Bounds original, Bounds extension) {
        if (extension.size.sqrMagnitude == 0f) {
            return;
        }

        original.Encapsulate(extension.min);
        original.Encapsulate(extension.max);
    }

    /// <summary>
    /// Lerps toward zero by fraction t while |from| exceeds minValue, otherwise snaps to exactly 0.
    /// With from 0.01 and t 0.5 the result is 0.005; with from 0.0008 it is 0.
    /// </summary>
    public static float LerpToZero(float from, float t, float minValue = 0.001f) {
        if (Mathf.Abs(from) > minValue) {
            return Mathf.Lerp(from, 0f, t);
        }

        return 0f;
    }

    ////////////////////////////////////////////////////////////////////////////////////////////

    public static float GetDistanceToFit(float fov, float height) {
        float halfHeight = height * 0.5f;
        float halfFov = fov * 0.5f * Mathf.Deg2Rad;

        // Half the height times cos/sin of half the angle (fov in degrees), which equals
        // halfHeight / tan(halfFov). With fov 90 and height 2: halfHeight 1, tan 45° = 1, so
        // distance 1.
        float distance = halfHeight / Mathf.Sin(halfFov) * Mathf.Cos(halfFov);

        return distance;
    }

    /// <summary>
    /// Inverse of GetDistanceToFit: sin/cos reduces to tan, so height = 2 · distance · tan(fov/2).
    /// With fov 90 and distance 1 this gives 2.
    /// </summary>
    public static float GetHeightAtDistance(float fov, float distance) {
        float halfFov = fov * 0.5f * Mathf.Deg2Rad;

        float height = Mathf.Sin(halfFov) * (distance / Mathf.Cos(halfFov)) * 2f;
        return height;
    }

    /// <summary>
    /// (0.5, 0.5) scaled by the full frustum height gives half-height on both axes, then x is
    /// widened by aspect; z stays 0. With fov 90, distance 1 and aspect 2: height 2, then (1, 1),
    /// then (2, 1, 0).
    /// </summary>
    public static Vector3 PerspectiveCornerAtDistance(float fov, float aspect, float distance) {
        Vector3 corner = new Vector3(0.5f, 0.5f); // Bottom right normalized corner
        corner *= distance * Mathf.Tan(Mathf.Deg2Rad * fov * 0.5f) * 2f; // Calculate the normalized corner's location in world space
        corner.x *= aspect; // Account for the aspect ratio of the camera

        return corner;
    }

    /// <summary>
    /// maxX is treated as a full width: dividing by 2·aspect gives the half-height, and dividing
    /// that by tan(fov/2) gives the distance. With fov 90, aspect 2 and maxX 4 this gives 1,
    /// matching PerspectiveCornerAtDistance, whose x of 2 at distance 1 spans a width of 4.
    /// </summary>
    public static float PrespectiveDistanceToFitX(float fov, float aspect, float maxX) {
        maxX /= aspect * 2f;
        return maxX / Mathf.Tan(Mathf.Deg2Rad * fov * 0.5f);
    }

    /// <summary>
    /// MultiplyVector uses only the matrix's rotation and scale, without translation. Summing the
    /// absolute components of the three scaled axes gives the half-size of the axis-aligned box
    /// that encloses the transformed box. The center is returned unchanged, not transformed.
    /// Example: extents (1,2,0) under a 90° turn about z give axes (0,1,0) and (-2,0,0), so size
    /// (4,2,0).
    /// </summary>
    public static Bounds ComputeBoundsOfAABB(Bounds bounds, Matrix4x4 worldToLocal) {
        Vector3 xAxis = (bounds.extents.x * worldToLocal.MultiplyVector(Vector3.right));
        Vector3 yAxis = (bounds.extents.y * worldToLocal.MultiplyVector(Vector3.up));
        Vector3 zAxis = bounds.extents.z * worldToLocal.MultiplyVector(Vector3.forward);
        Vector3 center = bounds.center;
        Vector3 size3 = new Vector3(
            Mathf.Abs(xAxis.x) + Mathf.Abs(yAxis.x) + Mathf.Abs(zAxis.x),
            Mathf.Abs(xAxis.y) + Mathf.Abs(yAxis.y) + Mathf.Abs(zAxis.y),
            Mathf.Abs(xAxis.z) + Mathf.Abs(yAxis.z) + Mathf.Abs(zAxis.z));
        return new Bounds(center, size3 * 2f);
    }

    /// <summary>
    /// Sizes the box in camera space, centres it on the origin, and takes two corners that share
    /// max z, meaning one face of the box. Since Unity camera space looks down -z, that face is the
    /// one nearest the camera. cameraToWorldMatrix places the corners around the camera, and adding
    /// center minus camera position moves them around the bounds center before projecting. The
    /// depth from WorldToScreenPoint is dropped by the Vector2 outputs.
    /// </summary>
    public static void ComputeScreenSpaceBounds(Bounds bounds, Camera camera, out Vector2 min, out Vector2 max) {
        Bounds cameraAlignedBounds = TelrotroUtils.ComputeBoundsOfAABB(bounds, camera.worldToCameraMatrix);
        cameraAlignedBounds.center = Vector3.zero;

        Vector3 p1 = new Vector3(cameraAlignedBounds.min.x, cameraAlignedBounds.min.y, cameraAlignedBounds.max.z);
        Vector3 p2 = cameraAlignedBounds.max;

        Vector3 worldSpaceP1 = camera.cameraToWorldMatrix.MultiplyPoint3x4(p1);
        Vector3 worldSpaceP2 = camera.cameraToWorldMatrix.MultiplyPoint3x4(p2);

        Vector3 diff = bounds.center - camera.transform.position;

        worldSpaceP1 += diff;
        worldSpaceP2 += diff;

        min = camera.WorldToScreenPoint(worldSpaceP1);
        max = camera.WorldToScreenPoint(worldSpaceP2);
    }

    ////////////////////////////////////////////////////////////////////////////////////////////

    public static void SetIdentityLocalTransform(GameObject gameObject) {
        // Resets position, rotation and scale relative to the parent, so the object sits exactly
        // on its parent's pivot.
        Transform transform = gameObject.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    ////////////////////////////////////////////////////////////////////////////////////////////
    //////////////////////////////////////// OPTIMIZATION //////////////////////////////////////
	
    public static void OptimizeMaterials(GameObject root, List<Material> ignoredMaterials) {

        // Inactive renderers are included. Each slot is visited in turn, and slots changed by
        // earlier merges are visited later holding the merged material.
        Renderer[] renderers = root.GetComponentsInChildren<Renderer>(true);

        for (int iRenderer = 0; iRenderer < renderers.Length; ++iRenderer) {
            for (int iMaterial = 0; iMaterial < renderers[iRenderer].sharedMaterials.Length; ++iMaterial) {
                if (renderers[iRenderer].sharedMaterials[iMaterial].name.Contains(materialLightMapSuffix)) {
                    continue; // don't optimize if starting material is LM - we don't know how they were linked with TelrotroLit_LM_env_opt materials
                }

                if (ignoredMaterials != null && ignoredMaterials.Contains(renderers[iRenderer].sharedMaterials[iMaterial])) {
                    continue;
                }

                // Matches only come from other renderers, and a slot already holding the same
                // material object is never matched.
                var identicalMaterials = GetIdenticalMaterials(ref renderers, new RendererMaterialPair(iRenderer, iMaterial), ignoredMaterials);

                // Example: renderers R0[A], R1[B], R2[C], where A, B and C are distinct objects
                // with equal parameters. Slot (0,0) finds (1,0) and (2,0), and all three get one
                // copy named like "A (Instance)_OPT". When the loop reaches R1 and R2, that copy's
                // _OPT name makes CompareMaterials refuse, so nothing changes.
                if (identicalMaterials.Count > 0) {
                    var newMaterial = TelrotroUtils.InstantiateMaterial(renderers[iRenderer].sharedMaterials[iMaterial]);
                    newMaterial.name += materialOptimizedSuffix;

                    // The array is edited and assigned back, because changing elements of the
                    // array returned by sharedMaterials does not update the renderer. The same
                    // pattern is used for each matched slot below.
                    var newMaterials = renderers[iRenderer].sharedMaterials;
                    newMaterials[iMaterial] = newMaterial;
                    renderers[iRenderer].sharedMaterials = newMaterials;

                    for (int iRM = 0; iRM < identicalMaterials.Count; ++iRM) {
                        var copyMaterials = renderers[identicalMaterials[iRM].rendererIndex].sharedMaterials;
                        copyMaterials[identicalMaterials[iRM].materialIndex] = newMaterial;
                        renderers[identicalMaterials[iRM].rendererIndex].sharedMaterials = copyMaterials;
                    }
				}
            }
        }     
    }

    /// <summary>
    /// Compares the source slot against every slot of every other renderer, skipping ignored
    /// materials, with ignoreLM and ignoreOPT both false. The result may be empty.
    /// </summary>
    private static List<RendererMaterialPair> GetIdenticalMaterials(ref Renderer[] renderers, RendererMaterialPair mtl, List<Material> ignoredMaterials) {

        List<RendererMaterialPair> identicalMaterials = new List<RendererMaterialPair>();

        for(int iRenderer = 0; iRenderer < renderers.Length; ++iRenderer) {
            if (iRenderer == mtl.rendererIndex) {
                continue;
            }

            for (int iMaterial = 0; iMaterial < renderers[iRenderer].sharedMaterials.Length; ++iMaterial) {
                if (ignoredMaterials != null && ignoredMaterials.Contains(renderers[iRenderer].sharedMaterials[iMaterial])) {
                    continue;
                }

                bool match = TelrotroUtils.CompareMaterials(renderers[mtl.rendererIndex].sharedMaterials[mtl.materialIndex]
                                                       , renderers[iRenderer].sharedMaterials[iMaterial]
                                                       , false, false);

                if (match) {
                    identicalMaterials.Add(new RendererMaterialPair(iRenderer, iMaterial));
                }
			}
        }

        return identicalMaterials;
	}

    /// <summary>
    /// Unless exactMatch is set, each name is cut at the first " (Instance)", dropping everything
    /// after it. So "Paint (Instance)_OPT" equals "Paint", while exactMatch compares the full
    /// names.
    /// </summary>
    public static bool CompareMaterialsByName(Material mtl1, Material mtl2, bool exactMatch = false) {

        int mtl1InstanceIndex = exactMatch ? -1 : mtl1.name.IndexOf(materialInstanceSuffix);
        int mtl2InstanceIndex = exactMatch ? -1 : mtl2.name.IndexOf(materialInstanceSuffix);

        var mtl1Name = (mtl1InstanceIndex >= 0) ? mtl1.name.Substring(0, mtl1InstanceIndex) : mtl1.name;
        var mtl2Name = (mtl2InstanceIndex >= 0) ? mtl2.name.Substring(0, mtl2InstanceIndex) : mtl2.name;

        return mtl1Name == mtl2Name;
    }

    /// <summary>
    /// True if the instance suffix appears anywhere in the name, including before a later "_OPT".
    /// </summary>
    public static bool IsMaterialInstanced(Material material) {
        return material.name.IndexOf(materialInstanceSuffix) >= 0;
    }

    public static Material InstantiateMaterial(Material material) {
        var instance = new Material(material);
        // The suffix is added only when the copy's name lacks it, so instancing an instance does
        // not stack suffixes.
        if (IsMaterialInstanced(instance) == false) {
			instance.name += materialInstanceSuffix;
		}

		return instance;
    }

    ////////////////////////////////////////////////////////////////////////////////////////////

    public static bool CompareMaterials(Material mtl1, Material mtl2, bool ignoreLM = false, bool ignoreOPT = false) {
        // check shaders
        if (mtl1.shader.name != mtl2.shader.name) {
            // Shaders are compared by name first. Even with equal shaders, only the two names
            // handled by the switch below can give true; any other shared shader ends in false.
            return false;
        }

        // different instances of materials?
        if (mtl1.GetInstanceID() == mtl2.GetInstanceID()) {
            // The same material object compared with itself gives false, so only distinct objects
            // with equal parameters count as identical.
            return false;
        }

        // if not ignoring _OPT, and the first material is already optimized - return false
        if (!ignoreOPT && mtl1.name.Contains(materialOptimizedSuffix)) {
            // Only the first material is screened for _OPT, so a merged copy never acts as a merge
            // source while ignoreOPT is false.
            return false;
        }

        // if not ignoring and _LM material is loaded - return false
        if (!ignoreLM && mtl2.name.Contains(materialLightMapSuffix)) {
            // Only the second material is screened for _LM here; OptimizeMaterials screens the
            // first before asking for matches.
            return false;
        }

        // check supported shaders
        switch (mtl1.shader.name) {
            case "Telrotro/TelrotroLit_LM": {
                return CompareMaterial_TelrotroLit_LM(mtl1, mtl2);
            }
            case "Telrotro/TelrotroLit_LM + env + opt": {
                // The _MainTex comparison is switched on exactly when ignoreLM is false, which is
                // how GetIdenticalMaterials calls it.
                return CompareMaterial_TelrotroLit_LM_env_opt(mtl1, mtl2, ignoreLM == false);
            }
        }
        return false;
    }

    /// <summary>
    /// Stops at the first differing property. Colors use Unity's Color equality, which tolerates
    /// tiny float differences, while _Divert is compared exactly. Textures must be the same object
    /// or both unset.
    /// </summary>
    private static bool CompareMaterial_TelrotroLit_LM(Material mtl1, Material mtl2) {
        // _Color
        var color1 = mtl1.GetColor("_Color");
        var color2 = mtl2.GetColor("_Color");
        if (color1 != color2) {
            return false;
        }

        // _AmbColor (ambColor)
        var ambientColor1 = mtl1.GetColor("_AmbColor");
        var ambientColor2 = mtl2.GetColor("_AmbColor");
        if (ambientColor1 != ambientColor2) {
            return false;
        }

        // _SpecColor (specColor)
        var specularColor1 = mtl1.GetColor("_SpecColor");
        var specularColor2 = mtl2.GetColor("_SpecColor");
        if (specularColor1 != specularColor2) {
            return false;
        }

        // _Divert (divert)
        var divert1 = mtl1.GetFloat("_Divert");
        var divert2 = mtl2.GetFloat("_Divert");
        if (divert1 != divert2) {
            return false;
        }

        // _MainTex (reflectionTexture)
        var reflectionTexture1 = mtl1.GetTexture("_MainTex");
        var reflectionTexture2 = mtl2.GetTexture("_MainTex");
        if (reflectionTexture1 != reflectionTexture2) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Like the plain comparer, it stops at the first difference, with vector and color properties
    /// compared through Unity's equality operators. The _LightMap and _ReflEnvTex textures are
    /// always compared, but _MainTex only when lightMap is true.
    /// </summary>
    private static bool CompareMaterial_TelrotroLit_LM_env_opt(Material mtl1, Material mtl2, bool lightMap) {
        // _Color (_MonColor)
        var monColor1 = mtl1.GetColor("_Color");
        var monColor2 = mtl2.GetColor("_Color");
        if (monColor1 != monColor2) {
            return false;
        }

        // _AmbColor (_MonAmbColor)
        var monAmbColor1 = mtl1.GetColor("_AmbColor");
        var monAmbColor2 = mtl2.GetColor("_AmbColor");
        if (monAmbColor1 != monAmbColor2) {
            return false;
        }

        // _SpecColor (_MonSpecColor)
        var monSpecColor1 = mtl1.GetColor("_SpecColor");
        var monSpecColor2 = mtl2.GetColor("_SpecColor");
        if (monSpecColor1 != monSpecColor2) {
            return false;
        }

        // _SpecParams (_MonSpecParams)
        var monSpecParams1 = mtl1.GetVector("_SpecParams");
        var monSpecParams2 = mtl2.GetVector("_SpecParams");
        if (monSpecParams1 != monSpecParams2) {
            return false;
        }

        // _FresnelParams (_MonFresnenParams)
        var monFresnelParams1 = mtl1.GetVector("_FresnelParams");
        var monFresnelParams2 = mtl2.GetVector("_FresnelParams");
        if (monFresnelParams1 != monFresnelParams2) {
            return false;
        }

        // _Shine (_MonoShine)
        var monoShine1 = mtl1.GetVector("_Shine");
        var monoShine2 = mtl2.GetVector("_Shine");
        if (monoShine1 != monoShine2) {
            return false;
        }

        // _MainTex (_LightMap)
        if (lightMap) {
            // Skipped when lightMap is false, so two materials differing only in _MainTex then
            // still count as identical.
            var monLightMap1 = mtl1.GetTexture("_MainTex");
            var monLightMap2 = mtl2.GetTexture("_MainTex");
            if (monLightMap1 != monLightMap2) {
                return false;
            }
        }

        // _LightMap (_MonLightMap)
        var monTex1 = mtl1.GetTexture("_LightMap");
        var monTex2 = mtl2.GetTexture("_LightMap");
        if (monTex1 != monTex2) {
            return false;
        }

        // _ReflEnvTex (_EnvTex)
        var monEnvTex1 = mtl1.GetTexture("_ReflEnvTex");
        var monEnvTex2 = mtl2.GetTexture("_ReflEnvTex");
        if (monEnvTex1 != monEnvTex2) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns false for the same object, or when neither shader name contains the other. For
    /// example, "Telrotro/TelrotroLit_LM" is contained in "Telrotro/TelrotroLit_LM + env + opt", so
    /// copying between those is allowed.
    /// </summary>
    public static bool CopyMaterialParams_TelrotroLit_LM_env_opt(Material source, Material target, bool lightMap = false) {

        if (source.GetInstanceID() == target.GetInstanceID()) {
            return false;
        }

        // Replace only, if it is the same shader version
        if (source.shader.name.Contains(target.shader.name) || target.shader.name.Contains(source.shader.name)) {
            // Each property is copied only when both materials define it, so a property missing on
            // either side is skipped rather than created.
            if (target.HasProperty("_ColorDecals") && source.HasProperty("_ColorDecals")) {
                target.SetColor("_ColorDecals", source.GetColor("_ColorDecals"));
            }

            if (target.HasProperty("_AmbColorDecals") && source.HasProperty("_AmbColorDecals")) {
                target.SetColor("_AmbColorDecals", source.GetColor("_AmbColorDecals"));
            }

            if (target.HasProperty("_Color") && source.HasProperty("_Color")) {
                target.SetColor("_Color", source.GetColor("_Color"));
            }

            if (target.HasProperty("_AmbColor") && source.HasProperty("_AmbColor")) {
                target.SetColor("_AmbColor", source.GetColor("_AmbColor"));
            }

            if (target.HasProperty("_SpecColor") && source.HasProperty("_SpecColor")) {
                target.SetColor("_SpecColor", source.GetColor("_SpecColor"));
            }

            if (target.HasProperty("_SpecParams") && source.HasProperty("_SpecParams")) {
                target.SetVector("_SpecParams", source.GetVector("_SpecParams"));
            }

            if (target.HasProperty("_FresnelParams") && source.HasProperty("_FresnelParams")) {
                target.SetVector("_FresnelParams", source.GetVector("_FresnelParams"));
            }

            if (target.HasProperty("_LightMap") && source.HasProperty("_LightMap")) {
                target.SetTexture("_LightMap", source.GetTexture("_LightMap"));
            }

            if (target.HasProperty("_ReflEnvTex") && source.HasProperty("_ReflEnvTex")) {
                target.SetTexture("_ReflEnvTex", source.GetTexture("_ReflEnvTex"));

                target.SetTextureScale("_ReflEnvTex", source.GetTextureScale("_ReflEnvTex"));
                target.SetTextureOffset("_ReflEnvTex", source.GetTextureOffset("_ReflEnvTex"));
            }

            // _MainTex is copied only when lightMap is true. As with _ReflEnvTex above, its tiling
            // scale and offset go along with the texture.
            if (lightMap && target.HasProperty("_MainTex") && source.HasProperty("_MainTex")) {
                target.SetTexture("_MainTex", source.GetTexture("_MainTex"));

                target.SetTextureScale("_MainTex", source.GetTextureScale("_MainTex"));
                target.SetTextureOffset("_MainTex", source.GetTextureOffset("_MainTex"));
            }

            if (target.HasProperty("_Shine") && source.HasProperty("_Shine")) {
                target.SetVector("_Shine", source.GetVector("_Shine"));
            }

            // True once the shader names pass, even if neither material had any of the listed
            // properties.
            return true;
        }
        return false;
    }

    /// <summary>
    /// The subPart's materials array is used when subPart is not null, otherwise the part's. An
    /// index below 0 or at or past the array length, such as -1 or materials.Length, gives null.
    /// </summary>
    public static Material GetMaterial(Part part, SubPart subPart, int materialIndex) {
        var materials = (subPart != null) ? subPart.materials : part.materials;

        return (materialIndex >= 0 && materialIndex < materials.Length) ? materials[materialIndex] : null;
    }

    ////////////////////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////// RESOURCE INFO //////////////////////////////////////

    public static string FormatSystemInfo() {
        // A header line, then indented name and value pairs, joined with the platform's newline.
        var dataArray = new string[] {
            "SystemInfo :",
            "   SystemInfo.operatingSystem            : " + SystemInfo.operatingSystem,
            "   SystemInfo.processorType              : " + SystemInfo.processorType,
            "   SystemInfo.processorCount             : " + SystemInfo.processorCount,
            "   SystemInfo.systemMemorySize           : " + SystemInfo.systemMemorySize,
            "   SystemInfo.graphicsMemorySize         : " + SystemInfo.graphicsMemorySize,
            "   SystemInfo.graphicsDeviceName         : " + SystemInfo.graphicsDeviceName,
            "   SystemInfo.graphicsDeviceVendor       : " + SystemInfo.graphicsDeviceVendor,
            "   SystemInfo.graphicsDeviceID           : " + SystemInfo.graphicsDeviceID,
            "   SystemInfo.graphicsDeviceVendorID     : " + SystemInfo.graphicsDeviceVendorID,
            "   SystemInfo.graphicsDeviceVersion      : " + SystemInfo.graphicsDeviceVersion,
            "   SystemInfo.graphicsShaderLevel        : " + SystemInfo.graphicsShaderLevel,
            "   SystemInfo.graphicsPixelFillrate      : " + SystemInfo.graphicsPixelFillrate,
            "   SystemInfo.supportsShadows            : " + SystemInfo.supportsShadows,
            "   SystemInfo.supportsRenderTextures     : " + SystemInfo.supportsRenderTextures,
            "   SystemInfo.supportsImageEffects       : " + SystemInfo.supportsImageEffects,
            "   SystemInfo.supportedRenderTargetCount : " + SystemInfo.supportedRenderTargetCount,
            "   SystemInfo.deviceUniqueIdentifier     : " + SystemInfo.deviceUniqueIdentifier,
            "   SystemInfo.deviceName                 : " + SystemInfo.deviceName,
            "   SystemInfo.deviceModel                : " + SystemInfo.deviceModel,
        };

        return string.Join(System.Environment.NewLine, dataArray);
    }

    /// <summary>
    /// The aspect uses float division with four decimals, so 1920 by 1080 shows "1.7778". A height
    /// of 0 gives Infinity or NaN text rather than an exception.
    /// </summary>
    public static string FormatScreenInfo() {
        var dataArray = new string[] {
            "ScreenInfo :",
            "   Screen.Resolution                     : " + Screen.currentResolution.width + " x " + Screen.currentResolution.height + ", refresh rate: " + Screen.currentResolution.refreshRate,
            "   Screen.width                          : " + Screen.width,
            "   Screen.height                         : " + Screen.height,
            "   Screen.aspect (width/height)          : " + ((float)Screen.width / (float)Screen.height).ToString("F4"),
            "   Screen.dpi                            : " + Screen.dpi,
            "   Screen.autorotateToPortrait           : " + Screen.autorotateToPortrait,
            "   Screen.autorotateToPortraitUpsideDown : " + Screen.autorotateToPortraitUpsideDown,
            "   Screen.autorotateToLandscapeLeft      : " + Screen.autorotateToLandscapeLeft,
            "   Screen.autorotateToLandscapeRight     : " + Screen.autorotateToLandscapeRight,
            "   Screen.orientation                    : " + Screen.orientation,
            "   Screen.sleepTimeout                   : " + Screen.sleepTimeout,
        };

        return string.Join(System.Environment.NewLine, dataArray);
    }

    /// <summary>
    /// Reports the state of Unity's asset bundle Caching in the same header-plus-indented-lines
    /// layout as the other Format methods.
    /// </summary>
    public static string FormatCacheInfo() {
        var dataArray = new string[] {
            "CacheInfo :",
            "   Caching.spaceFree                  : " + Caching.spaceFree,
            "   Caching.spaceOccupied              : " + Caching.spaceOccupied,
            "   Caching.maximumAvailableDiskSpace  : " + Caching.maximumAvailableDiskSpace,
            "   Caching.expirationDelay            : " + Caching.expirationDelay,
            "   Caching.enabled                    : " + Caching.enabled,
            "   Caching.ready                      : " + Caching.ready,
        };

        return string.Join(System.Environment.NewLine, dataArray);
    }

    public static void AnalyzeResources(bool saveToFile = true) {
    }
}

////////////////////////////////////////////////////////////////////////////////////////////////
