using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// Parts are defined on a predefined model.
// All multi-part assemblies (including subassemblies) are collected into Bags.
// A Box can contain a range of bags that can support multiple, specified colors.
// Each bag is a one-shot; once the assembly is complete, the parts can no longer be colored individually.
// Thus, models can support parts that can be individually colored, as well as parts that can only be colored in a mutli-part sense.
// Once a bag is open (i.e. one part from that bag has been assembled on the workspace), other parts cannot be used from any other bag.
// Thus, a part cannot be partOf() more than one bag.

// Parts contain reference to the node (prefab) of the instantiated assembly.
// It also contains a lot of meta-data for the assembly, such as:
// - Audio
// - how to connect with other parts
// - a (usually) comma-separated list of bone names (searching from the model-1 parent)

// SubParts are any child renderer-objects under the part, excluding the part's renderer.

// There are two modes of assembly.
// 1) the tutorial (IsKit == True): the assembled pieces must connect with a certain orientation to the expected connection
// 2) building mode (IsKit == False): the assembled pieces can connect in any orientation for any anticipated connections, and if there is no anticipated connection, any connection can be formed

[Serializable]
public class Part : MonoBehaviour
{
    // MonoBehavior functions

    private System.Collections.ArrayList CanConnectTo;
    private Material[] m_DefaultMaterials = null;
    private Material GhostMaterial;
    private Material[] m_GhostMaterials = null;
    private int OriginalLayer;

    // Paint memory
    public class PaintRecord
    {
        public SubPart subPart;
        public int index;
        public Material originalMaterial;
        public Paint paint;

        public PaintRecord(SubPart _subPart, int _index, ref Material _originalMaterial, ref Paint _paint)
        {
            subPart = _subPart;
            index = _index;
            // Keeps a copy rather than the material itself, because the live material is
            // overwritten when painted. The copy must be destroyed by whoever drops the record.
            originalMaterial = new Material(_originalMaterial);
            paint = _paint;
        }
    }

    [Serializable]
    public class HintDef
    {
        public GameObject Anchor;
        public float AngularDeflection;
        public int TextID;
        [NonSerialized]
        public int ShowCount; // Number of time this part has had its Hint shown
    }
    public HintDef Hint = new HintDef();

    public Texture2D ThumbnailOverride;
    public Vector3 ThumbnailAngle;

    [Serializable]
    public class SoundInfo
    {
        public AudioClip Snap;
        public AudioClip UnSnap;
        public AudioClip Rotate;
    }

    [HideInInspector]

    // If assembly file doesn't contain sound information, we will default to that what is defined in the model
    public SoundInfo SoundSetup = new SoundInfo();

    public Part[] Connectors;
    public List<Part> RequiredParts;
    public List<GameObject> NoGhostSubParts;

    [NonSerialized]
    public MultiPart ParentMultiPart;
    public int multiPartIndex = -1;

    public bool isMultiPart { get { return ParentMultiPart != null; } }

    // This is the Group instance associated with this part; DO NOT REFERENCE Group.BasePart as it is not always this part!
    public Group Group;

    // The bag that this part is associated with.
    public Bag Bag;

    public List<SubPart> SubParts { get; private set; }
    public E_ShowStyle ShowStyle { get; private set; }

    public Renderer renderer { get; private set; }
    public bool isSkinned { get { return renderer is SkinnedMeshRenderer; } }
    public bool isBone { get; private set; }
    private List<Transform> Bones;
    public List<Transform> bones { get { return Bones; } }


    public Material[] materials { get { return m_DefaultMaterials; } }

    public List<PaintRecord> paintMemory { get; private set; }

    // Sound API's
    public AudioClip SnapSound { get { return SoundSetup.Snap; } private set { SoundSetup.Snap = value; } }
    public AudioClip UnSnapSound { get { return SoundSetup.UnSnap; } private set { SoundSetup.UnSnap = value; } }
    public AudioClip RotateSound { get { return SoundSetup.Rotate; } private set { SoundSetup.Rotate = value; } }

