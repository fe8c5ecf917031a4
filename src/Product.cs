/// <summary>
/// Stores preferences in Unity PlayerPrefs under keys and values that are both passed through
/// CryptoUtils with the device ID, and renders a soft contact shadow beneath a model's work group
/// by rendering it from a ring of projector cameras, summing the results into a texture, blurring
/// it and showing it on a ground plane. A static counter shared by every RealtimeModelShadow queues
/// shadow renders; model, drag and work-group events add to it, and Update drains it. Model change
/// events rebuild the shadow planes and reposition a separately managed reflection plane, whose
/// strength ReflectionPlaneManager fades through a global shader float as the game camera nears the
/// ground plane's level.
/// </summary>
public class PlayerPrefsCrypto {
    private string m_UniqueDeviceID;

    public PlayerPrefsCrypto() {
        m_UniqueDeviceID = SysUtils.GetUniqueDeviceID();
    }

    public void SetInt(string key, int value) {
        // Values are stored as text, so ints and floats round-trip only through the string
        // conversions used here and in GetInt and GetFloat.
        Set(key, value.ToString());
    }

    public void SetFloat(string key, float value) {
        Set(key, value.ToString());
    }

    public void SetString(string key, string value) {
        Set(key, value);
    }

    public int GetInt(string key, int defaultValue = 0) {
        string value = Get(key);
        // A value that decodes to an empty string returns defaultValue, so a stored empty string
        // reads back as the default.
        return (value.Length == 0) ? defaultValue : System.Convert.ToInt32(value);
    }

    public float GetFloat(string key, float defaultValue = 0.0f) {
        string value = Get(key);
        return (value.Length == 0) ? defaultValue : System.Convert.ToSingle(value);
    }

    public string GetString(string key, string defaultValue = "") {
        string value = Get(key);
        return (value.Length == 0) ? defaultValue : value;
    }

    public bool HasKey(string key) {
        // The key is encoded the same way Set encodes it, so a lookup matches only entries written
        // with this device ID.
        return UnityEngine.PlayerPrefs.HasKey(Encrypt(key));
    }

    public void DeleteKey(string key) {
        UnityEngine.PlayerPrefs.DeleteKey(Encrypt(key));
    }

    public void DeleteAll() {
        // Clears every PlayerPrefs entry, including ones not written through this wrapper.
        UnityEngine.PlayerPrefs.DeleteAll();
    }

    public void Save() {
        UnityEngine.PlayerPrefs.Save();
    }

    private void Set(string key, string value) {
        UnityEngine.PlayerPrefs.SetString(Encrypt(key), Encrypt(value));
    }

    private string Get(string key) {
        // Both the lookup key and the decoded result go through the device-ID transform, so Get is
        // the exact inverse of Set only for the same ID.
        return Decrypt(UnityEngine.PlayerPrefs.GetString(Encrypt(key)));
    }

    private string Encrypt(string value) {
        return CryptoUtils.ToBase64(value, m_UniqueDeviceID);
    }

    private string Decrypt(string encrypted) {
        return CryptoUtils.FromBase64(encrypted, m_UniqueDeviceID);
    }
}

public class RealtimeModelShadow : UnityEngine.MonoBehaviour {
    public UnityEngine.Camera m_ProjectorCamera;
    public UnityEngine.Camera m_MixProjectionCamera;
    public UnityEngine.Material m_ProjectionMaterial;
    public UnityEngine.Material m_BlurMaterial;
    public UnityEngine.Material m_ViewMaterial;

    /// <summary>
    /// Base elevation in degrees of the lowest projector ring; higher layers rise from it toward
    /// 90.
    /// </summary>
    [UnityEngine.RangeAttribute(10f, 85f)] public float m_CameraAngle = 70;
    /// <summary>
    /// Total projector renders per shadow; ProcessRender rounds it down to a multiple of
    /// m_ProjectorLayers.
    /// </summary>
    [UnityEngine.RangeAttribute(12, 78)] public int m_CameraCount = 24;
    [UnityEngine.RangeAttribute(1, 3)] public int m_ProjectorLayers = 3;
    [UnityEngine.RangeAttribute(0, 16)] public int m_BlurCount = 3;
    [UnityEngine.RangeAttribute(0.2f, 1)] public float m_LightnessOfShadow = 0.63f;
    /// <summary>
    /// Fade thresholds in degrees of the game camera's elevation above the shadow plane; below Lo
    /// the shadow vanishes, and it reaches full strength at Hi plus Lo.
    /// </summary>
    [UnityEngine.RangeAttribute(5, 25)] public int m_FadeShadowAngleHi = 20;
    [UnityEngine.RangeAttribute(0, 4)] public int m_FadeShadowAngleLo = 3;

