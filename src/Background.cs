/*
 * Draws a full-screen quad behind the scene and shows on it either a texture loaded from Resources
 * or a live webcam feed. The quad is parented to the active camera and sits just inside that
 * camera's far clip plane. Awake builds the quad mesh and a private material copy, and the
 * camera-change handler re-parents and resizes the quad whenever GameCamera switches cameras. Each
 * frame, Update passes the shader a model-view-projection matrix built from a projection captured
 * at a fixed field of view, so the quad's screen coverage does not follow the live camera's zoom.
 * Start creates the webcam texture once permission is granted and TurnOnLiveBackground plays it; a
 * photo restarts the feed at a higher resolution, and Update keeps a frame as the background after
 * several new frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Background : MonoBehaviour
{

    public string m_DefaultBackgroundTextureName;

    private Texture m_BackgroundTexture;
    private string m_BackgroundTextureName;
    private Material m_Material;
    private float m_SizeHalfX;
    private float m_SizeHalfY;
    private float m_SizeX;
    private float m_SizeY;
    /// <summary>
    /// Overwritten in Awake and on camera change with the far clip distance minus 0.01, which keeps
    /// the quad just inside the far plane.
    /// </summary>
    private float m_DistanceFromCamera = 19.9f;
    /// <summary>
    /// Field of view in degrees, used both for the captured projection matrix and for sizing the
    /// quad, whatever the camera's actual field of view is.
    /// </summary>
    private float m_FixedFov = 45.0f;
    /// <summary>
    /// Projection captured at the fixed field of view; Update combines it with the live view
    /// matrix.
    /// </summary>
    private UnityEngine.Matrix4x4 m_ProjMatrix = UnityEngine.Matrix4x4.identity;
    private WebCamTexture m_WebCamTexture;
    /// <summary>
    /// Set when a photo is requested; Update clears it after storing the webcam frame as the
    /// background.
    /// </summary>
    private bool m_TakePhoto = false;
    private Quaternion m_Rotation = Quaternion.Euler(0, 0, 0);
    /// <summary>
    /// Local rotation recorded at the end of Awake; Update rotates from it while the feed plays.
    /// </summary>
    private Quaternion m_BaseRotation;
    /// <summary>
    /// Counted down on each new webcam frame during a photo; TurnOnLiveBackground resets it to 5
    /// before the capture.
    /// </summary>
    private int m_FrameSkip = 2;

    public static string backgroundTextureResourcePath { get { return "Textures/Backgrounds/"; } }

    public Texture BackgroundTexture
    {
        get
        {
            return m_BackgroundTexture;
        }
        set
        {
            // Only a texture loaded by name came from Resources, so only that one is unloaded. A
            // texture set through this property, such as the webcam texture, leaves the name null
            // and so is not unloaded here.
            if(m_BackgroundTextureName != null &&
                0 < m_BackgroundTextureName.Length)
            {
                Resources.UnloadAsset(m_BackgroundTexture);
                m_BackgroundTexture = null;
                m_BackgroundTextureName = null;
            }

            m_BackgroundTexture = value;
            
            // Before Awake creates the material the texture is only stored; once the material
            // exists, the texture is bound and the UVs are reset to the full 0 to 1 range.
            if (null != m_Material)
            {
                m_Material.SetTexture("_MainTex", m_BackgroundTexture);
                UVMapping(0, 1, 0, 1);
            }
        }
    }

    public string BackgroundTextureName
    {
        get
        {
            return m_BackgroundTextureName;
        }
        set
        {
            // Same unload rule as the BackgroundTexture setter: only a texture loaded by name is
            // unloaded.
            if (null != m_BackgroundTextureName &&
                0 < m_BackgroundTextureName.Length)
            {
                Resources.UnloadAsset(m_BackgroundTexture);
                m_BackgroundTexture = null;
                m_BackgroundTextureName = null;
            }

            // Resolution order is the given name, then the inspector default, then no texture.
            // Resources.Load returns null for a missing asset, which leaves the name set but the
            // texture null.
            if (value != null &&
                0 < value.Length)
            {
                m_BackgroundTextureName = value;
                m_BackgroundTexture = Resources.Load(backgroundTextureResourcePath + m_BackgroundTextureName, typeof(Texture)) as Texture;
            }
            else if(m_DefaultBackgroundTextureName != null &&
                0 < m_DefaultBackgroundTextureName.Length)
            {                
                m_BackgroundTextureName = m_DefaultBackgroundTextureName;
                m_BackgroundTexture = Resources.Load(backgroundTextureResourcePath + m_BackgroundTextureName, typeof(Texture)) as Texture;                
            }
            else
            {
                m_BackgroundTextureName = null;
                m_BackgroundTexture = null;
            }
            
            if (null != m_Material)
            {
                m_Material.SetTexture("_MainTex", m_BackgroundTexture);
                UVMapping(0, 1, 0, 1);
            }
        }
    }

    private Camera CurrentCamera { get { return GameCamera.Instance.CurrentCamera; } }

    void Awake()
    {
        // Same placement and sizing steps as OnCurrentCameraChangedCoroutine; the two must stay in
        // step.
        m_DistanceFromCamera = CurrentCamera.farClipPlane - 0.01f;
        transform.parent = CurrentCamera.transform;
        transform.localPosition = Vector3.forward * m_DistanceFromCamera;
        transform.localEulerAngles = Vector3.zero;

        // Briefly switching to the fixed field of view makes Unity compute projectionMatrix at 45
        // degrees; the camera's own value is restored straight after.
        float backupFov = CurrentCamera.fieldOfView;
        CurrentCamera.fieldOfView = m_FixedFov;
        m_ProjMatrix = CurrentCamera.projectionMatrix;
        CurrentCamera.fieldOfView = backupFov;

        // A normalized point of 1.1 lies 0.6 from the centre, so the quad covers 1.2 times the
        // visible width and height at the fixed field of view, leaving a margin on every side.
        Vector3 nn_scrCorner = ScreenToBookPlane2D(new Vector2(1.1f, 1.1f));
        m_SizeHalfX = nn_scrCorner.x;
        m_SizeHalfY = nn_scrCorner.y;

        m_SizeX = m_SizeHalfX * 2;
        m_SizeY = m_SizeHalfY * 2;

        Vector3[] XYZ = new Vector3[4];
        XYZ[0] = new Vector3(-m_SizeHalfX, -m_SizeHalfY);
        XYZ[1] = new Vector3(+m_SizeHalfX, -m_SizeHalfY);
        XYZ[2] = new Vector3(+m_SizeHalfX, +m_SizeHalfY);
        XYZ[3] = new Vector3(-m_SizeHalfX, +m_SizeHalfY);

        int[] triangles = new int[] {
			0, 3, 1, 1, 3, 2,
		};

        // Flip triangles since culling is turned off in the shader!
        BookHelper.RevertTriangles(triangles);

        // set Normals
        Vector3[] normals = new Vector3[XYZ.Length];
        // Normals face minus Z, back toward the camera, which looks down the quad's local plus Z.
        for (int i = 0, i_max = normals.Length; i < i_max; i++)
            normals[i] = new Vector3(0, 0, -1);

        // set Tangents
        Vector4[] tangents = new Vector4[XYZ.Length];
        for (int i = 0, i_max = tangents.Length; i < i_max; i++)
            tangents[i] = new Vector4(1, 0, 0, -1);

        // set UVs
        Vector2[] UV = new Vector2[XYZ.Length];
        for (int i = 0, i_max = UV.Length; i < i_max; i++)
        {
            Vector2 uv = UV[i];
            Vector3 v = XYZ[i];
            // Each corner maps to 0 or 1, so the texture first covers the whole quad; UVMapping
            // rescales these values later.
            uv.x = (v.x + m_SizeHalfX) / m_SizeX;
            uv.y = (v.y + m_SizeHalfY) / m_SizeY;
            UV[i] = uv;
        }

        Mesh mesh = new Mesh();

        mesh.vertices = XYZ;
        mesh.triangles = triangles;
        mesh.tangents = tangents;
        mesh.normals = normals;
        mesh.uv = UV;

        mesh.name = "Background";

        mesh.RecalculateBounds();

        MeshFilter mf = GetComponent<MeshFilter>();
        mf.mesh = mesh;

        // The shared material is cloned so that this component's texture and matrix changes do not
        // alter the asset used by other renderers.
        m_Material = (Material)GameObject.Instantiate(renderer.sharedMaterial);
        // A null name loads the inspector default background, or clears the texture if there is no
        // default, and binds the result to the new material.
        BackgroundTextureName = null;
        renderer.sharedMaterial = m_Material;

	    m_BaseRotation = transform.localRotation;

        // OnDestroy removes this handler; each camera change re-parents the quad under the new
        // camera.
        GameCamera.Instance.CurrentCameraChanged += OnCurrentCameraChanged;
    }

    void OnDestroy()
    {
        if (null != GameCamera.Instance && null != GameCamera.Instance.CurrentCameraChanged)
            GameCamera.Instance.CurrentCameraChanged -= OnCurrentCameraChanged;

        if (null != Game.Instance)
            Game.Instance.ModelPreChange -= this.OnModelPreChange;

        // The webcam texture belongs to this component and is stopped before it is destroyed.
        if(null != m_WebCamTexture)
        {
            m_WebCamTexture.Stop();
            GameObject.Destroy(m_WebCamTexture);
        }
    }

    private IEnumerator Start()
    {
        // Waits for the permission prompt. Webcam and microphone are requested together, and the
        // texture is created only if HasUserAuthorization reports that combined mode as granted.
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam | UserAuthorization.Microphone);

        if (Application.HasUserAuthorization(UserAuthorization.WebCam | UserAuthorization.Microphone))
        {
            var devices = WebCamTexture.devices;
            if (devices.Length > 0)
            {
                // Uses the first listed device and only creates the texture; TurnOnLiveBackground
                // starts it playing.
                m_WebCamTexture = new WebCamTexture(devices[0].name, 1920, 1080, 30);
            }
        }
		
		// Subscribed only after the permission wait; OnDestroy removes it whenever Game.Instance
		// still exists.
		Game.Instance.ModelPreChange += this.OnModelPreChange;
    }

    void Update()
    {
        if (null != m_WebCamTexture &&
            m_WebCamTexture.isPlaying)
        {
            // While the feed plays, the quad is turned 180 degrees about its forward axis in right
            // landscape and kept at the base rotation otherwise.
            if (UnityEngine.Screen.orientation == ScreenOrientation.LandscapeRight)
	    	{                
				transform.localRotation = m_BaseRotation * Quaternion.AngleAxis(180, Vector3.forward);
			}
			else
			{
				transform.localRotation = m_BaseRotation;
			}
        }

        if (m_TakePhoto &&
            m_WebCamTexture.isPlaying &&
            m_WebCamTexture.didUpdateThisFrame)
        {
            // Post-decrement: with m_FrameSkip at 5, the test fails on the first six updated
            // frames (5 down to 0) and passes on the seventh, when the camera is stopped and its
            // last frame becomes the background.
            if (m_FrameSkip-- < 0)
            {                
                m_WebCamTexture.Stop();
                BackgroundTexture = m_WebCamTexture;
                m_TakePhoto = false;
            }
        }

        // The shader gets the fixed-FOV projection times the live view matrix times the renderer's
        // local-to-world matrix. The quad therefore follows the camera, while its screen coverage
        // ignores the camera's current field of view.
        Matrix4x4 mscale = Matrix4x4.TRS(Vector3.zero, m_Rotation, Vector3.one);
        Matrix4x4 viewMatrix = CurrentCamera.worldToCameraMatrix;
        Matrix4x4 mvp = m_ProjMatrix * viewMatrix * mscale;

        Matrix4x4 localToWorldMatrix = renderer.localToWorldMatrix;
        Matrix4x4 MatrixMVP = mvp * localToWorldMatrix;

        m_Material.SetMatrix("MatrixMVP", MatrixMVP);
    }

    /// <summary>
    /// Takes a point in normalized screen units (0 to 1, centre 0.5) and returns its offset on a
    /// plane m_DistanceFromCamera ahead, at the fixed field of view. Example with a far plane of
    /// 20: d is 19.99 and the visible height is 2 * 19.99 * tan(22.5), about 16.56. The point (1.1,
    /// 1.1) then gives y of about 9.94 and, at a 16:9 aspect, x of about 17.67.
    /// </summary>
    private Vector3 ScreenToBookPlane2D(Vector2 inPointOnScreen)
    {
        Vector3 outScreen = new Vector3(inPointOnScreen.x - 0.5f, inPointOnScreen.y - 0.5f);
        
        outScreen *= m_DistanceFromCamera * Mathf.Tan(m_FixedFov * 0.5f * Mathf.Deg2Rad) * 2.0f;
        outScreen.x *= CurrentCamera.aspect;

        return outScreen;
    }

    void OnCurrentCameraChanged(Camera cameraPrev)
    {
        // The quad is detached and activated at once; OnCurrentCameraChangedCoroutine re-parents
        // it under the new camera, possibly one frame later.
        transform.parent = null;
        gameObject.SetActive(true);
        bool wait = false;

        // cureful! hack for making an edit background camera work
        if (cameraPrev != null && cameraPrev.farClipPlane > 40.0f && cameraPrev.farClipPlane < 70.0f && CurrentCamera.farClipPlane < 40.0f)
        {
            wait = true;
        }
        StartCoroutine(OnCurrentCameraChangedCoroutine(wait));
    }

    IEnumerator OnCurrentCameraChangedCoroutine(bool wait)
    {
        if (wait)
        {
            // Careful! Wait a frame to make sure things have propegated ...
            yield return new WaitForEndOfFrame();
        }

        // Repeats the Awake placement and sizing for the new camera. Only the vertex positions are
        // rewritten, so the UVs set earlier are kept.
        m_DistanceFromCamera = CurrentCamera.farClipPlane - 0.01f;
        transform.parent = CurrentCamera.transform;
        transform.localPosition = Vector3.forward * m_DistanceFromCamera;
        transform.localEulerAngles = Vector3.zero;

        float backupFov = CurrentCamera.fieldOfView;
        CurrentCamera.fieldOfView = m_FixedFov;
        m_ProjMatrix = CurrentCamera.projectionMatrix;
        CurrentCamera.fieldOfView = backupFov;
        
        Vector3 screenCornerRT = ScreenToBookPlane2D(new Vector2(1.1f, 1.1f));
        m_SizeHalfX = screenCornerRT.x;
        m_SizeHalfY = screenCornerRT.y;

        m_SizeX = m_SizeHalfX * 2;
        m_SizeY = m_SizeHalfY * 2;

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] XYZ = mesh.vertices;
        XYZ[0] = new Vector3(-m_SizeHalfX, -m_SizeHalfY);
        XYZ[1] = new Vector3(+m_SizeHalfX, -m_SizeHalfY);
        XYZ[2] = new Vector3(+m_SizeHalfX, +m_SizeHalfY);
        XYZ[3] = new Vector3(-m_SizeHalfX, +m_SizeHalfY);
        // The vertex array is a copy, so it has to be assigned back for the change to take effect.
        mesh.vertices = XYZ;

        yield return null;
    }

    public void TurnOnLiveBackground(bool on, bool takePhoto)
    {
        if(on)
        {
            if (null != m_WebCamTexture)
            {
                // The texture is stopped before its requested size changes and then restarted.
                m_WebCamTexture.Stop();
                m_WebCamTexture.requestedWidth = 800;
                m_WebCamTexture.requestedHeight = 600;
                m_WebCamTexture.Play();
                
                BackgroundTexture = m_WebCamTexture;

                // uv mapping
                float aspect = (float)Screen.width / (float)Screen.height;
                // Crops the feed vertically to match the screen aspect; the local named
                // requestedWidth actually holds the matching feed height. Example on a 1920x1080
                // screen: 800 / 1.778 = 450 and 450 / 600 = 0.75, so vGap is 0.125 and v runs from
                // 0.125 to 0.875.
                float requestedWidth = Mathf.Floor((float)m_WebCamTexture.requestedWidth / aspect);
                float vGap = (1.0f - requestedWidth / (float)m_WebCamTexture.requestedHeight) * 0.5f;
                UVMapping(0, 1, vGap, 1.0f - vGap);
            }
        }
        else
        {
            if (null != m_WebCamTexture &&
                m_WebCamTexture.isPlaying)
            {
                if (takePhoto)
                {
                    // A photo restarts the feed at 1920x1080 with full UVs, and Update keeps a
                    // frame once m_FrameSkip runs out. Until then the feed keeps playing, and
                    // IsLiveBackgroundOn stays true.
                    m_WebCamTexture.Stop();
                    m_WebCamTexture.requestedWidth = 1920;
                    m_WebCamTexture.requestedHeight = 1080;
                    m_WebCamTexture.Play();
                    m_TakePhoto = true;
                    m_FrameSkip = 5;

                    UVMapping(0, 1, 0, 1);
                }
                else
                {
                    // Without a photo the feed is only stopped; the background texture stays set
                    // to the webcam texture.
                    m_WebCamTexture.Stop();
                }
            }
        }
	}

    public bool IsLiveBackgroundOn()
    {
        // True only while the webcam texture exists and is playing, which includes the frames of a
        // photo capture.
        bool result = false;
        if(null != m_WebCamTexture && m_WebCamTexture.isPlaying)
        {
            result = true;
        }
        return result;
    }

    void OnModelPreChange(Model oldModel, Model newModel)
    {
        if(null != newModel)
        {
            // Before the model changes, the new model's current background name is reset to its
            // stored BackgroundTextureName.
            newModel.CurrentBackgroundTextureName = newModel.BackgroundTextureName;
        }
    }

    /// <summary>
    /// Rewrites the mesh UVs so the quad shows only the texture area from inUVLeft to inUVRight and
    /// from inUVBottom to inUVTop. Each corner is first normalized to 0 or 1 from its vertex
    /// position, then scaled and offset; with bottom 0.125 and top 0.875, a top corner gets v = 1 *
    /// 0.75 + 0.125 = 0.875. It needs m_SizeHalfX and m_SizeX to already match the vertices.
    /// </summary>
    protected void UVMapping(float inUVLeft, float inUVRight, float inUVBottom, float inUVTop)
    {
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
        Vector2[] UV = mesh.uv;
        Vector3[] XYZ = mesh.vertices;

        float widthUV = inUVRight - inUVLeft;
        float heightUV = inUVTop - inUVBottom;

        // Mapping UV
        for (int i = 0, i_max = UV.Length; i < i_max; i++)
        {
            Vector3 v = XYZ[i];
            Vector2 uv = UV[i];
            uv.x = (v.x + m_SizeHalfX) / m_SizeX;
            uv.x = uv.x * widthUV + inUVLeft;

            uv.y = (v.y + m_SizeHalfY) / m_SizeY;
            uv.y = uv.y * heightUV + inUVBottom;
            UV[i] = uv;
        }

        mesh.uv = UV;
    }
}