    private static Color defaultTintOfGhost = Color.white;
    private Model model;
    public Quaternion InitRotation { get; private set; }

    private void Awake()
    {
        ShowStyle = E_ShowStyle.Normal;
        CanConnectTo = new System.Collections.ArrayList();
        SubParts = new List<SubPart>();
        Bones = new List<Transform>();

        OriginalLayer = gameObject.layer;

        isBone = false;

        // Reset here; it stays -1 unless a MultiPart's Awake assigns it later.
        multiPartIndex = -1;

        model = GameObjectExtension.GetFirstComponentUpward<Model>(gameObject);
        // Falls back to the game's current model when no Model exists above this part in the
        // hierarchy.
        if (model == null)
            model = Game.Instance.Model;
        // Order matters: materials need the renderer, sub-parts need the ghost material, and bones
        // need both the renderer and the sub-parts.
        FindRenderer();

        InitMaterials();
        FindConnections();
        FindSubParts(gameObject);
        FindBones();
        InitSounds();

        InitRotation = transform.rotation;

    }

    private void OnDestroy()
    {
        DestroyMaterials();
        for (int i = 0; i < SubParts.Count; ++i)
            SubParts[i].Destroy();
    }

    public void ResetPart()
    {
        SetOriginalLayer(false);
        // Reset the Sub Parts
        if (SubParts != null)
            for (int i = SubParts.Count - 1; i >= 0; --i)
            {
                SubParts[i].SetOriginalLayer();
                if (SubParts[i].DestroyNonNatural())
                    SubParts.RemoveAt(i);
            }

        // Paint is reset last, after the layers and the added sub-parts.
        ResetPaint();
    }

    public void SetLayer(int layer, bool subParts, bool subPartsSetOriginal = false)
    {
        gameObject.layer = layer;

        // Skinned parts also move the renderer object and every bone to the layer, since they may
        // sit elsewhere in the hierarchy.
        if (isSkinned)
        {
            renderer.gameObject.layer = layer;

            for (int i = 0; i < bones.Count; ++i)
            {
                bones[i].gameObject.layer = layer;
            }
        }

        if (!subParts)
            return;

        for (int i = 0; i < SubParts.Count; ++i)
        {
            if (subPartsSetOriginal)
                SubParts[i].SetOriginalLayer();
            else
                SubParts[i].gameObject.layer = layer;
        }
    }

    public void SetOriginalLayer(bool subParts)
    {
        SetLayer(OriginalLayer, subParts, true);
    }

    private void InitMaterials()
    {
        // Each part gets its own ghost instance, so tint and alpha changes stay local to this
        // part. All ghost slots share this single instance.
        GhostMaterial = Instantiate(model.GhostMaterial) as Material;
        m_DefaultMaterials = renderer.sharedMaterials;
        m_GhostMaterials = new Material[m_DefaultMaterials.Length];

        // This overwrites a static field, so the last part initialised decides the default ghost
        // tint for every part.
        defaultTintOfGhost = GhostMaterial.HasProperty("_TintColor") ? GhostMaterial.GetColor("_TintColor") : Color.gray;

        for (int i = 0; i < m_DefaultMaterials.Length; ++i)
        {
            // Each slot is replaced with an instance, so painting one part does not change others
            // that share the source material. DestroyMaterials frees these instances.
            m_DefaultMaterials[i] = model.InstantiateMaterialOrMultiMaterial(m_DefaultMaterials[i], this, null, i);
            m_GhostMaterials[i] = GhostMaterial;
        }

        renderer.sharedMaterials = m_DefaultMaterials;

        paintMemory = new List<PaintRecord>();
    }

    private void DestroyMaterials()
    {
        DestroyImmediate(GhostMaterial);
        m_GhostMaterials = null;

        for (int i = 0; i < m_DefaultMaterials.Length; ++i)
            DestroyImmediate(m_DefaultMaterials[i]);
        m_DefaultMaterials = null;
    }

