using LordeRix;
using UnityEngine;
using UnityEngine.Events;

//Animates the scale of the supplied rectTransform attached to this object
public class UIAnimationScale : UIAnimationBase<float>
{
    /// <summary>
    /// Scale the panel starts from while hidden; HiddenValue writes back into this field, so
    /// changing it at runtime moves the start point.
    /// </summary>
    [SerializeField]
    float scaleFrom;

    [SerializeField]
    float scaleTo = 1f;

    protected override float HiddenValue
    {
        get
        {
            return scaleFrom;
        }
        set
        {
            scaleFrom = value;
        }
    }

    protected override float ShownValue
    {
        get
        {
            return scaleTo;
        }
    }

    RectTransform m_rectTransform;
    FloatTween m_tween;

    protected override Tween<float> Tween
    {
        get
        {
            return this.m_tween;
        }
    }

    /// <summary>
    /// Runs before SetValue is used, so the cached RectTransform and tween are ready; X and Y get
    /// the value, Z stays at 1.
    /// </summary>
    protected override void Initialize()
    {
        m_rectTransform = GetComponent<RectTransform>(); //Get the rect transform that we will be animating
        m_tween = new FloatTween();
    }

    protected override void SetValue(float in_value)
    {
        m_rectTransform.localScale = new Vector3(in_value, in_value, 1f);
    }
}
