/*
 * Plays an elastic grow-in from scale 0 to 1 over 0.7 seconds each time the object is enabled.
 * After that, it loops a pulse between 1 and 0.9 every 0.5 seconds, both on the GAME time channel.
 */
using LordeRix;
using UnityEngine;

public class UIAppearElastic : MonoBehaviour
{
    FloatTween introTween;
    FloatTween idleTween;

    // Use this for initialization
    void Start()
    {
        // Unity has already called OnEnable by this point, so this rebuilds the same two tweens
        // once more.
        OnEnable();
    }

    void OnEnable()
    {
        introTween = new FloatTween(0, 0.7f, 0, 1, EasingType.ELASTIC_EASE_OUT);
        idleTween = new FloatTween(0, 0.5f, 1, 0.9f, EasingType.QUAD_EASE_INOUT, EasingOption.PINGPONG);
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = LordeRix.Time.getDeltaTime(TimeChannel.GAME);
        if (!introTween.IsFinished())
        {
            introTween.UpdateWithDeltaX(deltaTime);
            if (introTween.IsFinished())
            {
                transform.localScale = Vector3.one * introTween.GetEndValue();
            }
            else
            {
                transform.localScale = Vector3.one * introTween.GetValue();
            }
        }
        else
        {
            idleTween.UpdateWithDeltaX(deltaTime);
            transform.localScale = Vector3.one * idleTween.GetValue();

            if (idleTween.IsFinished())
            {
                // Setting x back to 0 restarts the ping-pong cycle whenever the tween reports that
                // it has finished.
                idleTween.UpdateWithAbsX(0);
            }
        }
    }
}