    private void FindRenderer()
    {
        renderer = gameObject.renderer;

        // A renderer on this object is used only when its bounds are non-empty; otherwise a
        // skinned child is preferred, then any child renderer.
        if (renderer != null && renderer.bounds.size.sqrMagnitude > 0.0f)
        {

            return;
        }
        renderer = GetComponentInChildren<SkinnedMeshRenderer>();
        if (renderer == null)
            renderer = GetComponentInChildren<Renderer>();

        if (renderer == null)
        {
            Debug.LogError("Unable to find renderer for " + name);
            return;
        }

    }

    private void InitSounds()
    {
        // If an external sound file hasn't been declared then we'll assign from the model.
        SnapSound = model.SnapSound;
        UnSnapSound = model.UnSnapSound;
        RotateSound = model.RotateSound;
    }

    private void FindConnections()
    {
        for (int i = 0; i < model.AllParts.Count; ++i)
        {
            if (model.AllParts[i].HasConnector(this))
                CanConnectTo.Add(model.AllParts[i]);
        }
        // Only warns while a load is in progress.
        if (CanConnectTo.Count == 0
            && Game.LoadInProgress)
        {
            Debug.LogWarning(string.Format("Part: {0} is a connector for no one!", name));
        }
    }

    private void FindSubParts(GameObject parent)
    {
        for (int i = 0; i < parent.transform.childCount; ++i)
        {
            Transform child = parent.transform.GetChild(i);

            // Stops at nested Parts, whose own children belong to them.
            if (child.GetComponent<Part>())
                continue;

            Renderer childRenderer = child.GetComponent<Renderer>();
            // The search still recurses below children without renderers.
            if (childRenderer != null && childRenderer != renderer) // Only allow children with renderers that are not this part's renderer
                SubParts.Add(new SubPart(this, child.gameObject, true, ref GhostMaterial, model));

            FindSubParts(child.gameObject);
        }
    }

    private void FindBones()
    {
        if (!isSkinned)
            return;

        AddBones(renderer);
        for (int i = 0; i < SubParts.Count; ++i)
        {
            AddBones(SubParts[i].gameObject.renderer);
        }
        // The part counts as a bone when its own transform drives a skinned mesh.
        if (bones.Contains(transform))
            isBone = true;
    }

    private void AddBones(Renderer render)
    {
        SkinnedMeshRenderer skinned = render as SkinnedMeshRenderer;
        if (skinned == null)
            return;

        for (int j = 0; j < skinned.bones.Length; ++j)
        {
            if (bones.Contains(skinned.bones[j]))
                continue;
            bones.Add(skinned.bones[j]);
        }
    }

    public void AddSubPart(GameObject subPartObject)
    {
        subPartObject.transform.parent = transform;
        SubPart subPart = new SubPart(this, subPartObject, false, ref GhostMaterial, model);
        subPart.renderer.enabled = ShowStyle == E_ShowStyle.Normal ? true : false;
        SubParts.Add(subPart);
    }

    public bool HasConnector(Part part)
    {
        for (int i = 0; i < Connectors.Length; ++i)
            if (Connectors[i] == part)
                return true;
        return false;
    }