    /// <summary>
    /// Pending shadow renders, shared by every instance because it is static; Update drains it, so
    /// each RefreshRealtimeShadow call queues one more ProcessRender.
    /// </summary>
    static int m_ProcessShadow = 0;
    public static void RefreshRealtimeShadow() {
        m_ProcessShadow++;
    }

    public bool m_RealTimeRender = false;

    private Model m_Model = null;
    private UnityEngine.Material m_ProjectionMaterialI;
    private UnityEngine.Material m_BlurMaterialI;
    private UnityEngine.Material m_ViewMaterialI;
    private UnityEngine.RenderTexture m_ProjectorRenderTexture;
    private UnityEngine.RenderTexture m_ProjectionMixRenderTexture;
    private System.Collections.Generic.List<UnityEngine.RenderTexture> m_ProjectionBlurRenderTextures;
    private UnityEngine.GameObject m_ShadowPlaneView;
    private UnityEngine.GameObject m_ShadowPlaneMixer;

    private float m_Distance;
    private UnityEngine.Matrix4x4 m_TextureMatrix = UnityEngine.Matrix4x4.identity;

    private UnityEngine.Vector2 m_CameraFTAngle = UnityEngine.Vector2.zero;
    private UnityEngine.Vector3 m_CameraFTDir = UnityEngine.Vector3.back;
    private UnityEngine.Quaternion m_CameraFTRotation = UnityEngine.Quaternion.identity;

    void Start() {
        int texSize = 128;
        // All render targets are 128 by 128 with a 16-bit depth buffer; the two blur textures are
        // ping-pong buffers for BlurEffect.
        m_ProjectorRenderTexture = new UnityEngine.RenderTexture(texSize, texSize, 16, UnityEngine.RenderTextureFormat.Default);
        m_ProjectorRenderTexture.name = "m_ProjectorRenderTexture";
        m_ProjectorRenderTexture.Create();

        m_ProjectionMixRenderTexture = new UnityEngine.RenderTexture(texSize, texSize, 16, UnityEngine.RenderTextureFormat.Default);
        m_ProjectionMixRenderTexture.name = "m_ProjectionMixRenderTexture";
        m_ProjectionMixRenderTexture.Create();

        m_ProjectionBlurRenderTextures = new System.Collections.Generic.List<UnityEngine.RenderTexture>();
        m_ProjectionBlurRenderTextures.Add(new UnityEngine.RenderTexture(texSize, texSize, 16, UnityEngine.RenderTextureFormat.Default));
        m_ProjectionBlurRenderTextures.Add(new UnityEngine.RenderTexture(texSize, texSize, 16, UnityEngine.RenderTextureFormat.Default));
        m_ProjectionBlurRenderTextures[0].name = "ProjectionBlurRenderTexture0";
        m_ProjectionBlurRenderTextures[1].name = "ProjectionBlurRenderTexture1";
        m_ProjectionBlurRenderTextures[0].Create();
        m_ProjectionBlurRenderTextures[1].Create();

        // Materials are instantiated so that assigning mainTexture below and in BlurEffect changes
        // only these copies, not the shared assets.
        m_ProjectionMaterialI = UnityEngine.Object.Instantiate(m_ProjectionMaterial) as UnityEngine.Material;
        m_BlurMaterialI = UnityEngine.Object.Instantiate(m_BlurMaterial) as UnityEngine.Material;
        m_ViewMaterialI = UnityEngine.Object.Instantiate(m_ViewMaterial) as UnityEngine.Material;
        m_ProjectionMaterialI.mainTexture = m_ProjectorRenderTexture;
        m_ViewMaterialI.mainTexture = m_ProjectionBlurRenderTextures[0];

        m_ProjectorCamera.targetTexture = m_ProjectorRenderTexture;
        m_ProjectorCamera.pixelRect = new UnityEngine.Rect(0, 0, m_ProjectorRenderTexture.width, m_ProjectorRenderTexture.height);
        m_ProjectorCamera.aspect = (float)m_ProjectorRenderTexture.width / (float)m_ProjectorRenderTexture.height;

        m_MixProjectionCamera.targetTexture = m_ProjectionMixRenderTexture;
        m_MixProjectionCamera.pixelRect = new UnityEngine.Rect(0, 0, m_ProjectionMixRenderTexture.width, m_ProjectionMixRenderTexture.height);
        m_MixProjectionCamera.aspect = (float)m_ProjectionMixRenderTexture.width / (float)m_ProjectionMixRenderTexture.height;

        // Bias matrix that maps clip-space coordinates from [-1, 1] to texture space [0, 1]; for
        // example x = -1 becomes 0 and x = 1 becomes 1, so projected positions can sample the
        // projector texture.
        m_TextureMatrix[0, 0] = 0.5f;
        m_TextureMatrix[1, 1] = 0.5f;
        m_TextureMatrix[2, 2] = 0.5f;
        m_TextureMatrix[0, 3] = 0.5f;
        m_TextureMatrix[1, 3] = 0.5f;
        m_TextureMatrix[2, 3] = 0.5f;

        if (null != Game.Instance) {
            Game.Instance.ModelPreChange += OnModelPreChange;
            Game.Instance.ModelPostChange += OnModelPostChange;
            Game.Instance.ModelShowBox += OnModelShowBox;
        }

        if (null != Player.Instance) {
            Player.Instance.DragEnds += OnDragEnds;
        }
    }

