/*
 * Runs one drag of a picked group, from pick-up to drop. BeginDrag hides the picked group and
 * builds two copies of it: one drawn with drag shaders that follows the pointer, and one on the
 * "Occlusion" layer used to measure how much of the target spot can be seen. UpdateDrag moves the
 * copy each frame, may swap to a nearer group of the same multi-group, and decides snapping and
 * ghost display from the screen distance between copy and original. EndDrag either adds the
 * original to the work group or restores its hidden state and layer, then destroys both copies.
 * OriginalGroup must be set before any CreateInstance call, because FillGroup matches cloned parts
 * against it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Vectrosity;

using Object = UnityEngine.Object;

/// <summary>
/// This class holds information about the dragged part/group data.
/// One instance of this class is created each time a player picks up a
/// part/group from the scene.
/// </summary>
public class DragGroup
{
    public DragGroup()
    {
        DraggedGroup = null;
        OcclusionGroup = null;
        IsSnapped = false;
        IsWhiteGhost = false;
        PrevScreenPos = Vector3.zero;

        // On a 1920x1080 screen this gives a shift of (-96, 108, 0), moving the dragged point left
        // of and above the touch so the finger does not cover the part; in the editor there is no
        // shift.
        float longerSide = Screen.width > Screen.height ? Screen.width : Screen.height;
        float shorterSide = Screen.width < Screen.height ? Screen.width : Screen.height;
        FingerShift = Application.isEditor ? Vector3.zero
                                            : new Vector3(-longerSide * 0.05f, shorterSide * 0.1f, 0f);

        AABBVertices = new Vector3[8];
        // Small 32x32 target for the occlusion render; GetVisibility reads it back and counts its
        // pixels.
        OcclReadbackTexture = new RenderTexture(32, 32, 16, RenderTextureFormat.ARGB32);
        OcclReadbackTexture.name = "OcclReadbackTexture";
    }

    #region Variables
    /// <summary>
    /// Group dragged. (which in fact is a copy of the picked one, since the original group
    /// is hidden while being dragged)
    /// </summary>
    public Group DraggedGroup
    {
        get;
        private set;
    }

    /// <summary>
    /// Group which was picked.
    /// (original one. the copy is the group actually dragged)
    /// </summary>
    public Group OriginalGroup
    {
        get;
        private set;
    }

    /// <summary>
    /// Second copy of OriginalGroup on the "Occlusion" layer, rebuilt by CreateOcclusionGroup
    /// whenever the original changes.
    /// </summary>
    Group OcclusionGroup;

    private Model Model
    {
        get { return Game.Instance.Model; }
    }

    /// <summary>
    /// Layer the picked group had before it was moved to "Drag"; EndDrag and Swap put it back on
    /// this layer.
    /// </summary>
    private int OriginalLayer = 0;

    public bool IsSnapped
    {
        get;
        private set;
    }

    Vector3 FingerShift;

    bool IsWhiteGhost = false;

    Vector3 PrevScreenPos = Vector3.zero;

    RenderTexture OcclReadbackTexture;

    /// <summary>
    /// -1 marks "not measured yet"; any other value is a stored green ratio from GetVisibility.
    /// </summary>
    float CachedVisibility = -1;

    Vector3[] AABBVertices;

    #endregion

    #region Functions
    /// <summary>
    /// Creates a new Group instance which is a full copy of the original one.
    /// Note: Does not place it in the scene. This must be done later with this.Model.WorkGroup.position = value;
    /// </summary>
    /// <param name="shader">The new group will use this shader for all its materials. If null, the group will use the shaders intended for the drag.</param>
    /// <param name="suffix">Will be added to the name of the new group.</param>
    Group CreateInstance(Group originalGroup, Shader shader, string suffix, bool waitForEndOfFrame = true)
    {
        // If the shown cross section would hide the picked group, it is switched off before
        // copying.
        if (Model.CrossSectionMgr
            && Model.CrossSectionMgr.isShown
            && Model.CrossSectionMgr.activeCrossSection.ShouldBeHidden(originalGroup))
        {
            Model.CrossSectionMgr.ShowCrossSection(false);
        }

        // Overwritten on every copy, which is why CreateOcclusionGroup saves and restores it.
        OriginalLayer = originalGroup.gameObject.layer;

        Group newGroup = new Group(originalGroup.name + suffix, false);

        // find all root parts (parts whose parent is NOT another part)
        List<int> rootParts = new List<int>();
        // Quadratic scan: a part is a root when no other part of the group is its transform
        // parent, so nested parts are copied through their root's hierarchy instead of twice.
        for (int i = 0; i < originalGroup.parts.Count; ++i)
        {
            Part part = originalGroup.parts[i];

            bool isRoot = true;
            for (int j = 0; j < originalGroup.parts.Count; ++j)
            {
                if (part.transform.parent == originalGroup.parts[j].transform)
                {
                    isRoot = false;
                    break;
                }
            }
            if (isRoot)
            {
                rootParts.Add(i);
            }
        }

        // create parts
        for (int i = 0; i < rootParts.Count; ++i)
        {
            // Each root is instantiated at its offset from the group position; FillGroup then
            // moves every matched part to the new group's position plus the same offset.
            Vector3 pos = originalGroup.parts[rootParts[i]].transform.position - originalGroup.position;
            Part rootPart = CreateRootPartInstance(originalGroup.parts[rootParts[i]], newGroup, pos);
            SetShader(rootPart, shader, waitForEndOfFrame);
            FillGroup(rootPart, newGroup, shader, waitForEndOfFrame, originalGroup.position);
        }

        newGroup.RecalculateBounds();
        return newGroup;
    }

    /// <summary>
    /// Creates a new Group instance which is a full copy of the original one.
    /// </summary>
    /// <param name="screenPos">Position in screen space where the new group will be placed.</param>
    /// <param name="shader">The new group will use this shader for all its materials.</param>
    /// <param name="suffix">Will be added to the name of the new group.</param>
    Group CreateInstance(Group originalGroup, Vector3 screenPos, Shader shader, string suffix)
    {
        Group dragGroup = CreateInstance(originalGroup, shader, suffix);
        dragGroup.position = GetPosition(screenPos, originalGroup);
        return dragGroup;
    }

    /// <summary>
    /// perform a recursive copy of each part of a group, by storing each part into the position
    /// of the corresponding part in the newGroup.
    /// </summary>
    void FillGroup(Part part, Group group, Shader shader, bool wait, Vector3 origGroupPos)
    {
        string cloneName = part.name;

        // Unity's Instantiate appends "(Clone)" to the root's name; it is cut from the end so the
        // copy can be matched with the original part by name.
        if (cloneName.Contains("(Clone)"))
        {
            cloneName = part.name.Substring(0, part.name.Length - "(Clone)".Length);
        }

        // Uses the OriginalGroup property, not the group passed to CreateInstance, so callers set
        // OriginalGroup first.
        Part correspondingPart = OriginalGroup.parts.Find(p => p.name == cloneName);

        if (null != correspondingPart)
        {
            group.AddPart(part);

            Transform partTransform = part.gameObject.transform;

            // offset the new copies by the same value the originals are offset from their containing group
            partTransform.position = group.position + (correspondingPart.transform.position - origGroupPos);

            for (int i = 0; i < partTransform.childCount; ++i)
            {
                Transform child = partTransform.GetChild(i);
                Part cPart = child.GetComponent<Part>();

                if (null != cPart)
                {
                    SetShader(cPart, shader, wait);
                    FillGroup(cPart, group, shader, wait, origGroupPos);
                }
                else
                {
                    // A non-part child may still hold parts deeper down, inactive ones included;
                    // each is treated like a direct child part.
                    Part[] parts = child.GetComponentsInChildren<Part>(true);
                    for (int j = parts.Length - 1; j >= 0; --j)
                    {
                        if (parts[j] != null)
                        {
                            SetShader(parts[j], shader, wait);
                            FillGroup(parts[j], group, shader, wait, origGroupPos);
                        }
                    }
                }
            }
        }
        else
        {
            // A copy with no matching original part is removed together with the parts under it,
            // so only parts of OriginalGroup survive.
            TelrotroUtils.DestroyOtherPartsInHierarchy(part);
            Object.Destroy(part.gameObject);
        }
    }

    /// <summary>
    /// Creates an instance of an Original Part.
    /// Does not copy its children. Only the parent, which is the Group.
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    Part CreateInstance(Part originalPart, Group parent, Vector3 pos)
    {
        Part newPart = Object.Instantiate(originalPart, pos, originalPart.InitRotation) as Part;
        Transform newTransform = newPart.gameObject.transform;
        // without using global scale the parent scale gets applied multiple times
        newTransform.localScale = originalPart.gameObject.transform.lossyScale;

        // Detach its children parts. This will be done anyway later on,
        // but by doing it here, we ensure that any component that originalPart
        // has in the parent hierarchy is won't appear in the newPart.
        TelrotroUtils.DestroyOtherPartsInHierarchy(newPart);

        newTransform.parent = parent.gameObject.transform;

        return newPart;
    }

    /// <summary>
    /// Creates an instance of an Original Part, keeping the part hierarchy below it,
    /// and places it under the Group.
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    Part CreateRootPartInstance(Part originalPart, Group parent, Vector3 pos)
    {
        Part newPart = Object.Instantiate(originalPart, pos, originalPart.InitRotation) as Part;
        Transform newTransform = newPart.gameObject.transform;
        // without using global scale the parent scale gets applied multiple times
        newTransform.localScale = originalPart.gameObject.transform.lossyScale;

        newTransform.parent = parent.gameObject.transform;

        return newPart;
    }

    void CreateOcclusionGroup(Group originalGroup)
    {
        ResetCachedVisibility();

        if (OcclusionGroup != null)
        {
            OcclusionGroup.SetLayer("Drag");
            OcclusionGroup.Destroy(true);
        }
        // CreateInstance would store the already "Drag" layer of the original here, so the
        // pre-drag layer is saved and restored around it.
        int savedLayer = OriginalLayer;
        // Built with the occlusion readback shader instead of drag shaders, and placed exactly on
        // the original's position.
        OcclusionGroup = CreateInstance(originalGroup, GameCamera.Instance.OcclusionReadbackShader, " [occl]");
        OriginalLayer = savedLayer;
        OcclusionGroup.SetLayer("Occlusion");
        OcclusionGroup.position = originalGroup.position;
        OcclusionGroup.Show(E_ShowStyle.Normal);
    }

    public bool BeginDrag(Group originalGroup, Vector3 screenPos)
    {
        IsSnapped = false;
        IsWhiteGhost = false;

        // Every pointer position is offset the same way in UpdateDrag, so the copy stays at a
        // fixed distance from the finger.
        screenPos += FingerShift;

        this.OriginalGroup = originalGroup;

        // hide source piece
        if (this.OriginalGroup.showStyle != E_ShowStyle.Hide)
            this.OriginalGroup.Show(E_ShowStyle.Hide);

        // create a copy of the piece with drag shaders, to be dragged around the scene
        this.DraggedGroup = CreateInstance(originalGroup, screenPos, null, " [drag]");

        if (DraggedGroup == null)
            return false;

        this.DraggedGroup.SetLayer("Drag");
        this.OriginalGroup.SetLayer("Drag");

        CreateOcclusionGroup(originalGroup);

        // With an empty work group no swap is tried and the picked group itself is dragged.
        Group nearestGroup = !Model.WorkGroup.empty ? GetNearestGroup(originalGroup.multiGroup, screenPos) : null;

        if (nearestGroup != null && nearestGroup != OriginalGroup)
        {
            // Swapping shows the new copy itself, so the delayed show below is needed only when no
            // swap happened.
            Swap(nearestGroup, screenPos, false);
        }
        else
        {
            DelayedShow(this.DraggedGroup, E_ShowStyle.Normal, false);
        }

        // The first group dropped into an empty work group fixes the work group's position.
        if (Model.WorkGroup.empty)
            Model.WorkGroup.position = OriginalGroup.position;

        if (Player.Instance.DragBegins != null)
            Player.Instance.DragBegins(OriginalGroup, DraggedGroup);

        return true;
    }

    public void UpdateDrag(Vector3 screenPos)
    {
        screenPos += FingerShift;

        // Pixel distance times frame time; at 60 fps on a 1920-wide screen the threshold below is
        // 0.192, reached by moving more than about 11.5 pixels in one frame.
        float dragSpeed = Time.deltaTime * Vector3.Distance(screenPos, PrevScreenPos);
        PrevScreenPos = screenPos;

        Vector3 newPos = GetPosition(screenPos, OriginalGroup);
        DraggedGroup.position = newPos;

        bool tutorialDrag = SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress == Tutorial.E_Progress.DragPart;

        // A single group dragged into an empty work group outside the tutorial only follows the
        // pointer: no swap, snap or ghost.
        if (!OriginalGroup.isMulti && Model.WorkGroup.empty && !tutorialDrag)
        {
            return;
        }

        {
            Group nearestGroup = GetNearestGroup(OriginalGroup.multiGroup, screenPos);

            if (nearestGroup != null && nearestGroup != OriginalGroup)
            {
                Swap(nearestGroup, screenPos, true);
            }
        }

        // Snap and ghost tests compare screen positions, so the distance is in pixels and does not
        // depend on how far the group is from the camera.
        Vector3 originalScreenPos = GameCamera.Instance.WorldCamera.WorldToScreenPoint(OriginalGroup.position);
        Vector3 draggedScreenPos = GameCamera.Instance.WorldCamera.WorldToScreenPoint(DraggedGroup.position);
        float screenDist = Vector3.Distance(originalScreenPos, draggedScreenPos);

        float fitDist, unfitDist, ghostDist;
        bool draggingTooFast = false;
        GetDragDistances(out fitDist, out unfitDist, out ghostDist);

        // A fast drag sets fitDist to 0, so Snap cannot snap this frame but can still unsnap.
        if (dragSpeed > Screen.width * 0.0001f)
        {
            draggingTooFast = true;
            fitDist = 0;
        }

        Snap(screenDist, fitDist, unfitDist);

        IsWhiteGhost = false;

        // The ghost is shown only when not snapped and the copy is within ghostDist, or always
        // during the tutorial drag step.
        if (!IsSnapped && (screenDist < ghostDist || tutorialDrag))
        {
            if (!draggingTooFast && IsTargetVisible())
            { 
                // Fades in as the copy approaches; with ghostDist 96 and a distance of 48 pixels
                // the transparency is 0.5, and in the tutorial it never drops below 0.2.
                float transparency = 1f - screenDist / ghostDist;

                if (tutorialDrag)
                {
                    transparency = Mathf.Max(transparency, 0.2f);
                }

                // A placeable spot shows the plain ghost and marks IsWhiteGhost, which lets
                // EndDrag place the group; otherwise the ghost is drawn with the second
                // SetTransparency argument set and placement is not allowed.
                if (CanBePlaced(false))
                {
                    IsWhiteGhost = true;
                    if (Options.Instance.ShowWhiteGhosts)
                    {
                        if (OriginalGroup.showStyle != E_ShowStyle.Ghost)
                            OriginalGroup.Show(E_ShowStyle.Ghost);
                        OriginalGroup.SetTransparency(transparency);
                    }
                }
                else if (Options.Instance.ShowRedGhosts)
                {
                    if (OriginalGroup.showStyle != E_ShowStyle.Ghost)
                        OriginalGroup.Show(E_ShowStyle.Ghost);
                    OriginalGroup.SetTransparency(transparency, true);
                }
            }
        }
        else if (OriginalGroup.showStyle == E_ShowStyle.Ghost)
        {
            // Leaving the ghost range hides the original again.
            OriginalGroup.Show(E_ShowStyle.Hide);
        }
    }

    void Snap(float distance, float fitDistance, float unfitDistance)
    {
        // Snapping and unsnapping use different distances; with fit 24 and unfit 144 pixels a
        // snapped group stays snapped until the copy moves more than 144 pixels away.
        if (distance < fitDistance)
        {
            if (!IsSnapped && CanBePlaced(false) && IsTargetVisible())
            {
                IsSnapped = true;
                Player.Instance.PlayUniqueSound(OriginalGroup.basePart.SnapSound);

                // The original is shown in place and the copy hidden at the end of the frame, so
                // the group appears already placed.
                DelayedShow(OriginalGroup, E_ShowStyle.Normal, true);
                DelayedShow(DraggedGroup, E_ShowStyle.Hide, false);
            }
        }
        else
        {
            if (IsSnapped && distance > unfitDistance)
            {
                IsSnapped = false;
                Player.Instance.PlayUniqueSound(OriginalGroup.basePart.UnSnapSound);

                DelayedShow(OriginalGroup, E_ShowStyle.Hide, true);
                DelayedShow(DraggedGroup, E_ShowStyle.Normal, false);
            }
        }
    }

    public void EndDrag(bool placeAnywhere)
    {
        // placeAnywhere forces placement; otherwise the group is placed only when snapped or shown
        // as a white ghost.
        bool placeInWorkspace = placeAnywhere ? true : IsSnapped || IsWhiteGhost;

        if (Player.Instance.DragEnds != null)
            Player.Instance.DragEnds(OriginalGroup, DraggedGroup, placeInWorkspace);

        if (placeInWorkspace)
        {
            // A snapped drop into a non-empty work group already played its snap sound in Snap, so
            // it is played here only in the other cases.
            if (Model.WorkGroup.empty || !IsSnapped)
            {
                Player.Instance.PlayUniqueSound(OriginalGroup.basePart.SnapSound);
            }

            OriginalGroup.Show(E_ShowStyle.Normal);

            Model.AddToWorkGroup(OriginalGroup, E_ChangeWG_Reason.Drag);
        }
        else
        {
            if (OriginalGroup.showStyle != E_ShowStyle.Hide)
                OriginalGroup.Show(E_ShowStyle.Hide);

            // A rejected drop leaves the original hidden and puts it back on its pre-drag layer.
            OriginalGroup.SetLayer(OriginalLayer);
        }

        DraggedGroup.Destroy(true);
        DraggedGroup = null;

        OcclusionGroup.Destroy(true);
        OcclusionGroup = null;
    }

    const float visibleThreshold = 0.03f;

    void GetDragDistances(out float fitDist, out float unfitDist, out float ghostDist)
    {
        // Scales the thresholds with zoom; a narrower field of view than the default gives a
        // larger pixel threshold.
        float distScale = GameCamera.Instance.CurrentFov / GameCamera.Instance.DefaultFov;

        // Screen.width / 80 is integer division before the float divide; at width 1920 and default
        // FOV fit is 24, unfit 144 and ghost 96 pixels.
        fitDist = Screen.width / 80 / distScale;
        unfitDist = fitDist * 6;
        ghostDist = Screen.width / 20 / distScale;
    }

    bool IsWithinFitDist()
    {
        Vector3 originalScreenPos = GameCamera.Instance.WorldCamera.WorldToScreenPoint(OriginalGroup.position);
        Vector3 draggedScreenPos = GameCamera.Instance.WorldCamera.WorldToScreenPoint(DraggedGroup.position);
        float screenDist = Vector3.Distance(originalScreenPos, draggedScreenPos);

        float fitDist, unfitDist, ghostDist;
        GetDragDistances(out fitDist, out unfitDist, out ghostDist);

        return screenDist < unfitDist;
    }

    Group GetNearestGroup(MultiGroup multiGroup, Vector3 screenPos)
    {
        // No multi-group or a single member means the current group is kept; otherwise the result
        // is null when no member wins.
        if (multiGroup == null || multiGroup.groups.Count == 1)
            return OriginalGroup;

        // The current drag distance is the starting value to beat, and when the current group is
        // not placeable any placeable member wins regardless of distance.
        float minDist = Vector3.Distance(DraggedGroup.position, OriginalGroup.position);
        bool minDistPlaceable = CanBePlaced(false);
        Group nearestGroup = null;

        for (int i = 0; i < multiGroup.groups.Count; ++i)
        {
            Vector3 newPos = GetPosition(screenPos, multiGroup.groups[i]);
            // Candidate distances are multiplied by 1.15, so another member must be clearly closer
            // than the current group before a swap happens.
            float newDist = Vector3.Distance(newPos, multiGroup.groups[i].position) * 1.15f;
            if (newDist < minDist || !minDistPlaceable)
            {
                bool placeable = multiGroup.groups[i].CanBePlaced(false);
                if (placeable)
                {
                    minDist = newDist;
                    nearestGroup = multiGroup.groups[i];
                    minDistPlaceable = placeable;
                }
            }
        }
        return nearestGroup;
    }

    public bool CanBePlaced(bool checkRequiredParts)
    {
        bool placeable = OriginalGroup.CanBePlaced(checkRequiredParts);
        if(!checkRequiredParts)
            return placeable;

        return placeable;
    }

    /// <summary>
    /// Hides and relayers the current original, destroys its copy and rebuilds the copy and the
    /// occlusion group for the new original, which also resets the cached visibility.
    /// </summary>
    void Swap(Group newOriginalGroup, Vector3 screenPos, bool playSound)
    {
        if (OriginalGroup.showStyle != E_ShowStyle.Hide)
            OriginalGroup.Show(E_ShowStyle.Hide);

        DraggedGroup.Destroy(true);
        // A new group starts unsnapped, so Snap must test again against its own position.
        IsSnapped = false;

        OriginalGroup.SetLayer(OriginalLayer);

        Group prevOriginalGroup = OriginalGroup;

        this.OriginalGroup = newOriginalGroup;

        // create a copy of the piece with drag shaders, to be dragged around the scene
        this.DraggedGroup = CreateInstance(newOriginalGroup, screenPos, null, " [drag]");
        this.DraggedGroup.SetLayer("Drag");
        this.OriginalGroup.SetLayer("Drag");

        CreateOcclusionGroup(newOriginalGroup);

        if (playSound)
        {
            Player.Instance.PlayUniqueSound(newOriginalGroup.basePart.RotateSound);
        }

        DraggedGroup.Show(E_ShowStyle.Normal);

        if (Player.Instance.DragSwaps != null)
            Player.Instance.DragSwaps(prevOriginalGroup, DraggedGroup, newOriginalGroup);
    }

    /// <summary>
    /// A target counts as visible when at least 3% of the counted pixels are green.
    /// </summary>
    bool IsTargetVisible()
    {
        float visibility = GetCachedVisibility();
        return visibility >= visibleThreshold;
    }

    float GetCachedVisibility()
    {
        // Measured once per occlusion group: ResetCachedVisibility is called only from
        // CreateOcclusionGroup, so the value stays fixed until BeginDrag or Swap builds a new one.
        if (CachedVisibility == -1)
        {
            CachedVisibility = GetVisibility();
        }
        return CachedVisibility;
    }

    void ResetCachedVisibility()
    {
        CachedVisibility = -1;
    }

    float GetVisibility()
    {
        {
            // Applied without waiting for the end of frame, so the occlusion copy already has the
            // readback shader when it is rendered below.
            SetShader(OcclusionGroup, GameCamera.Instance.OcclusionReadbackShader, false);
            Camera camera = GameCamera.Instance.CurrentCamera;

            Vector3 groupDir = OcclusionGroup.bounds.center - camera.transform.position;
            // Depth of the group's centre along the camera's forward axis, used both for the
            // camera offset and for the field of view.
            float groupDist = Vector3.Dot(groupDir, camera.transform.forward);

            // The eight corners of the group bounds are projected to screen space to find the
            // group's extreme points vertically and horizontally.
            CameraUtils.GetBoundingVertices(OcclusionGroup.bounds, ref AABBVertices);
            CameraUtils.ProjectBoundsIntoScreenCoords(ref AABBVertices, camera);

            Vector3 topMin, topMax;
            CameraUtils.FindMinAndMaxFromScreenAABBsVertical(AABBVertices, out topMin, out topMax);

            Vector3 rightMin, rightMax;
            CameraUtils.FindMinAndMaxFromScreenAABBsHorizontal(AABBVertices, out rightMin, out rightMax);

            topMin = camera.ScreenToWorldPoint(topMin);
            topMax = camera.ScreenToWorldPoint(topMax);
            rightMin = camera.ScreenToWorldPoint(rightMin);
            rightMax = camera.ScreenToWorldPoint(rightMax);

            Vector3 topMinDir = (topMin - camera.transform.position).normalized;
            Vector3 topMaxDir = (topMax - camera.transform.position).normalized;
            Vector3 rightMinDir = (rightMin - camera.transform.position).normalized;
            Vector3 rightMaxDir = (rightMax - camera.transform.position).normalized;

            Vector3 furthestPointOnRT = CameraUtils.FindFurthermostPoint(AABBVertices);

            //remove overshooting
            Vector3 centerScreenPoint = camera.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, furthestPointOnRT.z * 0.95f));

            float msqTop = Vector3.Dot(topMin - centerScreenPoint, camera.transform.forward);
            float modTop = Vector3.Dot(camera.transform.forward * msqTop, topMinDir);

            float msqBottom = Vector3.Dot(topMax - centerScreenPoint, camera.transform.forward);
            float modBottom = Vector3.Dot(camera.transform.forward * msqBottom, topMaxDir);

            float msqRight = Vector3.Dot(rightMin - centerScreenPoint, camera.transform.forward);
            float modRight = Vector3.Dot(camera.transform.forward * msqRight, rightMinDir);

            float msqLeft = Vector3.Dot(rightMax - centerScreenPoint, camera.transform.forward);
            float modLeft = Vector3.Dot(camera.transform.forward * msqLeft, rightMaxDir);

            // Each extreme point is moved along its own view ray by the forward distance between
            // it and the reference point.
            topMin += topMinDir * (-modTop);
            topMax += topMaxDir * (-modBottom);
            rightMax += rightMaxDir * (-modLeft);
            rightMin += rightMinDir * (-modRight);

            // trim width
            float horOffsToCenter0 = Vector3.Dot(topMin - centerScreenPoint, camera.transform.right);
            topMin += camera.transform.right * (-horOffsToCenter0);

            float horOffsToCenter1 = Vector3.Dot(topMax - centerScreenPoint, camera.transform.right);
            topMax += camera.transform.right * (-horOffsToCenter1);

            //trim height
            float vertOffsToCenter0 = Vector3.Dot(rightMin - centerScreenPoint, camera.transform.up);
            rightMin += camera.transform.up * (-vertOffsToCenter0);

            float vertOffsToCenter1 = Vector3.Dot(rightMax - centerScreenPoint, camera.transform.up);
            rightMax += camera.transform.up * (-vertOffsToCenter1);

            // The larger of width and height becomes the size the readback camera must frame.
            float width = (topMin - topMax).magnitude;
            float height = (rightMax - rightMin).magnitude;

            float size = (width >= height ? width : height);

            // Offset from the camera's axis to the bounds centre; moving the render position by it
            // centres the group in the readback image.
            Vector3 boundsOfs = OcclusionGroup.bounds.center - (camera.transform.position + camera.transform.forward * groupDist);
            // The field of view is chosen just wide enough to cover size at groupDist.
            float ofsFov = CameraUtils.GetFOVtoObserve(OcclusionGroup.bounds.center, size, groupDist);

            GameCamera.Instance.RenderWithOcclReadbackShader(OcclReadbackTexture, ofsFov, camera.transform.position + boundsOfs, camera.transform.rotation);

            int greenPixels, redPixels;
            CountPixels(OcclReadbackTexture, out greenPixels, out redPixels);

            // The texture is released after each read.
            OcclReadbackTexture.Release();

            int sum = greenPixels + redPixels;
            // Ratio of green to all counted pixels; e.g. 30 green and 70 red give 0.3. With no
            // green or red pixels at all the result is 1, which counts as visible.
            return sum > 0 ? (float)greenPixels / (float)sum : 1f;
        }
    }

    void CountPixels(RenderTexture texture, out int greenPixels, out int redPixels, Vector2 min, Vector2 max)
    {
        greenPixels = redPixels = 0;

        // The rectangle is read from min up to, not including, max; an empty or inverted rectangle
        // returns zero counts.
        int xMin = (int)min.x;
        int xMax = (int)max.x;
        int yMin = (int)min.y;
        int yMax = (int)max.y;

        int width = xMax - xMin;
        int height = yMax - yMin;
        if (width <= 0 || height <= 0)
        {
            return;
        }
        Color[] buffer = RenderUtils.GetPixels(texture, xMin, yMin, width, height, false);
        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < height; ++y)
            {
                // The buffer is row-major: pixel (x, y) is at index x + y * width.
                Color c = buffer[x + y * width];
                // A pixel counts only when one channel is exactly 1 and the other two are below
                // 0.05; other colours, such as background or blended edges, are in neither count.
                if (c.g == 1 && c.r < 0.05f && c.b < 0.05f)
                {
                    ++greenPixels;
                }
                else if (c.r == 1 && c.g < 0.05f && c.b < 0.05f)
                {
                    ++redPixels;
                }
            }
        }
    }

    void CountPixels(RenderTexture texture, out int greenPixels, out int redPixels)
    {
        greenPixels = redPixels = 0;

        int width = texture.width;
        int height = texture.height;

        Color[] buffer = RenderUtils.GetPixels(texture, 0, 0, width, height, false);
        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < height; ++y)
            {
                Color c = buffer[x + y * width];
                if (c.g == 1 && c.r < 0.05f && c.b < 0.05f)
                {
                    ++greenPixels;
                }
                else if (c.r == 1 && c.g < 0.05f && c.b < 0.05f)
                {
                    ++redPixels;
                }
            }
        }
    }

    void ConvertScreenToTextureSpace(int texWidth, int texHeight, Vector2 inMin, Vector2 inMax, out Vector2 min, out Vector2 max)
    {
        // Scales screen pixels to texture pixels; e.g. on a 1920-wide screen with a 32-wide
        // texture, x = 960 maps to 16.
        min.x = (int)(inMin.x * (texWidth / (float)Screen.width));
        max.x = (int)(inMax.x * (texWidth / (float)Screen.width));
        min.y = (int)(inMin.y * (texHeight / (float)Screen.height));
        max.y = (int)(inMax.y * (texHeight / (float)Screen.height));

        // Results are clamped to the last valid pixel, so a rectangle reaching past the screen
        // edge is cut to the texture.
        min.x = Mathf.Clamp(min.x, 0, texWidth - 1);
        max.x = Mathf.Clamp(max.x, 0, texWidth - 1);
        min.y = Mathf.Clamp(min.y, 0, texHeight - 1);
        max.y = Mathf.Clamp(max.y, 0, texHeight - 1);
    }

    void DelayedShow(Group group, E_ShowStyle style, bool setMaterials)
    {
        // Runs on the Model's coroutine host.
        Model.StartCoroutine(_DelayedShow(group, style, setMaterials));
    }

    IEnumerator _DelayedShow(Group group, E_ShowStyle style, bool setMaterials)
    {
        // The show style changes only after the current frame has rendered.
        yield return new WaitForEndOfFrame();
        group.Show(style, setMaterials);
    }

    public void SetShader(Group group, Shader shader, bool waitForEndOfFrame = true)
    {
        for (int i = 0; i < group.parts.Count; ++i)
        {
            SetShader(group.parts[i], shader, waitForEndOfFrame);
        }
    }

    void SetShader(Part part, Shader shader, bool waitForEndOfFrame = true)
    {
        if (part == null)
            return;

        Player.Instance.StartCoroutine(_SetShader(part, shader, waitForEndOfFrame));
    }

    IEnumerator _SetShader(Part part, Shader shader, bool waitForEndOfFrame)
    {
        // Without the wait the shader changes at the first coroutine step.
        if (waitForEndOfFrame)
            yield return new WaitForEndOfFrame();

        // Checked after the wait because FillGroup or EndDrag may have destroyed the part in
        // between.
        if (part != null)
        {
            var renderers = part.GetComponentsInChildren<Renderer>(false);
            for (int i = 0; i < renderers.Length; i++)
            {
                SetShader(renderers[i], shader);
            }
        }
    }

    void SetShader(Renderer renderer, Shader shader)
    {
        // The renderer's material array is copied, changed locally and written back only if a
        // shader really changed.
        var materials = renderer.materials;
        int materialsLen = materials.Length;
        bool changed = false;

        for (int j = 0; j < materialsLen; j++)
        {
            // A null shader means the drag shader matching the material's current shader; once a
            // match is found it is kept in shader for the rest of this renderer's materials.
            if (shader == null)
            {
                shader = Model.GetDragShader(materials[j].shader);
            }
            if (shader == null)
                continue;

            if (materials[j].shader != shader)
            {
                materials[j].shader = shader;
                changed = true;
            }
        }

        if (changed)
        {
            renderer.sharedMaterials = materials;
        }
    }

    Vector3 GetPosition(Vector3 screenPos, Group originalGroup)
    {
        // Moves the bounds centre, not the pivot, under the pointer, and then takes back the
        // offset to get the group position.
        Vector3 boundsOffset = originalGroup.bounds.center - originalGroup.position;
        Vector3 worldPos = ScreenPosToWorld(screenPos, boundsOffset, originalGroup);
        Vector3 dragPos = worldPos - boundsOffset;
        return dragPos;
    }

    Vector3 ScreenPosToWorld(Vector3 screenPos, Vector3 ofs, Group originalGroup)
    {
        Transform worldCamT = GameCamera.Instance.WorldCamera.transform;

        // Closest point on the camera's forward ray to the group's centre; its distance from the
        // camera equals the centre's depth along the view axis.
        Vector3 closest = ClosestPoint.PointRay(originalGroup.position + ofs, worldCamT.position, worldCamT.forward);

        // Using that depth as screen z keeps the dragged copy on the plane through the original
        // group's centre, so it does not move nearer or farther while dragged.
        screenPos.z = (closest - GameCamera.Instance.WorldCamera.transform.position).magnitude;

        return GameCamera.Instance.WorldCamera.ScreenToWorldPoint(screenPos);
    }
    #endregion
}