    // Checks against required parts if checkRequiredParts is TRUE 
    public bool CanBePlaced(bool checkRequiredParts)
    {
        // With a non-empty work group, a part that nobody lists as a connector can always be
        // placed.
        if (!model.WorkGroup.empty && CanConnectTo.Count == 0)
            return true;
        if (model.WorkGroup.empty || model.WorkGroup.HasConnector(this))
        {
            // If the Required Part check fails then we won't connect the part as this function is used in CanConnectTo()
            if (!model.hasBox || !model.Box.allBagsAssembled)
            {
                // only do this if we're in instructions mode
                if (Game.Instance.AssemblyManual.pageRequiredParts.Count > 0)
                {
                    // A part in the page's required parts passes. Otherwise it passes only through
                    // the required multi-parts, when that list has entries.
                    if (!TelrotroUtils.CheckGroupForRequiredPart(Game.Instance.AssemblyManual.pageRequiredParts, this.Group))
                    {
                        if (Game.Instance.AssemblyManual.pageRequiredMultiParts.Count > 0)
                        {
                            if (!TelrotroUtils.CheckGroupForRequiredMultiPart(Game.Instance.AssemblyManual.pageRequiredMultiParts, this.Group))
                                return false;
                        }
                        else
                            return false;
                    }
                }
                else if (Game.Instance.AssemblyManual.pageRequiredMultiParts.Count > 0)
                {
                    if (!TelrotroUtils.CheckGroupForRequiredMultiPart(Game.Instance.AssemblyManual.pageRequiredMultiParts, this.Group))
                        return false;
                }
            }

            if (checkRequiredParts)
                return CheckRequiredParts();
            return true;
        }
        return false;

    }

    /// <summary>
    /// Checks any of the associated RequiredPart existing in WorkGroup and Model's Group of parts
    /// </summary>
    /// <returns></returns>
    public bool CheckRequiredParts()
    {
        int count_in_group = TelrotroUtils.CountParts(RequiredParts, Group);
        int count_work_group = TelrotroUtils.CountParts(RequiredParts, model.WorkGroup);
        // True only when every required part is found in either this part's group or the work
        // group. An empty list always passes, since 0 + 0 == 0.
        if (count_in_group + count_work_group == RequiredParts.Count)
            return true;
        return false;
    }

    public void Show(E_ShowStyle show, bool setMaterials = true, bool force = false)
    {
        ShowStyle = show;
        switch (show)
        {
            case E_ShowStyle.Normal:
                // Visibility changes only when the renderer's enabled state differs, so sub-part
                // renderers follow the main renderer's transitions.
                if (!renderer.enabled)
                {
                    renderer.enabled = true;
                    ShowSubParts(true);
                }
                if (setMaterials)
                    SetMaterials(false);
                break;
            case E_ShowStyle.Ghost:
                if (!renderer.enabled)
                {
                    renderer.enabled = true;
                    ShowSubParts(true);
                }
                if (setMaterials)
                    SetMaterials(true);
                break;
            case E_ShowStyle.Hide:
                if (renderer.enabled)
                {
                    renderer.enabled = false;
                    ShowSubParts(false);
                }
                if (setMaterials)
                    SetMaterials(false);
                break;
        }

    }

    private void ShowSubParts(bool show)
    {
        for (int i = 0; i < SubParts.Count; ++i)
        {
            SubParts[i].gameObject.renderer.enabled = show;
        }
    }

    public bool PaintMaterial(SubPart subPart, int materialIndex, Paint paint)
    {
        if (subPart != null)
        {
            return PaintMaterialOnSubPart(subPart, materialIndex, paint);
        }
        else
        {
            return PaintMaterialOnPart(materialIndex, paint);
        }
    }

    private bool PaintMaterialOnPart(int materialIndex, Paint paint)
    {
        if (materialIndex < 0 || materialIndex >= m_DefaultMaterials.Length)
        {
            Debug.LogError("Invalid materialIndex: " + materialIndex);
            return false;
        }

        Material[] materials = m_DefaultMaterials;

        // Check if this Part's subpart/material has already been remembered.
        // In such case, we need to delete the remembered material and use the 
        // originalMaterial from remembered material to construct the new one.
        PaintRecord remembered = paintMemory.Find(delegate(PaintRecord pr) { return pr.subPart == null && pr.index == materialIndex; });
        PaintRecord pr_new; // paint record
        if (remembered != null)
        {
            // Update record
            pr_new = new PaintRecord(null, materialIndex, ref remembered.originalMaterial, ref paint);

            // Remove old material
            Destroy(remembered.originalMaterial);

            // Remove old record
            paintMemory.Remove(remembered);
        }
        else
        {
            // Record style param of this Part's subpart/material
            pr_new = new PaintRecord(null, materialIndex, ref materials[materialIndex], ref paint);
        }
        // Insert record
        paintMemory.Add(pr_new);
        
        // Check whether this Part is already sliced by the cs cutter
        MaterialGroup mg = this.model.CrossSectionMgr
            ? this.model.CrossSectionMgr.FindMaterialGroup(materials[materialIndex]) 
            : null;
        if (this.model.PaintPart != null)
            this.model.PaintPart(this, null, materialIndex, materials[materialIndex], mg, ref paint); //paint new material

        // And paint it
        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(paint.material, materials[materialIndex]);

        return true;
    }

