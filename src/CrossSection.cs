/*
 * Toggles a cross-section view of the model found above it. Activate shows the cutaway objects,
 * hides the listed ones and swaps the listed materials to a hidden shader, and Deactivate reverses
 * all three. Awake gives renderers their own instances of those materials and records each one's
 * original shader. OnPaintPart copies paint settings into those instances so they keep matching
 * after painting. isAvailable follows whether the model's work group holds the required parts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CrossSection : MonoBehaviour
{
    public Shader HiddenMtlShader;

    public List<GameObject> ObjectsToShow;
    public List<GameObject> ObjectsToHide;
    public List<Material> MaterialsToHide;

    public List<Part> RequiredParts;

    /// <summary>
    /// Copy of ObjectsToHide taken in Awake. ResetInjection uses it to undo InjectObjectToHide.
    /// </summary>
    private List<GameObject> OriginalObjectsToHide;

    public struct MaterialRecord
    {
        public Material material;
        public Shader originalShader;
    }

    /// <summary>
    /// Holds one list per MaterialsToHide entry, in the same order, or null where that entry is
    /// null. OnPaintPart relies on this alignment when it indexes both lists by j.
    /// </summary>
    List<List<MaterialRecord>> MaterialReferences;
    private Model model;

    public bool isAvailable
    {
        get;
        private set;
    }

    void Awake()
    {
        isAvailable = false;

        // The model must exist, because OnEnable and OnDisable subscribe through it.
        model = GameObjectExtension.GetFirstComponentUpward<Model>(gameObject);
        
        OriginalObjectsToHide = new List<GameObject>(ObjectsToHide);

        if (HiddenMtlShader == null)
        {
            HiddenMtlShader = Shader.Find("Telrotro/Fully Transparent");
        }

        FindMaterialReferences();
    }

    void OnEnable()
    {
        if (Game.Instance != null)
        {
            Game.Instance.ModelPreChange += OnModelPreChange;
        }

        model.WorkGroupChanged += OnWorkGroupChanged;

        // Each enable starts in the uncut state.
        Deactivate();
    }

    void OnDisable()
    {
        if (Game.Instance != null)
        {
            Game.Instance.ModelPreChange -= OnModelPreChange;
        }

        model.WorkGroupChanged -= OnWorkGroupChanged;
    }

    void FindMaterialReferences()
    {
        MaterialReferences = new List<List<MaterialRecord>>();
        Renderer[] meshRenderers = model.RootObject.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < MaterialsToHide.Count; i++)
        {
            List<MaterialRecord> materialRecords = FindMaterialReferences(ref meshRenderers, MaterialsToHide[i]);
            MaterialReferences.Add(materialRecords);
        }
    }

    /// <summary>
    /// Returns null for a null material. A renderer slot whose name equals the source material's
    /// name is replaced with an instantiated copy. Every slot whose name then starts with the
    /// source name plus " (Instance)" is recorded together with its current shader.
    /// </summary>
    List<MaterialRecord> FindMaterialReferences(ref Renderer[] meshRenderers, Material material)
    {
        if (!material)
            return null;

        List<MaterialRecord> referencingMaterials = new List<MaterialRecord>();

        for (int i = 0; i < meshRenderers.Length; i++)
        {
            for (int j = 0; j < meshRenderers[i].sharedMaterials.Length; j++)
            {
                if (meshRenderers[i].sharedMaterials[j] == null)
                    continue;

                string instance = material.name + " (Instance)";

                if(meshRenderers[i].sharedMaterials[j].name == material.name)
                {
                    Material[] mats = meshRenderers[i].sharedMaterials;
                    mats[j] = TelrotroUtils.InstantiateMaterial(meshRenderers[i].sharedMaterials[j]);
                    meshRenderers[i].sharedMaterials = mats;
                }

                if (meshRenderers[i].sharedMaterials[j].name.StartsWith(instance))
                {
                    MaterialRecord reference;
                    reference.material = meshRenderers[i].sharedMaterials[j];
                    reference.originalShader = meshRenderers[i].sharedMaterials[j].shader;
                    referencingMaterials.Add(reference);
                }
            }
        }

        return referencingMaterials;
    }

    public void Activate()
    {
        ShowObjects(ref ObjectsToShow, true);
        ShowObjects(ref ObjectsToHide, false);
        ShowMaterials(false);
    }

    public void Deactivate()
    {
        ShowObjects(ref ObjectsToShow, false);
        ShowObjects(ref ObjectsToHide, true);
        ShowMaterials(true);
    }

    public bool ShouldBeHidden(GameObject obj)
    {
        // Checks by reference against the current list, including injected entries.
        return ObjectsToHide.Contains(obj);
    }

    public bool ShouldBeHidden(Group group)
    {
        // A group counts as hidden if any of its parts' GameObjects is in the hide list.
        for (int i = 0; i < group.parts.Count; i++)
            if (ShouldBeHidden(group.parts[i].gameObject))
                return true;

        return false;
    }

    void ShowObjects(ref List<GameObject> objects, bool show)
    {
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i] != null)
            {
                objects[i].SetActive(show);
            }
        }
    }

    void ShowMaterials(bool show)
    {
        for (int i = 0; i < MaterialReferences.Count; i++)
        {
            if(MaterialReferences[i] == null)
            {
                continue;
            }
            for (int j = 0; j < MaterialReferences[i].Count; j++)
            {
                // Hiding swaps in HiddenMtlShader, and showing restores the shader recorded in
                // Awake.
                MaterialReferences[i][j].material.shader = show ? MaterialReferences[i][j].originalShader : HiddenMtlShader;
            }
        }
    }

    public bool InjectObjectToHide(GameObject objectToHide, GameObject newObjectToHide)
    {
        // Replaces the first occurrence in place, or returns false when the object is absent.
        int index = ObjectsToHide.IndexOf(objectToHide);
        if (index == -1)
            return false;

        ObjectsToHide[index] = newObjectToHide;

        return true;
    }

    public void ResetInjection()
    {
        // Restores entries by position. This works because injection only replaces items and never
        // changes the list's length.
        for (int i = 0; i < ObjectsToHide.Count; i++)
        {
            if (ObjectsToHide[i] != OriginalObjectsToHide[i])
            {
                ObjectsToHide[i] = OriginalObjectsToHide[i];
            }
        }
    }

    void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
    {
        // Recomputed on every work group change, whatever the reason.
        isAvailable = TelrotroUtils.CheckGroupForRequiredPart(RequiredParts, workGroup);
    }

    /// <summary>
    /// Moves the paint subscription from the outgoing model to the incoming one.
    /// </summary>
    void OnModelPreChange(Model oldModel, Model newModel)
    {
        if (oldModel != null && oldModel.PaintPart != null)
        {
            oldModel.PaintPart -= OnPaintPart;
        }

        if(newModel != null)
        {
            newModel.PaintPart += OnPaintPart;            
        }
    }

    /// <summary>
    /// For each painted-group material whose name matches a material to hide, copies the paint's
    /// material parameters into every recorded instance of it except the one just painted.
    /// </summary>
    void OnPaintPart(Part part, SubPart subPart, int materialIndex, Material paintedMaterial, MaterialGroup materialGroup, ref Paint paint)
    {
        if (materialGroup == null || materialGroup.m_Materials == null || materialGroup.m_Materials.Count == 0) 
        {
            return;
        }

        for (int i = 0; i < materialGroup.m_Materials.Count; ++i)
        {
            for (int j = 0; j < MaterialsToHide.Count; ++j)
            {
                if (MaterialsToHide[j] != null && materialGroup.m_Materials[i].name == MaterialsToHide[j].name)
                {
                    for (int k = 0; k < MaterialReferences[j].Count; ++k)
                    {
                        if (MaterialReferences[j][k].material.GetInstanceID() == paintedMaterial.GetInstanceID())
                            continue;

                        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(paint.material, MaterialReferences[j][k].material, false);
                    }
                }
            }
        }
    }
}