    void OnDestroy() {
        if (null != Game.Instance) {
            Game.Instance.ModelPreChange -= OnModelPreChange;
            Game.Instance.ModelPostChange -= OnModelPostChange;
            Game.Instance.ModelShowBox -= OnModelShowBox;
        }

        if (null != Player.Instance) {
            Player.Instance.DragEnds -= OnDragEnds;
        }

        if (null != m_ProjectorRenderTexture) {
            UnityEngine.Object.Destroy(m_ProjectorRenderTexture);
        }
        if (null != m_ProjectionMixRenderTexture) {
            UnityEngine.Object.Destroy(m_ProjectionMixRenderTexture);
        }
        if (null != m_ProjectionBlurRenderTextures[0]) {
            UnityEngine.Object.Destroy(m_ProjectionBlurRenderTextures[0]);
        }
        if (null != m_ProjectionBlurRenderTextures[1]) {
            UnityEngine.Object.Destroy(m_ProjectionBlurRenderTextures[1]);
        }
    }

    bool m_WorkgroupEmpty = true;
    void Update() {
        if (0 < m_ProcessShadow || m_RealTimeRender) {
            // When the work group has just gone from empty to non-empty and exactly one render is
            // queued, a second render is queued so the shadow is rendered twice for the new
            // content.
            if (null != m_Model && null != m_Model.WorkGroup && m_WorkgroupEmpty && !m_Model.WorkGroup.empty && 0 < m_ProcessShadow && 2 > m_ProcessShadow) {
                ++m_ProcessShadow;
            }
            if (null != m_Model && null != m_Model.WorkGroup) {
                m_WorkgroupEmpty = m_Model.WorkGroup.empty;
            }

            // The post-decrement leaves the counter at -1 once the loop ends, which the clamp
            // below resets to 0.
            while (0 < m_ProcessShadow--) {
                ProcessRender();
            }
        }
        m_ProcessShadow = UnityEngine.Mathf.Max(m_ProcessShadow, 0);

        if (null != m_Model) {
            float dangerHi = m_FadeShadowAngleHi;
            float dangerLow = m_FadeShadowAngleLo;
            float k = 1;
            UnityEngine.Vector3 viewDir = GameCamera.Instance.transform.position - m_ShadowPlaneView.transform.position;
            // Elevation of the game camera above or below the shadow plane in degrees: 90 minus
            // the angle to world up, made positive.
            float dangerAngle = UnityEngine.Mathf.Abs(90 - UnityEngine.Vector3.Angle(viewDir, UnityEngine.Vector3.up));
            if (dangerHi + dangerLow > dangerAngle) {
                // Linear fade; with Hi 20 and Lo 3 an elevation of 13 gives k = 0.5, 3 or less
                // gives 0, and 23 or more keeps k = 1.
                k = UnityEngine.Mathf.Max((dangerAngle - dangerLow) / dangerHi, 0);
            }

            m_ViewMaterialI.SetFloat("_LightnessOfShadow", m_LightnessOfShadow * k);
        }
    }