    private bool PaintMaterialOnSubPart(SubPart subPart, int materialIndex, Paint paint)
    {
        if (materialIndex < 0 || materialIndex >= subPart.materials.Length)
        {
            Debug.LogError("Invalid materialIndex: " + materialIndex);
            return false;
        }

        Material[] materials = subPart.materials;

        // Check if this Part's subpart/material has already been remembered
        PaintRecord remembered = paintMemory.Find(delegate(PaintRecord pr) { return pr.subPart == subPart && pr.index == materialIndex; });
        PaintRecord pr_new; // paint recored
        if (remembered != null)
        {
            // Update record
            pr_new = new PaintRecord(subPart, materialIndex, ref remembered.originalMaterial, ref paint);

            // Remove old material
            Destroy(remembered.originalMaterial);

            // Remove old record
            paintMemory.Remove(remembered);
        }
        else
        {
            // Record style param of this Part's subpart/material
            pr_new = new PaintRecord(subPart, materialIndex, ref materials[materialIndex], ref paint);
        }
        // Insert new record
        paintMemory.Add(pr_new);
        
        // Check whether this Part is already sliced by the cs cutter
        MaterialGroup mg = this.model.CrossSectionMgr 
            ? this.model.CrossSectionMgr.FindMaterialGroup(materials[materialIndex]) 
            : null;
        if (this.model.PaintPart != null) 
            this.model.PaintPart(this, subPart, materialIndex, materials[materialIndex], mg, ref paint); //paint new material

        // And paint it
        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(paint.material, materials[materialIndex]);

        return true;
    }

    private void ResetPaintOnPart(PaintRecord pr, Material[] materials)
    {
        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(pr.originalMaterial, materials[pr.index]);

        // The paint() functions generates a material instance, and memorizes that instance for the destroy (i.e. reset) operation. 
        // Because we use instantiated materials, those materials have to be explicitly destroyed in order to avoid leaks.
        Destroy(pr.originalMaterial);
    }

    private void ResetPaintOnSubPart(PaintRecord pr)
    {
        Material[] materials = pr.subPart.materials;
        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(pr.originalMaterial, materials[pr.index]);

        // The paint() functions generates a material instance, and memorizes that instance for the destroy (i.e. reset) operation. 
        // Because we use instantiated materials, those materials have to be explicitly destroyed in order to avoid leaks.
        Destroy(pr.originalMaterial);
    }

    // ResetPaint()

    // Note:
    // There is a fundamental connection here between the renderer's sharedMaterials and 
    // how we're hanlding paint functions. The renderer breaks the sharedMaterial[] down
    // into material groups that are associated with a submesh, thus, one could paint the
    // same material group on the same submesh instance but two different part construct
    // instances, and those painted instances would share paint, which is a big bug,
    // especially if you want the user to color one part, then another part, but not have
    // the shared coloring effect. I've used this resetPaint() to do just that, i.e. when
    // the same part construct is created, I reset all of the painting on that construct.
    // Side note: if we're going to let users paint, then we have to deal with the saving paint issue and
    // even how to handle several multi-colored parts in a kit (single solution?).

