/*
 * Drives the main scene camera from a pluggable camera mode and renders extra views into textures.
 * Each unpaused frame, the active CameraMode (orbit or box view, switched by model events from
 * Game) supplies a target transform, which is copied onto this object only when it moved, while
 * the field of view eases toward DesiredFov. Movement raises CameraTransformUpdate, and the first
 * still frame after movement prepares the part selector's area scan and raises
 * OnCameraUpdateFinished. The render helpers place the texture, occlusion, color picker, photo and
 * shadow cameras from the current view or a group's bounds and render them once, optionally
 * lending out the main camera's light.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game state camera script which build orbit-style scene camera controls.
/// </summary>
public class GameCamera : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; other code reaches the camera controller through it.
    /// </summary>
    static public GameCamera Instance { get; private set; }

    public UnityEngine.Camera WorldCamera { get; private set; }

    /// <summary>
    /// Either WorldCamera or BoxCamera; SetCurrentCamera keeps only this camera's GameObject
    /// active.
    /// </summary>
    public UnityEngine.Camera CurrentCamera { get; private set; }

    public Camera BoxCamera;

    public Camera TextureCamera;
    public Camera OcclusionCamera;
    public Camera ManualCamera;
    public Camera ShadowCamera;
    public Camera ColorPickerCamera;
    public Camera PhotoCamera;
    public Camera StickerCamera;

    /// <summary>
    /// Degrees; the horizontal limits are pushed to the auto-rotate component on every unpaused
    /// frame.
    /// </summary>
    public Vector2 m_HorizontalAngleLimits = new Vector2(-360, 360);
    public Vector2 m_VerticalAngleLimits = new Vector2(-90, 90);

    public Background Background;

    public Shader OcclusionReadbackShader;

    /// <summary>
    /// Target field of view and the Lerp rate used by UpdateFov; ChangeFovSpeed stays 0 until
    /// SetFov is called, which makes Lerp leave the value unchanged.
    /// </summary>
    private float DesiredFov, ChangeFovSpeed;

    /// <summary>
    /// True from a frame where the camera moved until the first frame it stands still, so the
    /// finished notification fires once per movement.
    /// </summary>
    private bool CallUpdateFinished = false;
    private Texture DefaultBackground;

    private MFTelrotroPostFX PostFX_World;
    private MFTelrotroPostFX PostFX_Box;

    public CameraAutoRotate autoRotate { get { return m_CameraAutoRotate; } }

    public float DefaultFov { get; private set; }

    public float CurrentFov { get { return CurrentCamera.fieldOfView; } }

    /// <summary>
    /// Zero unless the active mode is the orbit mode.
    /// </summary>
    public Vector3 Pan { get { return (CameraMode as CameraModeOrbit) != null ? (CameraMode as CameraModeOrbit).Pan : Vector3.zero; } }

    public Transform Transform { get; private set; }
    private Dictionary<E_CameraMode, CameraMode> Modes = new Dictionary<E_CameraMode, CameraMode>();

    /// <summary>
    /// Last applied target pose, compared against each new mode target to skip frames where nothing
    /// changed.
    /// </summary>
    private Vector3 PrevPos = Vector3.zero;
    private Quaternion PrevRot = Quaternion.identity;

    public DepthOfField34 DofEffect { get; private set; }

    private Model model { get { return Game.Instance.Model; } }
    private CameraMode CameraMode;

    /// <summary>
    /// Local pose of the main camera light under WorldCamera, cached so it can be restored after
    /// the light is lent elsewhere.
    /// </summary>
    private Quaternion m_MainCameraLightLRot = Quaternion.identity;
    private Vector3 m_MainCameraLightLPos = Vector3.zero;

    private CameraAutoRotate m_CameraAutoRotate;

    private Light m_MainCameraLight = null;

    public delegate void CameraTransformDelegate(Camera camera);
    /// <summary>
    /// Raised with CurrentCamera on each frame the camera is moved to a new transform.
    /// </summary>
    public CameraTransformDelegate CameraTransformUpdate;

    public delegate void OnCameraUpdateFinishedDelegate(Camera camera);
    /// <summary>
    /// Raised with CurrentCamera on the first frame the camera comes to rest after moving.
    /// </summary>
    public OnCameraUpdateFinishedDelegate OnCameraUpdateFinished;

    public delegate void CurrentCameraChangedDelegate(Camera cameraPrev);
    /// <summary>
    /// Raised with the previous camera, only when SetCurrentCamera actually switches cameras.
    /// </summary>
    public CurrentCameraChangedDelegate CurrentCameraChanged;

    #region MonoBehaviour implement

    private void Awake()
    {
        Instance = this;
        WorldCamera = Camera.main;
        CurrentCamera = WorldCamera;
        Transform = transform;
        DefaultFov = WorldCamera.fieldOfView;
        DesiredFov = WorldCamera.fieldOfView;

        // Model changes switch the camera mode and refresh the background, so the mode is set from
        // these events rather than from Start.
        Game.Instance.ModelPostChange += ModelPostChange;
        Game.Instance.ModelShowBox += ModelShowBox;

        // Only these two modes are registered; SetMode and the orbit reset methods look them up by
        // key.
        Modes.Add(E_CameraMode.Orbit, new CameraModeOrbit());
        Modes.Add(E_CameraMode.BoxView, new CameraModeBoxView());

        // Falls back to the shader found by name when none was assigned in the inspector.
        if (null == OcclusionReadbackShader)
        {
            OcclusionReadbackShader = Shader.Find("Telrotro/Occlusion readback");
        }

        PostFX_World = WorldCamera.GetComponent<MFTelrotroPostFX>();
        PostFX_Box = BoxCamera.GetComponent<MFTelrotroPostFX>();

        DofEffect = WorldCamera.GetComponent<DepthOfField34>();
    }

    private void Start()
    {
        // Start runs after every Awake, so PostFX_World and PostFX_Box are already looked up when
        // the texture is pushed to them.
        SetBackground();
        m_CameraAutoRotate = gameObject.GetComponent<CameraAutoRotate>();
        // Does nothing until a mode has been set, because UpdateCamera checks CameraMode.
        UpdateCamera();


        if (null == ShadowShader)
        {
            ShadowShader = Shader.Find("Telrotro/Shadow");
        }
        if (null != ShadowCamera)
        {
            // An empty tag string makes the replacement shader apply to every object the shadow
            // camera renders.
            ShadowCamera.SetReplacementShader(ShadowShader, string.Empty);
        }
    }

    private void OnDestroy()
    {
        // Each registered mode is destroyed before the singleton reference is cleared.
        foreach (var x in Modes)
        {
            x.Value.Destroy();
        }

        Instance = null;
    }

    private void SetBackground()
    {
        if (Background == null)
        {
            return;
        }

        // Without a model, or with an empty name, the background name is set to null.
        if (model && !String.IsNullOrEmpty(model.CurrentBackgroundTextureName))
        {
            Background.BackgroundTextureName = model.CurrentBackgroundTextureName;
        }
        else
        {
            Background.BackgroundTextureName = null;
        }

        // Both post-effects receive the same texture, and the as cast yields null when the
        // background texture is not a Texture2D.
        if (null != PostFX_World)
        {
            PostFX_World.BackgroundTex = Background.BackgroundTexture as Texture2D;
        }
        if (null != PostFX_Box)
        {
            PostFX_Box.BackgroundTex = Background.BackgroundTexture as Texture2D;
        }
    }

    private void Update()
    {
        // A time scale near zero counts as paused, so neither the angle limits nor the camera
        // transform are updated.
        if (Time.timeScale < float.Epsilon)
        {
            return;
        }
        if (null != autoRotate)
        {
            autoRotate.SetHorizontalAngleLimits(m_HorizontalAngleLimits);
        }

        UpdateCamera();
    }

    #endregion

    #region public

    public bool SetMode(E_CameraMode mode)
    {
        if (CameraMode != null)
        {
            // The outgoing mode is deactivated before the new one is looked up.
            CameraMode.Deactivate();
        }

        CameraMode = Modes[mode];

        if (CameraMode == null)
        {
            return false;
        }

        //update black board desire
        Player.Instance.BlackBoard.Desire.Reset(CameraMode.GetDefaultWorldTransform());

        // Activation comes after the player's desire has been reset to the new mode's default
        // transform.
        CameraMode.Activate();

        return true;
    }

    public enum E_CameraId
    {
        World = 0,
        Box = 1,
    }

    public void SetCurrentCamera(E_CameraId cameraId)
    {
        // The outgoing camera is disabled first; if the same camera is chosen again, it is
        // re-enabled below and no change event fires.
        CurrentCamera.gameObject.SetActive(false);

        Camera prevCamera = CurrentCamera;

        switch (cameraId)
        {
            // Any value other than Box selects the world camera.
            default:
            case E_CameraId.World:
                CurrentCamera = WorldCamera;
                break;
            case E_CameraId.Box:
                CurrentCamera = BoxCamera;
                break;
        }

        CurrentCamera.gameObject.SetActive(true);

        if (prevCamera != CurrentCamera
            && CurrentCameraChanged != null)
        {
            CurrentCameraChanged(prevCamera);
        }
    }

    private void UpdateCamera()
    {
        if (CameraMode != null)
        {
            // The transform is applied first, then the field of view, within the same frame.
            CollideCamera();
            UpdateFov();
        }
    }

    public void ResetOrbitCamera()
    {
        if (Modes[E_CameraMode.Orbit] == CameraMode)
        {
            // Zoom, pan and a forced reset are requested, and UpdateCamera runs at once rather
            // than waiting for the next Update.
            Player.Instance.BlackBoard.Desire.ResetZoom = true;
            Player.Instance.BlackBoard.Desire.ResetPan = true;
            Player.Instance.BlackBoard.Desire.ForceReset = true;
            UpdateCamera();
        }
    }

    public void RevertOrbitCameraAfterReset()
    {
        if (Modes[E_CameraMode.Orbit] == CameraMode)
        {
            // Same as ResetOrbitCamera but with the zoom and pan resets turned off, while still
            // forcing a reset.
            Player.Instance.BlackBoard.Desire.ResetZoom = false;
            Player.Instance.BlackBoard.Desire.ResetPan = false;
            Player.Instance.BlackBoard.Desire.ForceReset = true;
            UpdateCamera();
        }
    }

    public void ResetOrbitCameraView()
    {
        if (Modes[E_CameraMode.Orbit] == CameraMode)
        {
            // Only sets the flag, without an immediate UpdateCamera; it is read on a later update.
            Player.Instance.BlackBoard.Desire.ResetView = true;
        }
    }

    #endregion

    #region private

    private void CollideCamera()
    {
        Transform NewTransform;
        NewTransform = CameraMode.GetWorldTransform();
        // A mode may return no transform, in which case the camera stays where it is.
        if (NewTransform)
        {
            bool posEqual = (NewTransform.position - PrevPos).sqrMagnitude <= float.Epsilon;
            // Rotation counts as unchanged when the quaternion w components are approximately
            // equal; the other components are not compared.
            bool rotEqual = Mathf.Approximately(PrevRot.w, NewTransform.rotation.w);
            if (posEqual && rotEqual)
            {
                // Example: the camera moves on frames 1 to 3 and stops on frame 4, so frame 4
                // prepares the area scan texture and raises OnCameraUpdateFinished, and frames 5
                // onward do nothing until it moves again.
                if (CallUpdateFinished)
                {
                    CallUpdateFinished = false;
                    Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(0);
                    if (OnCameraUpdateFinished != null)
                    {
                        OnCameraUpdateFinished(CurrentCamera);
                    }
                }
                return;
            }

            // The new transform is saved, so the next frame compares the new target against where
            // the camera is placed now.
            PrevPos = NewTransform.position;
            PrevRot = NewTransform.rotation;

            Transform.position = NewTransform.position;
            Transform.rotation = NewTransform.rotation;

            CallUpdateFinished = true;
            if (CameraTransformUpdate != null)
            {
                CameraTransformUpdate(CurrentCamera);
            }
        }
    }

    private void UpdateFov()
    {
        // Example: a fov of 60, DesiredFov 40, ChangeFovSpeed 5 and deltaTime 0.02 give t = 0.1
        // and a new fov of 58; the steps shrink, so once the values are approximately equal the
        // fov snaps to exactly 40.
        if (CurrentCamera.fieldOfView != DesiredFov)
        {
            if (!Mathf.Approximately(CurrentCamera.fieldOfView, DesiredFov))
            {
                CurrentCamera.fieldOfView = Mathf.Lerp(CurrentCamera.fieldOfView, DesiredFov, Time.deltaTime * ChangeFovSpeed);
            }
            else
            {
                CurrentCamera.fieldOfView = DesiredFov;
            }
        }
    }

    #endregion

    #region model events

    private void ModelPostChange(Model newModel)
    {
        SetMode(E_CameraMode.Orbit);
        SetBackground();
    }

    private void ModelShowBox(Model newModel)
    {
        SetMode(E_CameraMode.BoxView);
        SetBackground();
    }

    private void ModelHideBox(Model model)
    {
        SetMode(E_CameraMode.Orbit);
    }

    #endregion

    public void Reset()
    {
        // Only WorldCamera's fov is reset, and DesiredFov takes CurrentCamera's fov, which matches
        // it when the world camera is current, so UpdateFov has nothing left to change.
        WorldCamera.fieldOfView = DefaultFov;
        DesiredFov = CurrentFov;

        Transform NewTransform = CameraMode.GetDefaultWorldTransform();
        if (NewTransform)
        {
            Transform.position = NewTransform.position;
            Transform.rotation = NewTransform.rotation;
            // Clearing the previous pose makes the next CollideCamera see a change and reapply the
            // mode's transform, raising the transform and finished events, unless the target sits
            // at the origin with a matching rotation.
            PrevPos = Vector3.zero;
            PrevRot = Quaternion.identity;
        }
    }

    public void SetFov(float fov, float speed)
    {
        // speed is the per-second Lerp factor used by UpdateFov, and a speed of 0 halts the
        // transition.
        DesiredFov = fov;
        ChangeFovSpeed = speed;
    }

    /// <summary>
    /// Places the texture camera at the default view shifted by offset and aims it at target. It
    /// then rotates around target by customAngles in degrees: x about the camera's right axis, y
    /// about world up and z about its forward axis. Finally it moves the camera along the line to
    /// target so it sits exactly distance away.
    /// </summary>
    public void SetupRenderToTexture(Transform defaultTransform, Vector3 offset, Vector3 target, float distance, Vector3 customAngles)
    {
        Transform trans = TextureCamera.transform;
        trans.position = defaultTransform.position + offset;
        trans.rotation = defaultTransform.rotation;
        trans.LookAt(target);
        trans.RotateAround(target, trans.right, customAngles.x);
        trans.RotateAround(target, Vector3.up, customAngles.y);
        trans.RotateAround(target, trans.forward, customAngles.z);
        // RotateAround keeps the distance to target unchanged, so this final step is what sets it;
        // with distance 5 the camera ends 5 units from target along its current viewing line.
        Vector3 dir = (target - trans.position).normalized;
        trans.position = target - dir * distance;
    }

    public void SetupRenderToTexture(Vector3 target, float distance)
    {
        // Keeps the current camera's viewing direction toward target but at the given distance,
        // and copies its rotation, so the texture shows the same angle closer or farther.
        Vector3 toCamDir = (CurrentCamera.transform.position - target).normalized;
        TextureCamera.transform.position = target + toCamDir * distance;
        TextureCamera.transform.rotation = CurrentCamera.transform.rotation;
    }

    public void SetupRenderToTexture(Group group)
    {
        if (group == null)
            return;

        Vector3 center = group.bounds.center;

        // while it's not exactly as I see in my head (since point of interest is the bounds center, not projected)
        // it's "good enough"
        Vector3 toCamDir = (CurrentCamera.transform.position - center).normalized;

        // The whole group is fitted using its bounds diagonal plus 10 percent and the texture
        // camera's field of view.
        float thumbModelBoundsSize = group.bounds.size.magnitude;
        float distance = TelrotroUtils.GetDistanceToFit(TextureCamera.fieldOfView, thumbModelBoundsSize * 1.1f);

        TextureCamera.transform.position = center + toCamDir * distance;
        TextureCamera.transform.rotation = CurrentCamera.transform.rotation;
    }

    public void SetupRenderToTexture(bool orthoProjection)
    {
        if (TextureCamera.orthographic != orthoProjection)
        {
            TextureCamera.orthographic = orthoProjection;
        }
        // Both local and world pose are copied, and the world assignments come last, so they
        // decide the final placement.
        TextureCamera.transform.localPosition = WorldCamera.transform.localPosition;
        TextureCamera.transform.localRotation = WorldCamera.transform.localRotation;
        TextureCamera.transform.position = WorldCamera.transform.position;
        TextureCamera.transform.rotation = WorldCamera.transform.rotation;
    }

    /// <summary>
    /// On first use, looks up and caches the world camera's child light. It then either detaches
    /// the light (borrrow true) or reattaches it to WorldCamera at its cached local pose. Returns
    /// false when no light is found, or when reattaching without a WorldCamera.
    /// </summary>
    public bool BorrowLightFromMainCameraToTextureCamera(bool borrrow)
    {
        bool returnValue = false;

        if (null == m_MainCameraLight)
        {
            // The world camera is activated briefly because GetComponentInChildren skips inactive
            // objects by default, and its previous active state is restored afterwards.
            bool mainCameraPrevActiveState = WorldCamera.gameObject.activeSelf;

            WorldCamera.gameObject.SetActive(true);
            m_MainCameraLight = WorldCamera.gameObject.GetComponentInChildren<Light>();

            if (null != m_MainCameraLight)
            {
                m_MainCameraLightLRot = m_MainCameraLight.transform.localRotation;
                m_MainCameraLightLPos = m_MainCameraLight.transform.localPosition;
            }

            WorldCamera.gameObject.SetActive(mainCameraPrevActiveState);
        }

        if (null != m_MainCameraLight)
        {
            if (borrrow)
            {
                m_MainCameraLight.transform.parent = null;
                returnValue = true;
            }
            else
            {
                if (null != WorldCamera)
                {
                    m_MainCameraLight.transform.parent = WorldCamera.transform;
                    m_MainCameraLight.transform.localPosition = m_MainCameraLightLPos;
                    m_MainCameraLight.transform.localRotation = m_MainCameraLightLRot;
                    returnValue = true;
                }
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Reparents the cached light under desiredTransform with the local pose it had under the world
    /// camera and enables it; returns false when no light has been cached yet by
    /// BorrowLightFromMainCameraToTextureCamera.
    /// </summary>
    public bool LinkMainCamerasLightToDesiredCamera(Transform desiredTransform)
    {
        bool returnValue = false;

        if (null != m_MainCameraLight)
        {
            m_MainCameraLight.transform.parent = desiredTransform;
            m_MainCameraLight.transform.localPosition = m_MainCameraLightLPos;
            m_MainCameraLight.transform.localRotation = m_MainCameraLightLRot;
            m_MainCameraLight.enabled = true;
            returnValue = true;
        }

        return returnValue;
    }

    /// <summary>
    /// Renders group into texture with the texture camera and returns false for a null texture or
    /// group. With defaultView, the group is framed from the model's default camera using the base
    /// part's thumbnail angle; otherwise it is framed from the current camera's direction.
    /// </summary>
    public bool RenderToTexture(RenderTexture texture, Group group, bool defaultView, bool orthoProjection = false, Shader customShader = null)
    {
        if (texture == null || group == null)
            return false;

        // calc distance
        float thumbModelBoundsSize = group.bounds.size.magnitude;
        // Example: a bounds diagonal of 2 asks for the distance that fits 2.2 units in the texture
        // camera's field of view.
        float distance = TelrotroUtils.GetDistanceToFit(TextureCamera.fieldOfView, thumbModelBoundsSize * 1.1f);

        if (TextureCamera.orthographic != orthoProjection)
        {
            TextureCamera.orthographic = orthoProjection;
        }

        // setup transform
        if (defaultView)
        {
            // The offset from the model center to the group center shifts the default camera so
            // the group sits where the model center would.
            Vector3 offset = group.bounds.center - model.bounds.center;
            SetupRenderToTexture(model.CameraDefault, offset, group.bounds.center, distance, group.basePart.ThumbnailAngle);
        }
        else
        {
            SetupRenderToTexture(group.bounds.center, distance);
        }

        // Fit to screen when ortho projection, group has to be aligned
        if (orthoProjection)
        {
            // The orthographic size comes from the group's bounds measured in camera space, so the
            // camera must already be placed by the step above.
            Bounds cameraSpaceBounds = TelrotroUtils.ComputeBoundsOfAABB(group.bounds, TextureCamera.worldToCameraMatrix);

            // Picks the half-height that fits both axes. For example, with aspect 2, a half-height
            // of 1 and a half-width of 3 give 1*2 < 3, so the size is 3/2 = 1.5.
            float orthoSize = cameraSpaceBounds.extents.y * TextureCamera.aspect > cameraSpaceBounds.extents.x
            ? cameraSpaceBounds.extents.y
            : cameraSpaceBounds.extents.x / TextureCamera.aspect;

            TextureCamera.orthographicSize = orthoSize;
        }

        // set render info
        E_ShowStyle prevShowStyle = group.showStyle;
        // A group with any other style is shown Normal just for the render, and its previous style
        // is restored afterwards.
        if (prevShowStyle != E_ShowStyle.Normal)
        {
            group.Show(E_ShowStyle.Normal, true);
        }

        RenderToTexture(texture, TextureCamera, customShader);

        if (prevShowStyle != E_ShowStyle.Normal)
        {
            group.Show(prevShowStyle, true);
        }
        return true;
    }

    public void RenderToTexture(RenderTexture texture, Camera camera, Shader customShader = null)
    {
        // A detached (borrowed) light is moved to the origin and pointed along the rendering
        // camera, so lighting follows the view. This requires the light to have been cached by
        // BorrowLightFromMainCameraToTextureCamera first.
        if (null == m_MainCameraLight.transform.parent)
        {
            m_MainCameraLight.transform.position = Vector3.zero;
            m_MainCameraLight.transform.forward = camera.transform.forward;
        }

        camera.targetTexture = texture;
        // Viewport and aspect follow the texture, so a 256 by 128 texture gives an aspect of 2.
        camera.pixelRect = new Rect(0, 0, texture.width, texture.height);
        camera.aspect = (float)texture.width / (float)texture.height;

        // Without a custom shader the camera renders normally; otherwise every object is drawn
        // with customShader, because the replacement tag is empty.
        if ( customShader == null )
        {
            camera.Render();
        }
        else
        {
            camera.RenderWithShader( customShader, string.Empty );
        }
    }

    public void RenderToTextureForColorPick(RenderTexture texture)
    {
        if (null != ColorPickerCamera)
        {
            // Copies the main camera's view so the color pick texture lines up with what is on
            // screen.
            ColorPickerCamera.transform.position = Camera.main.transform.position;
            ColorPickerCamera.transform.rotation = Camera.main.transform.rotation;
            ColorPickerCamera.fieldOfView = Camera.main.fieldOfView;
            ColorPickerCamera.targetTexture = texture;
            ColorPickerCamera.pixelRect = new Rect(0, 0, texture.width, texture.height);
            ColorPickerCamera.aspect = (float)texture.width / (float)texture.height;
            ColorPickerCamera.Render();
        }
    }

    public void RenderScreenPhoto(RenderTexture texture)
    {
        if (null != PhotoCamera)
        {
            // Uses the same view copy as the color picker, but renders into PhotoCamera.
            PhotoCamera.transform.position = Camera.main.transform.position;
            PhotoCamera.transform.rotation = Camera.main.transform.rotation;
            PhotoCamera.fieldOfView = Camera.main.fieldOfView;
            PhotoCamera.targetTexture = texture;
            PhotoCamera.pixelRect = new Rect(0, 0, texture.width, texture.height);
            PhotoCamera.aspect = (float)texture.width / (float)texture.height;
            PhotoCamera.Render();
        }
    }

    public bool RenderWithOcclReadbackShader(RenderTexture texture)
    {
        if (texture == null)
            return false;

        // Mirrors the current camera's view; the other overload takes an explicit fov, position
        // and rotation instead.
        OcclusionCamera.transform.position = CurrentCamera.transform.position;
        OcclusionCamera.transform.rotation = CurrentCamera.transform.rotation;
        OcclusionCamera.fieldOfView = CurrentCamera.fieldOfView;

        RenderToTexture(texture, OcclusionCamera, null);

        return true;
    }

    public bool RenderWithOcclReadbackShader(RenderTexture texture, float fov, Vector3 pos, Quaternion rot)
    {
        if (texture == null)
            return false;

        OcclusionCamera.transform.position = pos;
        OcclusionCamera.transform.rotation = rot;
        OcclusionCamera.fieldOfView = fov;

        RenderToTexture(texture, OcclusionCamera, null);

        return true;
    }

    public void RenderOcclusion(RenderTexture texture, Shader shader)
    {
        OcclusionCamera.transform.position = CurrentCamera.transform.position;
        OcclusionCamera.transform.rotation = CurrentCamera.transform.rotation;
        OcclusionCamera.fieldOfView = CurrentCamera.fieldOfView;

        OcclusionCamera.targetTexture = texture;
        OcclusionCamera.pixelRect = new Rect(0, 0, texture.width, texture.height);
        OcclusionCamera.aspect = (float)texture.width / (float)texture.height;

        // Unlike RenderWithOcclReadbackShader, this renders with the given shader directly and
        // does not touch the lent light.
        OcclusionCamera.RenderWithShader( shader, string.Empty );
    }

    public Shader ShadowShader;

    public void RenderShadow(RenderTexture texture)
    {
        // A null texture keeps the shadow camera's existing target, which must then already be
        // set.
        if ( texture )
        {
            ShadowCamera.targetTexture = texture;
        }
        ShadowCamera.pixelRect = new Rect( 0, 0, ShadowCamera.targetTexture.width, ShadowCamera.targetTexture.height );
        ShadowCamera.aspect = (float)ShadowCamera.targetTexture.width / (float)ShadowCamera.targetTexture.height;
        ShadowCamera.Render();
    }

    public void SetDofFocusDistance(float distance, float speed = 2)
    {
        if (DofEffect == null)
        {
            return;
        }

        // Each call starts its own coroutine.
        StartCoroutine(_SetDofFocusDistance(distance, speed));
    }

    private IEnumerator _SetDofFocusDistance(float distance, float speed)
    {
        float progress = 0;
        while (progress < 1)
        {
            // Progress grows by speed per second, so the default speed of 2 finishes in about half
            // a second. SmoothStep starts from the focal point already reached, so the motion
            // eases toward distance, and Clamp01 makes the last step use exactly 1, landing on
            // distance.
            progress = Mathf.Clamp01(progress + speed * Time.deltaTime);
            DofEffect.focalPoint = Mathf.SmoothStep(GameCamera.Instance.DofEffect.focalPoint, distance, progress);
            yield return new WaitForEndOfFrame();
        }
    }
}