    private void ProcessRender() {
        if (null != m_Model) {
            if (null != m_Model.WorkGroup) {
                // A model with its own prebuilt shadow plane uses that plane when
                // CheckRequiredParts passes for the work group, showing it only while the work
                // group has parts, and the realtime plane is hidden.
                if (null != m_Model.ShadowPlane && TelrotroUtils.CheckRequiredParts(m_Model.ShadowReqParts, m_Model.WorkGroup)) {
                    if (m_Model.WorkGroup.empty) {
                        m_Model.ShadowPlane.SetActive(false);
                    } else {
                        m_Model.ShadowPlane.SetActive(true);
                    }
                    m_ShadowPlaneView.SetActive(false);
                } else {
                    if (null != m_Model.ShadowPlane) {
                        m_Model.ShadowPlane.SetActive(false);
                    }
                    m_ShadowPlaneView.SetActive(true);

                    // Both planes sit at the bottom centre of the work group's bounds.
                    UnityEngine.Vector3 center = m_Model.WorkGroup.bounds.center;
                    center.y = m_Model.WorkGroup.bounds.min.y;
                    m_ShadowPlaneView.transform.localPosition = center;
                    m_ShadowPlaneMixer.transform.localPosition = center;

                    float maxSizeModel = 2 * UnityEngine.Mathf.Max(UnityEngine.Mathf.Max(m_Model.bounds.size.x, m_Model.bounds.size.y), m_Model.bounds.size.z);
                    float maxSizeWG = 2 * UnityEngine.Mathf.Max(UnityEngine.Mathf.Max(m_Model.WorkGroup.bounds.size.x, m_Model.WorkGroup.bounds.size.y), m_Model.WorkGroup.bounds.size.z);

                    // Planes are built at twice the model's largest size, so this scale makes them
                    // twice the work group's largest size; a model size of 4 and a work group size
                    // of 1 give 8 and 2, so the scale is 0.25.
                    float viewScale = maxSizeWG / maxSizeModel;
                    m_ShadowPlaneView.transform.localScale = UnityEngine.Vector3.one * viewScale;
                    m_ShadowPlaneMixer.transform.localScale = UnityEngine.Vector3.one * viewScale;

                    // Half of the plane width, so the orthographic mix camera frames exactly the
                    // scaled plane.
                    m_MixProjectionCamera.orthographicSize = maxSizeWG * 0.5f;
                    m_ProjectorCamera.orthographicSize = m_Model.WorkGroup.bounds.size.magnitude;

                    // Puts the mix camera one unit above the top of the work group, looking down
                    // at the planes.
                    UnityEngine.Vector3 pos = center + UnityEngine.Vector3.up * (m_Model.WorkGroup.bounds.size.y + 1);
                    m_MixProjectionCamera.transform.localPosition = pos;

                    m_ShadowPlaneMixer.renderer.sharedMaterial = m_ProjectionMaterialI;

                    // BlurEffect leaves the camera aimed at a blur texture, so the mix target is
                    // restored before it is cleared.
                    m_MixProjectionCamera.targetTexture = m_ProjectionMixRenderTexture;
                    m_MixProjectionCamera.clearFlags = UnityEngine.CameraClearFlags.SolidColor;
                    // One solid-colour render clears the mix texture; switching to depth-only
                    // clearing lets every projector pass after it add onto that result.
                    m_MixProjectionCamera.Render();
                    m_MixProjectionCamera.clearFlags = UnityEngine.CameraClearFlags.Depth;

                    Game.Instance.ModelPartSelector.PrepareTelrotroModelCurrentVisibility(null);
                    // With 24 cameras and 3 layers this gives 24 projections, 8 per ring, 45
                    // degrees apart and 1/24 alpha each, so the passes sum to full strength; 25
                    // cameras would be rounded down to 24.
                    int projCount = m_CameraCount - (m_CameraCount % m_ProjectorLayers);
                    int camCnt = projCount / m_ProjectorLayers;
                    float stepDegrees = 360f / camCnt;
                    float factor = 1f / projCount;
                    UnityEngine.Shader.SetGlobalFloat("_SingleColorAlpha", factor);
                    // Layers run from the highest index down to 0, giving lk values such as 2/3,
                    // 1/3 and 0 for three layers.
                    for (int iLayer = m_ProjectorLayers; 0 < iLayer--; ) {
                        float lk = ((float)iLayer) / m_ProjectorLayers;
                        // Raises the ring toward vertical; with angle 70 and lk 2/3 the elevation
                        // is about 87.3, and because lk times 1.3 stays below 1 here it stays
                        // under 90.
                        m_CameraFTAngle.y = m_CameraAngle + (90 - m_CameraAngle) * lk * 1.3f;
                        // Offsets each ring's start azimuth by a fraction of a step (30, 15 and 0
                        // degrees for a 45 degree step), so the rings' cameras don't line up.
                        m_CameraFTAngle.x = stepDegrees * lk;
                        for (int iCam = camCnt; 0 < iCam--; ) {
                            PrepareCameraAndRender();
                            m_CameraFTAngle.x += stepDegrees;
                        }
                    }

                    BlurEffect(m_BlurCount);
                }
            } else {
                if (null != m_Model.ShadowPlane) {
                    m_Model.ShadowPlane.SetActive(false);
                }
                m_ShadowPlaneView.SetActive(false);
            }
        }
    }