    public void ResetPaint()
    {
        if (paintMemory.Count == 0)
            return;

        Material[] materials = m_DefaultMaterials;
        for (int i = 0; i < paintMemory.Count; ++i)
        {
            if (paintMemory[i].subPart == null)
                ResetPaintOnPart(paintMemory[i], materials);
            else
                ResetPaintOnSubPart(paintMemory[i]);
        }

        paintMemory.Clear();
    }

    // Resets single subpart/indexed material

    public void ResetPaint(SubPart subPart, int materialIndex)
    {
        if (paintMemory.Count == 0)
            return;

        Material[] materials = m_DefaultMaterials;
        for (int i = 0; i < paintMemory.Count; ++i)
        {
            // With a sub-part given, the record for that sub-part and materialIndex is reset.
            if (subPart != null)
            {
                if ((paintMemory[i].subPart == subPart) && (materialIndex == paintMemory[i].index))
                {
                    ResetPaintOnSubPart(paintMemory[i]);
                    // Only one record is removed, and the loop breaks right after, so removing
                    // inside the loop does not skip entries.
                    paintMemory.RemoveAt(i);
                    break;
                }
            }
            else
            {
                if ((paintMemory[i].subPart == null) && (materialIndex == paintMemory[i].index))
                {
                    ResetPaintOnPart(paintMemory[i], materials);
                    paintMemory.RemoveAt(i);
                    break;
                }
            }
        }
    }

    public PaintRecord GetPaintRecord(SubPart subPart, int materialIndex)
    {
        for (int i = 0; i < paintMemory.Count; ++i)
        {
            if (subPart != null)
            {
                // As in ResetPaint, a sub-part matches on both the sub-part and the index.
                if ((paintMemory[i].subPart == subPart) && (materialIndex == paintMemory[i].index))
                    return paintMemory[i];
            }
            else
            {
                if ((paintMemory[i].subPart == null) && (materialIndex == paintMemory[i].index))
                    return paintMemory[i];
            }
        }

        return null;
    }

    private void SetMaterials(bool ghost)
    {
        if (ghost)
        {
            // Only the first slot is compared, which works because every ghost slot holds the same
            // material; reassigning is skipped when already applied.
            if (renderer.sharedMaterial != GhostMaterial)
                renderer.sharedMaterials = m_GhostMaterials;
        }
        else
        {
            if (renderer.sharedMaterial != m_DefaultMaterials[0])
                renderer.sharedMaterials = m_DefaultMaterials;
        }

        for (int i = 0; i < SubParts.Count; ++i)
        {
            SubParts[i].SetMaterials(ghost);
        }
    }

    public void SetTransparency(float amount, bool showRed = false)
    {
        Material[] materials = m_GhostMaterials;
        for (int i = 0; i < materials.Length; ++i)
        {
            // Stops at the first ghost material without _TintColor. Since every slot is the same
            // material, that means all of them.
            if (!materials[i].HasProperty("_TintColor"))
                return;
            Color color = materials[i].GetColor("_TintColor");
            // Red at half strength, with the alpha then replaced by amount; for example, amount
            // 0.3 gives the colour (0.5, 0, 0, 0.3).
            if (showRed)
                color = Color.red * 0.5f;
            else
                color = defaultTintOfGhost;
            color.a = amount;
            materials[i].SetColor("_TintColor", color);
        }

        for (int i = 0; i < SubParts.Count; ++i)
        {
            SubParts[i].SetTransparency(amount, showRed);
        }
    }


    public void GetPaintableMaterials(List<int> paintable)
    {
        for (int i = 0; i < this.m_DefaultMaterials.Length; ++i)
        {
            // A material is paintable only if its shader name starts with this prefix; the indices
            // added are slots in the part's own materials.
            if (this.m_DefaultMaterials[i].shader.name.FastStartsWith("Telrotro/TelrotroLit_LM + env + opt"))
            {
                paintable.Add(i);
            }
        }
    }
}

