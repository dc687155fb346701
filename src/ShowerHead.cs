using UnityEngine;
using LordeRix;

/// <summary>
/// Animated shower head on the UI canvas; the pipe is stretched from the top of the canvas down to
/// the head.
/// </summary>
public class ShowerHead : MonoBehaviour
{

    [SerializeField]
    private RectTransform m_showerHead;

    [SerializeField]
    private RectTransform m_showerPipe;

    private Canvas m_canvas;

    [SerializeField]
    private Vector2 m_defaultPosition = new Vector2(0, 0);

    [SerializeField]
    private Vector2 m_disabledPosition = new Vector2(0, 0);

    private RectTransform canvasRect;
    private Vector2Tween tweenMovement;
    private bool m_isDisabled = false;

    // Use this for initialization
    void Awake()
    {
        m_canvas = GetComponentInParent<Canvas>();
        canvasRect = m_canvas.GetComponent<RectTransform>();
        // Starts by tweening to the disabled spot, and Update deactivates the object when that
        // tween ends.
        MoveToDisabledPosition();
    }

    // Update is called once per frame
    void Update()
    {
        if (tweenMovement != null)
        {
            if (!tweenMovement.IsFinished())
            {
                m_showerHead.anchoredPosition = tweenMovement.GetValue();
                UpdatePipeSizeAndPos();
                // The value is read before advancing, so each frame shows the position from the
                // previous step.
                tweenMovement.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));
            }
            else
            {
                m_showerHead.anchoredPosition = tweenMovement.GetEndValue();
                UpdatePipeSizeAndPos();
                tweenMovement = null;
                // Deactivation is deferred to the end of the tween, so the exit animation is still
                // visible.
                gameObject.SetActive(!m_isDisabled);
            }
        }
    }

    public void MoveTo(Vector2 worldPos)
    {
        MoveTo(worldPos, 0.1F);
    }
    public void MoveTo(Vector2 worldPos, float time)
    {
        Vector2 screenPos = (Vector2)Camera.main.WorldToViewportPoint(worldPos);
        // Viewport (0..1) is scaled to canvas size; y has the canvas height subtracted, so
        // positions assume an anchor at the top. For example, viewport (0.5, 0.25) on a 1000x2000
        // canvas gives (500, -1500).
        Vector2 position = new Vector2(screenPos.x * canvasRect.sizeDelta.x, screenPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y);
        tweenMovement = new Vector2Tween(0, time, m_showerHead.anchoredPosition, position,
                                                LordeRix.EasingType.LINEAR, LordeRix.EasingOption.NORMAL);
        // Advances one frame at once so a 0.1 s follow tween responds on the first frame.
        tweenMovement.UpdateWithDeltaX(LordeRix.Time.getDeltaTime(TimeChannel.GAME));
        m_isDisabled = false;
        gameObject.SetActive(true);

    }

    private void UpdatePipeSizeAndPos()
    {
        //Position should be adjusted on the y-axis based on the head position as its pivot is based at the origin.
        m_showerPipe.sizeDelta = new Vector2(m_showerPipe.sizeDelta.x, -m_showerHead.anchoredPosition.y);
        // The pipe's pivot is centred, so it is shifted up by half its height. For example, head y
        // = -1500 gives height 1500 and centre y = -750, so the pipe spans the top down to the head.
        m_showerPipe.anchoredPosition = m_showerHead.anchoredPosition + ((m_showerPipe.sizeDelta.y / 2) * Vector2.up);
    }

    public void MoveToDefaultPosition()
    {
        tweenMovement = new Vector2Tween(0, 1, m_showerHead.anchoredPosition, m_defaultPosition,
                                            LordeRix.EasingType.ELASTIC_EASE_OUT, LordeRix.EasingOption.NORMAL);
        tweenMovement.UpdateWithAbsX(0);

        m_isDisabled = false;
        gameObject.SetActive(true);
    }
    public void MoveToDisabledPosition()
    {
        tweenMovement = new Vector2Tween(0, 1, m_showerHead.anchoredPosition, m_disabledPosition,
                                            LordeRix.EasingType.BACK_EASE_IN, LordeRix.EasingOption.NORMAL);
        tweenMovement.UpdateWithAbsX(0);
        m_isDisabled = true;
    }
}