    private void OnModelShowBox(Model newModel) {
        if (null != newModel.ShadowPlane) {
            newModel.ShadowPlane.SetActive(false);
        }
        if (null != m_ShadowPlaneView) {
            m_ShadowPlaneView.SetActive(false);
        }
    }

    private void OnDragEnds(Group originalGroup, Group draggedGroup, bool successfullyPlaced) {
        if (successfullyPlaced) {
            RefreshRealtimeShadow();
        }
    }

    private void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason) {
        if (E_ChangeWG_Reason.AssembleAll == reason || E_ChangeWG_Reason.AssemblePage == reason) {
            RefreshRealtimeShadow();
        }
    }

    private void OnWorkGroupReturn(Group newGroup) {
        RefreshRealtimeShadow();
    }

    private void BlurEffect(int count) {
        if (0 == count) {
            // With no blur passes the raw mix texture is shown directly.
            m_ViewMaterialI.mainTexture = m_ProjectionMixRenderTexture;
            return;
        }

        int blurIndex = 1;
        // The mixer plane now draws with the blur material, so each mix camera render reads the
        // previous texture and writes a blurred copy.
        m_ShadowPlaneMixer.renderer.sharedMaterial = m_BlurMaterialI;
        m_BlurMaterialI.mainTexture = m_ProjectionMixRenderTexture;
        m_MixProjectionCamera.clearFlags = UnityEngine.CameraClearFlags.SolidColor;
        for (; 0 < count--; ) {
            // Alternates between 0 and 1, starting at 0; three passes write buffers 0, 1 and 0,
            // and each pass reads what the previous one wrote.
            blurIndex = ++blurIndex & 1;
            m_MixProjectionCamera.targetTexture = m_ProjectionBlurRenderTextures[blurIndex];
            m_MixProjectionCamera.Render();
            m_BlurMaterialI.mainTexture = m_ProjectionBlurRenderTextures[blurIndex];
        }

        m_ViewMaterialI.mainTexture = m_ProjectionBlurRenderTextures[blurIndex];
        // While more queued renders remain in Update's loop the view plane is hidden; the next
        // ProcessRender shows it again.
        if (1 < m_ProcessShadow) {
            m_ShadowPlaneView.SetActive(false);
        }
    }

    private void PrepareCameraAndRender() {
        if (null != m_Model && null != m_Model.WorkGroup) {
            // Pitch comes from y and yaw from x; a positive pitch turns the back vector upward, so
            // at 70 degrees the direction is about (0, 0.94, -0.34) and the camera sits above the
            // work group.
            m_CameraFTAngle = EulerAnglesClip(m_CameraFTAngle);
            m_CameraFTRotation = UnityEngine.Quaternion.Euler(m_CameraFTAngle.y, m_CameraFTAngle.x, 0.0f);
            m_CameraFTDir = m_CameraFTRotation * UnityEngine.Vector3.back;
            m_ProjectorCamera.transform.position = m_Model.WorkGroup.bounds.center + m_CameraFTDir * m_Distance;

            m_ProjectorCamera.transform.LookAt(m_Model.WorkGroup.bounds.center);
            // Projection times view, then the bias matrix, gives the light's view-projection in
            // texture space for the projection shader to sample the projector texture.
            UnityEngine.Matrix4x4 lvpMatrix = m_TextureMatrix * m_ProjectorCamera.projectionMatrix * m_ProjectorCamera.worldToCameraMatrix;
            UnityEngine.Shader.SetGlobalMatrix("_LightVPMatrix", lvpMatrix);

            // The projector pass must run first, because the mix render samples the texture it
            // just produced and adds it onto the mix texture.
            m_ProjectorCamera.Render();
            m_MixProjectionCamera.Render();
        }
    }

    private void OnModelPreChange(Model oldModel, Model newModel) {
        // Zero alpha keeps projection passes from adding anything while no model is set.
        UnityEngine.Shader.SetGlobalFloat("_SingleColorAlpha", 0f);
        if (oldModel != null) {
            oldModel.WorkGroupReturn -= OnWorkGroupReturn;
            oldModel.WorkGroupChanged -= OnWorkGroupChanged;
        }
        // Cleared until OnModelPostChange runs, so Update and ProcessRender skip all model work in
        // between.
        m_Model = null;
    }

    private void OnModelPostChange(Model newModel) {
        // m_Model has to be set before CreateShadowPlane runs, because it reads the model's
        // bounds.
        m_Model = newModel;
        if (newModel != null) {
            newModel.WorkGroupReturn += OnWorkGroupReturn;
            newModel.WorkGroupChanged += OnWorkGroupChanged;
        }

        if (null != m_ShadowPlaneView) {
            UnityEngine.Object.Destroy(m_ShadowPlaneView);
            m_ShadowPlaneView = null;
        }
        if (null != m_ShadowPlaneMixer) {
            UnityEngine.Object.Destroy(m_ShadowPlaneMixer);
            m_ShadowPlaneMixer = null;
        }
        // Resets the projector orbit to its base elevation and zero azimuth for the new model.
        m_CameraFTAngle.y = m_CameraAngle;
        m_CameraFTAngle.x = 0f;
        m_ShadowPlaneView = CreateShadowPlane("ShadowPlane", m_ViewMaterialI);
        m_ShadowPlaneView.layer = UnityEngine.LayerMask.NameToLayer("Shadow");
        m_ShadowPlaneView.transform.parent = gameObject.transform;
        m_ShadowPlaneMixer = CreateShadowPlane("ShadowPlaneMixer", m_ProjectionMaterialI);
        m_ShadowPlaneMixer.layer = UnityEngine.LayerMask.NameToLayer("ShadowProjection");
        m_ShadowPlaneMixer.transform.parent = gameObject.transform;
        m_ShadowPlaneView.SetActive(true);
        m_ShadowPlaneMixer.SetActive(true);

        // - store distance
        m_Distance = m_Model.bounds.size.magnitude;
        // Projector distance is the model's bounds diagonal, at least CameraMinDistance, plus 0.3;
        // the far plane at twice that reaches past the far side of the model.
        m_Distance = (m_Distance > m_Model.CameraMinDistance) ? m_Distance : m_Model.CameraMinDistance;
        m_Distance += 0.3f;
        m_ProjectorCamera.nearClipPlane = 0.29f;
        m_ProjectorCamera.farClipPlane = m_Distance * 2;
        m_ProjectorCamera.orthographicSize = m_Distance;
        UnityEngine.Shader.SetGlobalFloat("_SingleColorAlpha", 0f);
        m_ProjectorCamera.Render();
        // Treats the work group as empty so Update's empty-to-filled check can queue its extra
        // render.
        m_WorkgroupEmpty = true;

        // Two calls queue two renders for the new model.
        RefreshRealtimeShadow();
        RefreshRealtimeShadow();
    }

    /// <summary>
    /// Wraps each angle by at most one full turn and only beyond plus or minus 360; 405 becomes 45,
    /// 800 becomes 440, and 360 itself is left as is.
    /// </summary>
    private UnityEngine.Vector2 EulerAnglesClip(UnityEngine.Vector2 angles) {
        float fullTurn = 360f;
        if (fullTurn < angles.x) {
            angles.x -= fullTurn;
        } else if (-fullTurn > angles.x) {
            angles.x += fullTurn;
        }
        if (fullTurn < angles.y) {
            angles.y -= fullTurn;
        } else if (-fullTurn > angles.y) {
            angles.y += fullTurn;
        }
        return angles;
    }

    private UnityEngine.GameObject CreateShadowPlane(string name, UnityEngine.Material material) {
        UnityEngine.GameObject plane = new UnityEngine.GameObject();
        plane.name = name;

        UnityEngine.MeshFilter meshFilter = plane.AddComponent(typeof(UnityEngine.MeshFilter)) as UnityEngine.MeshFilter;
        plane.AddComponent(typeof(UnityEngine.MeshRenderer));

        // The quad spans from -modelMaxSize to +modelMaxSize on x and z, so its side is twice the
        // model's largest dimension.
        float modelMaxSize = UnityEngine.Mathf.Max(UnityEngine.Mathf.Max(m_Model.bounds.size.x, m_Model.bounds.size.y), m_Model.bounds.size.z);
        float shadowPlaneSize = modelMaxSize * 2;

        // - rotate/translate plane
        UnityEngine.Vector3 position = m_Model.bounds.center;
        position.y = m_Model.bounds.min.y;
        plane.transform.localPosition = position;

        // Mix camera sits one unit above the model's top; near 0.5 and far at height plus 2 keep
        // the plane, one unit below the model's top plus its height, inside the clip range.
        UnityEngine.Vector3 cameraPos = position + UnityEngine.Vector3.up * (m_Model.bounds.size.y + 1);
        m_MixProjectionCamera.transform.localPosition = cameraPos;
        m_MixProjectionCamera.nearClipPlane = 0.5f;
        m_MixProjectionCamera.farClipPlane = m_Model.bounds.size.y + 2;
        m_MixProjectionCamera.orthographicSize = modelMaxSize;

        // - set plane data
        UnityEngine.Vector3[] vertices = new UnityEngine.Vector3[] {
            new UnityEngine.Vector3(-modelMaxSize, 0, -modelMaxSize),
            new UnityEngine.Vector3(modelMaxSize, 0, -modelMaxSize),
            new UnityEngine.Vector3(modelMaxSize, 0, modelMaxSize),
            new UnityEngine.Vector3(-modelMaxSize, 0, modelMaxSize)
        };
        int[] triangles = new int[] { 0,3,1, 1,3,2 };
        BookHelper.RevertTriangles(triangles);
        UnityEngine.Vector3[] normals = new UnityEngine.Vector3[vertices.Length];
        for (int i = 0, iEnd = normals.Length; i < iEnd; ++i) {
            // All normals point straight up, since the plane lies flat in x and z.
            normals[i] = new UnityEngine.Vector3(0f, 1f, 0f);
        }
        UnityEngine.Vector4[] tangents = new UnityEngine.Vector4[vertices.Length];
        for (int i = 0, iEnd = tangents.Length; i < iEnd; ++i) {
            tangents[i] = new UnityEngine.Vector4(1f, 0f, 0f, -1f);
        }
        UnityEngine.Vector2[] uv = new UnityEngine.Vector2[vertices.Length];
        for (int i = 0, iEnd = uv.Length; i < iEnd; ++i) {
            UnityEngine.Vector3 vec = vertices[i];
            UnityEngine.Vector2 uvCoord = uv[i];
            // Maps the quad's x and z from [-modelMaxSize, modelMaxSize] to [0, 1]; vertex (-m, 0,
            // -m) gets uv (0, 0) and (m, 0, m) gets (1, 1).
            uvCoord.x = (vec.x + modelMaxSize) / shadowPlaneSize;
            uvCoord.y = (vec.z + modelMaxSize) / shadowPlaneSize;
            uv[i] = uvCoord;
        }

        // - apply data to mesh
        UnityEngine.Mesh newMesh = new UnityEngine.Mesh();
        newMesh.vertices = vertices;
        newMesh.triangles = triangles;
        newMesh.tangents = tangents;
        newMesh.normals = normals;
        newMesh.uv = uv;
        newMesh.name = name + "_mesh";
        newMesh.RecalculateBounds();

        meshFilter.mesh = newMesh;

        // - set material
        plane.renderer.material = material;

        return plane;
    }
    
    private System.Collections.IEnumerator OnApplicationFocus(bool focus) {
        // Yielding null waits a frame before rebuilding the planes and re-rendering for the
        // current model when focus returns.
        yield return null;
        if (focus && m_Model != null) {
            OnModelPostChange(m_Model);
        }
        yield break;
    }
}