// SubPart is not meant to be used outside Part
public class SubPart
{
    /// <summary>
    /// natural is true for children found in the prefab; added sub-parts are false and get
    /// destroyed when the part is reset.
    /// </summary>
    public SubPart(Part owner, GameObject subPart, bool natural, ref Material ghostMtl, Model model)
    {
        m_Owner = owner;
        gameObject = subPart;
        renderer = gameObject.renderer;
        m_GhostMaterial = ghostMtl;
        m_OriginalLayer = gameObject.layer;
        m_Natural = natural;

        m_DefaultMaterials = renderer.sharedMaterials;
        m_GhostMaterials = new Material[m_DefaultMaterials.Length];

        defaultTintOfGhost = m_GhostMaterial.HasProperty("_TintColor") ? m_GhostMaterial.GetColor("_TintColor") : Color.gray;

        for (int i = 0; i < m_DefaultMaterials.Length; ++i)
        {
            m_DefaultMaterials[i] = model.InstantiateMaterialOrMultiMaterial(m_DefaultMaterials[i], owner, this, i);
            m_GhostMaterials[i] = m_GhostMaterial;
        }

        renderer.sharedMaterials = m_DefaultMaterials;

        // Excluded by matching names; an excluded sub-part keeps its normal materials while the
        // part is ghosted.
        m_ExcludeFromGhost = m_Owner.NoGhostSubParts.FindIndex(sp => sp != null && sp.name == gameObject.name) == -1 ? false : true;
    }

    private Part m_Owner;

    private Material[] m_DefaultMaterials = null;
    private Material m_GhostMaterial;
    private Material[] m_GhostMaterials = null;
    private bool m_ExcludeFromGhost;
    private int m_OriginalLayer;
    private bool m_Natural = true;

    private static Color defaultTintOfGhost = Color.white;

    public GameObject gameObject { get; private set; }
    public Renderer renderer { get; private set; }

    public Material[] materials { get { return m_DefaultMaterials; } set { m_DefaultMaterials = value; } }

    // MonoBehavior-like methods

    public void Destroy()
    {
        for (int i = 0; i < m_DefaultMaterials.Length; ++i)
            UnityEngine.Object.DestroyImmediate(m_DefaultMaterials[i]);
        m_DefaultMaterials = null;
        DestroyNonNatural();
    }

    public bool DestroyNonNatural()
    {
        if (m_Natural)
            return false;
        // Destroys only added sub-parts; prefab children stay and report false.
        UnityEngine.Object.Destroy(gameObject);
        return true;
    }

    public void SetOriginalLayer()
    {
        gameObject.layer = m_OriginalLayer;
    }



    public void SetMaterials(bool ghost)
    {
        if (ghost && m_ExcludeFromGhost)
            return;

        if (ghost)
        {
            if (renderer.sharedMaterial != m_GhostMaterial)
                renderer.sharedMaterials = m_GhostMaterials;
        }
        else
        {
            if (renderer.sharedMaterial != m_DefaultMaterials[0])
                renderer.sharedMaterials = m_DefaultMaterials;
        }
    }

    public void SetTransparency(float amount, bool showRed = false)
    {
        if (m_ExcludeFromGhost)
            return;
        Material[] materials = m_GhostMaterials;
        for (int i = 0; i < materials.Length; ++i)
        {
            if (!materials[i].HasProperty("_TintColor"))
                return;
            Color color = materials[i].GetColor("_TintColor");
            if (showRed)
                color = Color.red * 0.5f;
            else
                color = defaultTintOfGhost;
            color.a = amount;
            materials[i].SetColor("_TintColor", color);
        }
    }

    public void GetPaintableMaterials(List<int> paintable)
    {
        for (int i = 0; i < this.m_DefaultMaterials.Length; ++i)
        {
            if (this.m_DefaultMaterials[i].shader.name.FastStartsWith("Telrotro/TelrotroLit_LM + env + opt"))
            {
                paintable.Add(i);
            }
        }
    }
}
