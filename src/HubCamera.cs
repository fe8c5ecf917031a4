/*
 * Places the hub scene's main camera from a single hub camera mode. Start activates that mode. On
 * each unpaused frame, UpdateCamera pushes the horizontal limits to the auto-rotate component and
 * asks the mode for a target transform. It copies that transform onto this object only when the
 * position moved, then raises CameraUpdate with the main camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class HubCamera : MonoBehaviour
{
    static public HubCamera Instance { get; private set; }

    public UnityEngine.Camera mainCamera { get; private set; }

    public Vector2 m_HorizontalAngleLimits = new Vector2( -360, 360 );
    public Vector2 m_VerticalAngleLimits = new Vector2( -90, 90 );

    private Transform m_Transform;

    private Vector3 m_PrevPos = Vector3.zero;

    public CameraAutoRotate autoRotate { get { return m_CameraAutoRotate; } }


    private Dictionary<E_CameraMode, CameraMode> m_Modes = new Dictionary<E_CameraMode, CameraMode>();

    private CameraMode m_CameraMode;

    public delegate void CameraUpdateDelegate( Camera camera );
    public CameraUpdateDelegate CameraUpdate;

    private CameraAutoRotate m_CameraAutoRotate;

    #region MonoBehaviour implement
    private void Awake()
    {
        Instance = this;

        mainCamera = Camera.main;

        m_Transform = transform;

        m_Modes.Add(E_CameraMode.Hub, new CameraModeHub());
    }

    private void Start()
    {
        m_CameraAutoRotate = gameObject.GetComponent<CameraAutoRotate>();
        SetMode(E_CameraMode.Hub);
        UpdateCamera();
    }

    private void Update()
    {
        if (Time.timeScale < float.Epsilon)
        {
            return;
        }

        UpdateCamera();
    }

    #endregion

    #region Public

    public bool SetMode(E_CameraMode mode)
    {
        if (m_CameraMode != null)
        {
            m_CameraMode.Deactivate();
        }

        m_CameraMode = m_Modes[mode];

        if (m_CameraMode == null)
        {
            return false;
        }

        // Unlike GameCamera.SetMode, the player's desire is not reset before activation.
        m_CameraMode.Activate();

        return true;
    }

    public void Reset()
    {
        Transform NewTransform = m_CameraMode.GetDefaultWorldTransform();
        if (NewTransform)
        {
            m_Transform.position = NewTransform.position;
            m_Transform.rotation = NewTransform.rotation;
            // Zeroing the previous position makes the next UpdateCamera reapply the mode's target,
            // unless that target lies at the origin.
            m_PrevPos = Vector3.zero;
        }
    }

    public void ResetHubCameraAngles()
    {
        if (Player.Instance != null)
        {
            // Only flags the reset for whatever reads the player's desire on a later update, and
            // does nothing when no Player exists.
            Player.Instance.BlackBoard.Desire.ForceReset = true;
        }
    }

    #endregion

    #region Private

    private void UpdateCamera()
    {
        if (m_CameraMode == null)
        {
            return;
        }

        if (null != autoRotate)
        {
            autoRotate.SetHorizontalAngleLimits(m_HorizontalAngleLimits);
        }

        Transform NewTransform;
        NewTransform = m_CameraMode.GetWorldTransform();
        if (NewTransform)
        {
            // Only position is compared, so a rotation change at the same position is not applied
            // until the position also moves.
            float sqrMagnitude = (NewTransform.position - m_PrevPos).sqrMagnitude;
            // If nothing has changed, early out
            if (sqrMagnitude <= float.Epsilon)
            {
                return;
            }

            // The new position is saved, so the next frame compares against where the camera is
            // placed now.
            m_PrevPos = NewTransform.position;

            m_Transform.position = NewTransform.position;
            m_Transform.rotation = NewTransform.rotation;

            if (CameraUpdate != null)
            {
                CameraUpdate(mainCamera);
            }
        }
    }

    #endregion
}