public class RealtimeShadowTickedClass : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Static, so every instance and any other code share one flag, which each Start clears.
    /// </summary>
    public static bool Run { get; set; }

    void Start() {
        Run = false;
    }

    void Update() {
        if (Run) {
        }
    }
}

public class ReflectionPlaneManager : UnityEngine.MonoBehaviour {
    public ReflectionPlaneManager() { }

    [UnityEngine.RangeAttribute(5, 25)] public int m_FadeReflectionAngleHi = 7;
    [UnityEngine.RangeAttribute(0, 4)] public int m_FadeReflectionAngleLo = 3;

    /// <summary>
    /// Static multiplier shared by every instance; OnModelPostChange resets it to 1.
    /// </summary>
    [UnityEngine.HideInInspector] public static float m_GlobalReflectionLightnessCoeff = 1;

    private Model m_Model = null;
    private float m_Visibility = 0f;

    private UnityEngine.MeshRenderer m_MeshRenderer = null;
    private UnityEngine.Material m_Material = null;

    private float m_MeshSize = 1f;

    void Start() {
        m_MeshRenderer = gameObject.GetComponent<UnityEngine.MeshRenderer>();
        UnityEngine.Bounds b = m_MeshRenderer.bounds;
        // Largest world-space extent of the plane mesh at Start, the reference ResizePlane scales
        // against.
        m_MeshSize = UnityEngine.Mathf.Max(b.size.x, b.size.z);
        m_MeshSize = UnityEngine.Mathf.Max(m_MeshSize, b.size.y);
        m_Material = UnityEngine.Object.Instantiate((UnityEngine.Object)m_MeshRenderer.sharedMaterial) as UnityEngine.Material;
        m_MeshRenderer.sharedMaterial = m_Material;

        // With antialiasing off the plane is disabled for good and never subscribes to model
        // events.
        if (UnityEngine.QualitySettings.antiAliasing != 0) {
            if (null != Game.Instance) {
                Game.Instance.ModelPreChange += OnModelPreChange;
                Game.Instance.ModelPostChange += OnModelPostChange;
            }
            UnityEngine.Shader.SetGlobalFloat("_LightnessOfReflection", 0.0f);
        } else {
            m_MeshRenderer.enabled = false;
            gameObject.SetActive(false);
        }
    }

