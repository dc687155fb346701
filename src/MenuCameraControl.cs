/*
 * Moves an orthographic menu camera between three preset framings, either eased over time or at
 * once. TweenTo starts a position tween and a size tween of equal length. Update advances both
 * each frame on the game time channel and clears them together when they finish. GoTo scales its
 * sizes by screen aspect, while GoToIPAD applies the raw preset sizes.
 */
using LordeRix;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MenuCameraControl : MonoBehaviour {

    public enum CameraState
    {
        CentredOut,
        CentredIn,
        SideOut
    };

    public CameraState CurrentState;

    /// <summary>
    /// Preset sizes are used as-is by GoToIPAD and scaled by TweenTo; multiplied by 0.75 they equal
    /// GoTo's literals 2.895, 2.4 and 3.75.
    /// </summary>
    const float centredOutSize = 3.86f;
    const float centredInSize = 3.2f;
    const float sideOutSize = 5f;

    private Vector3Tween      m_tweenPos;
    private FloatTween        m_tweenSize;
    private Camera            m_camera;
    private const float       k_transitionTime = 1.0f;
    private readonly Vector3  centredOutPos     = new Vector3(0.51f,0.55f,-10.0f);
    private readonly Vector3  centredInPos      = new Vector3(0.51f, 0.77f, -10.0f);
    private readonly Vector3  sideOutPos        = new Vector3(0.0f, 0.0f, -10.0f);

    // Use this for initialization
    void Start () {
        m_camera = GetComponent<Camera>();
    }
	
	// Update is called once per frame
	void Update () {
        if (IsTweening())
        {
            m_tweenPos.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));
            m_tweenSize.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));
            // Both tweens share one duration, so the end of the position tween decides when both
            // snap to their end values and are cleared.
            if (m_tweenPos.IsFinished())
            {
                transform.position = m_tweenPos.GetEndValue();
                m_camera.orthographicSize = m_tweenSize.GetEndValue();
                m_tweenPos = null;
                m_tweenSize = null;
            }
            else
            {
                transform.position = m_tweenPos.GetValue();
                m_camera.orthographicSize = m_tweenSize.GetValue();
            }
        }
	}

    public void TweenTo(CameraState state)
    {
        TweenTo(state, k_transitionTime);
    }

    /// <summary>
    /// Any value outside the enum falls through to SideOut, as it does in both Go methods.
    /// </summary>
    public void TweenTo(CameraState state, float tweenTime)
    {
        Vector3 pos;
        float size;
        switch (state)
        {
            case CameraState.CentredOut:
                pos = centredOutPos;
                size = centredOutSize;
                break;
            case CameraState.CentredIn:
                pos = centredInPos;
                size = centredInSize;
                break;
            case CameraState.SideOut:
            default:
                pos = sideOutPos;
                size = sideOutSize;
                break;
        }

        // Scales the preset by 1536/2048 and then by screen height over width. For CentredOut,
        // 3.86 gives 2.895, and on a 1920x1080 screen about 1.63, which becomes the size tween's
        // target.
        float height = size / 2048f * 1536f;
        float width = height / Screen.width * Screen.height;

        // Starts from the camera's current position and size, and replaces any tween already
        // running.
        m_tweenPos = new Vector3Tween(0.0f, tweenTime, transform.position, pos, EasingType.QUAD_EASE_OUT);
        m_tweenSize = new FloatTween(0.0f, tweenTime, m_camera.orthographicSize, width, EasingType.QUAD_EASE_OUT);
        CurrentState = state;
    }

    /// <summary>
    /// Fetches the camera itself, so this can run before Start. A tween that is still running keeps
    /// overwriting the pose on later frames.
    /// </summary>
    public void GoTo(CameraState state){
        if (m_camera == null)
        {
            m_camera = GetComponent<Camera>();
        }
        Vector3 pos;
        float size;
        switch (state){
            case CameraState.CentredOut:
                pos = centredOutPos;
                size = 2.895f;
                break;
            case CameraState.CentredIn:
                pos = centredInPos;
                size = 2.4f;
                break;
            case CameraState.SideOut:
            default:
                pos = sideOutPos;
                size = 3.75f;
                break;
        }

        transform.position = pos;
        // Uses the same aspect scaling as TweenTo, but without the 0.75 step: 2.895 * 1080 / 1920
        // ≈ 1.63.
        m_camera.orthographicSize = size / Screen.width * Screen.height;
        CurrentState = state;
    }

    //IPAD SPECIFIC STATES
    public void GoToIPAD(CameraState state)
    {
        if (m_camera == null)
        {
            m_camera = GetComponent<Camera>();
        }
        Vector3 pos;
        float size;
        switch (state)
        {
            case CameraState.CentredOut:
                pos = centredOutPos;
                size = centredOutSize;
                break;
            case CameraState.CentredIn:
                pos = centredInPos;
                size = centredInSize;
                break;
            case CameraState.SideOut:
            default:
                pos = sideOutPos;
                size = sideOutSize;
                break;
        }

        transform.position = pos;
        // No aspect scaling here: the preset constant becomes the orthographic size directly.
        m_camera.orthographicSize = size;
        CurrentState = state;
    }

    public void TweenToCentredOut()
    {
        TweenTo(CameraState.CentredOut);
    }

    public void TweenToCentredIn()
    {
        TweenTo(CameraState.CentredIn);
    }

    public void TweenToSideOut()
    {
        TweenTo(CameraState.SideOut);
    }

    /// <summary>
    /// True only while both tweens exist; Update nulls them together on completion.
    /// </summary>
    public bool IsTweening()
    {
        return m_tweenPos != null && m_tweenSize != null;
    }
}
