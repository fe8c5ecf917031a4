/*
 * Chooses which child CrossSection is active and tells the model when that choice changes. Awake
 * collects the sections once from the hierarchy, and OnEnable subscribes to the model's work-group
 * events so an emptied or returned work group hides the cross section. While shown, LateUpdate
 * picks each frame the available section whose direction best matches the camera's view. Activate
 * and Deactivate calls always come in pairs around a change of activeCrossSection, and each change
 * is reported through model.CrossSectionChanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrossSectionManager : MonoBehaviour
{
    /// <summary>
    /// Searched by FindMaterialGroup; a group matches when any of its m_Materials compares equal by
    /// name to the given material.
    /// </summary>
    public List<MaterialGroup> m_MaterialGroups;

    public bool isShown { get; private set; }
    public bool hasCrossSections { get { return m_CrossSections.Count > 0; } }
    public CrossSection activeCrossSection { get; private set; }

    public bool isAvailable { get; private set; }

    private List<CrossSection> m_CrossSections;

    private Model model;

    // Use this for initialization
    void Awake()
    {
        // Awake runs before OnEnable on the same object, so model is set by the time OnEnable
        // subscribes to its events.
        model = gameObject.GetFirstComponentUpward<Model>();
        activeCrossSection = null;
        isAvailable = false;

        // Sections are gathered only here, so CrossSection components added under this object
        // later are never considered.
        CrossSection[] crossSections = GetComponentsInChildren<CrossSection>();
        m_CrossSections = new List<CrossSection>();
        m_CrossSections.Capacity = crossSections.Length;
        m_CrossSections.AddRange(crossSections);
    }

    // Use this for initialization
    void Start()
    {

    }

    private void OnEnable()
    {
        model.WorkGroupReturn += WorkGroupReturn;
        model.WorkGroupChanged += WorkGroupChanged;
    }

    private void OnDisable()
    {
        model.WorkGroupReturn -= WorkGroupReturn;
        model.WorkGroupChanged -= WorkGroupChanged;
    }

    void LateUpdate()
    {
        // Refreshed every frame even while hidden, so isAvailable can be read whether or not a
        // section is shown.
        isAvailable = IsAnyCrossSectionAvailable();

        if(!isShown) { return; }

        CrossSection bestCS = FindBestCrossSection(GameCamera.Instance.WorldCamera.transform);

        // Activation and the model notification happen only on a change; when no section is
        // available bestCS is null and the previous one is just deactivated.
        if(bestCS != activeCrossSection)
        {
            if (activeCrossSection) { activeCrossSection.Deactivate(); }
            activeCrossSection = bestCS;
            if (activeCrossSection) { activeCrossSection.Activate(); }

            if (model.CrossSectionChanged != null)
            {
                model.CrossSectionChanged(activeCrossSection);
            }
        }
    }

    public List<Material> GetMaterialsToHide()
    {
        List<Material> matsToHide = new List<Material>();
        // Collects the MaterialsToHide of every section into one list through AddUnique, so a
        // material listed by two sections is offered once.
        for (int i = 0; i < m_CrossSections.Count; i++)
        {
            for (int j = 0; j < m_CrossSections[i].MaterialsToHide.Count; j++)
            {
                matsToHide.AddUnique(m_CrossSections[i].MaterialsToHide[j]);
            }
        }
        return matsToHide;
    }

    public MaterialGroup FindMaterialGroup(Material material)
    {
        // The inner Find returns a Material, which the outer predicate treats as true when it is
        // not null; the result is null when no group holds a name match.
        return m_MaterialGroups.Find(mg => mg.m_Materials.Find(m => TelrotroUtils.CompareMaterialsByName(m, material, false)));
    }

    bool IsAnyCrossSectionAvailable()
    {
        for (int i = 0; i < m_CrossSections.Count; i++)
        {
            if (m_CrossSections[i].isAvailable)
            {
                return true;
            }
        }
        return false;
    }

    CrossSection FindBestCrossSection(Transform viewer)
    {
        float minAngle = Mathf.Infinity;
        int minAngleIndex = -1;

        for (int i = 0; i < m_CrossSections.Count; i++)
        {
            if(!m_CrossSections[i].isAvailable)
                continue;

            // The section's reference point is its first ObjectsToShow transform, or the model's
            // bounds centre when it has none.
            Vector3 csCenter = m_CrossSections[i].ObjectsToShow.Count > 0 ? m_CrossSections[i].ObjectsToShow[0].transform.position : model.bounds.center;
            Vector3 viewerCenter = (csCenter - viewer.position);
            Vector3 cs2model = (csCenter - m_CrossSections[i].transform.position);

            // A small angle means the camera looks at the centre from the same side the section
            // faces it from; e.g. a section placed straight in front of the camera gives an angle
            // near 0 and wins.
            float angle = Vector3.Angle(viewerCenter, cs2model);
            if (angle < minAngle)
            {
                minAngle = angle;
                minAngleIndex = i;
            }
        }
        // Null when no section is available, which callers treat as nothing to activate.
        return minAngleIndex >= 0 ? m_CrossSections[minAngleIndex] : null;
    }

    public void ShowCrossSection(bool show)
    {
        // Repeated calls with the current state, or any call on a model without sections, change
        // nothing and send no notification.
        if(show == isShown)
            return;

        if(!hasCrossSections)
            return;

        // Clears the old section first and reports null, so listeners see the removal before any
        // new section is announced.
        if (activeCrossSection)
        {
            activeCrossSection.Deactivate();
            activeCrossSection = null;
            if (model.CrossSectionChanged != null)
            {
                model.CrossSectionChanged(activeCrossSection);
            }
        }

        if (show)
        {
            activeCrossSection = FindBestCrossSection(GameCamera.Instance.WorldCamera.transform);

            if (activeCrossSection) { activeCrossSection.Activate(); }

            if (model.CrossSectionChanged != null)
            {
                model.CrossSectionChanged(activeCrossSection);
            }
        }

        isShown = show;
        Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(5);
    }

    public bool InjectObjectToHide(GameObject objectToHide, GameObject newObjectToHide)
    {
        bool ok = false;
        for (int i = 0; i < m_CrossSections.Count; i++)
        {
            // Uses |= rather than || so every section gets the injection; the result is true when
            // at least one section accepted it.
            ok |= m_CrossSections[i].InjectObjectToHide(objectToHide, newObjectToHide);
        }
        return ok;
    }

    public void ResetInjection()
    {
        for (int i = 0; i < m_CrossSections.Count; i++)
        {
            m_CrossSections[i].ResetInjection();
        }
    }

    void WorkGroupReturn(Group newGroup)
    {
        ShowCrossSection(false);
    }

    void WorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
    {
        // An emptied work group leaves nothing to cut through, so the cross section is hidden.
        if (workGroup.empty)
        {
            ShowCrossSection(false);
        }
    }
}