    void OnDestroy() {
        if (UnityEngine.QualitySettings.antiAliasing != 0 && null != Game.Instance) {
            Game.Instance.ModelPreChange -= OnModelPreChange;
            Game.Instance.ModelPostChange -= OnModelPostChange;
        }
        if (null != m_Material) {
            UnityEngine.Object.Destroy(m_Material);
        }
        m_Material = null;
    }

    void Update() {
        float dangerHi = m_FadeReflectionAngleHi;
        float dangerLow = m_FadeReflectionAngleLo;
        float k = 1;
        UnityEngine.Vector3 viewDir = GameCamera.Instance.transform.position - transform.position;
        // Same elevation fade as the shadow; with Hi 7 and Lo 3 an elevation of 6.5 gives k = 0.5.
        float dangerAngle = UnityEngine.Mathf.Abs(90 - UnityEngine.Vector3.Angle(viewDir, UnityEngine.Vector3.up));
        if (dangerHi + dangerLow > dangerAngle) {
            k = UnityEngine.Mathf.Max((dangerAngle - dangerLow) / dangerHi, 0);
        }

        float lightnessOfReflection = k * m_Visibility * m_GlobalReflectionLightnessCoeff;
        UnityEngine.Shader.SetGlobalFloat("_LightnessOfReflection", lightnessOfReflection);
        // A near-zero result turns the renderer off instead of drawing an invisible plane.
        if (0.001f > lightnessOfReflection) {
            if (m_MeshRenderer.enabled) {
                m_MeshRenderer.enabled = false;
            }
        } else if (!m_MeshRenderer.enabled) {
            m_MeshRenderer.enabled = true;
        }
    }

    private void UpdateReflectionPos() {
        if (null != m_Model && null != m_Model.WorkGroup) {
            UnityEngine.Vector3 center = m_Model.WorkGroup.bounds.center;
            center.y = m_Model.WorkGroup.bounds.min.y;
            // Lowers the plane a fixed amount below the work group's bottom.
            center.y -= 0.0646f;
            transform.localPosition = center;
        }
    }

    private void OnModelPreChange(Model oldModel, Model newModel) {
        UnityEngine.Shader.SetGlobalFloat("_LightnessOfReflection", 0.0f);
        if (oldModel != null) {
            oldModel.WorkGroupReturn -= OnWorkGroupReturn;
            oldModel.WorkGroupChanged -= OnWorkGroupChanged;
        }
        m_Model = null;
        m_Visibility = 0f;
    }

    private void OnModelPostChange(Model newModel) {
        m_Model = newModel;
        if (newModel != null) {
            newModel.WorkGroupReturn += OnWorkGroupReturn;
            newModel.WorkGroupChanged += OnWorkGroupChanged;
            UpdateReflectionPos();
        }
        // Set even when newModel is null, so visibility is on after any model change.
        m_Visibility = 1f;
        m_GlobalReflectionLightnessCoeff = 1;

        ResizePlane();
    }

    private void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason) {
        UpdateReflectionPos();
        m_Visibility = 1f;
        ResizePlane();
    }

    private void OnWorkGroupReturn(Group newGroup) {
        // Turns the reflection off at once; the next work group change sets it back to 1.
        m_Visibility = 0f;
    }

    private void ResizePlane() {
        if (null != m_Model && null != m_Model.WorkGroup) {
            UnityEngine.Bounds wgBounds = m_Model.WorkGroup.bounds;
            float maxSizeWG = UnityEngine.Mathf.Max(wgBounds.size.x, wgBounds.size.z);
            maxSizeWG = UnityEngine.Mathf.Max(maxSizeWG, wgBounds.size.y);
            // Scales the plane to eight times the work group's largest size; a mesh size of 10 and
            // a work group size of 2 give a scale of 1.6, a plane 16 units across.
            gameObject.transform.localScale = UnityEngine.Vector3.one * (maxSizeWG * 8 / m_MeshSize);
        }
    }
}
