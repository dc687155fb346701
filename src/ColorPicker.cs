/*
 * UI button for one hair colour gradient; choosing it makes its gradient the colour ColorTool
 * paints with and moves one shared sparkle onto it. The selected picker and sparkle objects are
 * static state shared by all pickers, and the first picker to wake creates the sparkle.
 * SetGradient must run before Execute or GetGradientName, and the picker whose gradient is named
 * Red becomes the starting selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LordeRix;

[RequireComponent(typeof(Button))]
public class ColorPicker : MonoBehaviour, IUIGraphicProvider, IFlowActionMono
{
	private const string k_defaultColor = "Red";
	
    [SerializeField] 
	private UIColorBottle m_colorBottle;
	private Animator m_toolAni;
	private ColourGradient m_gradient;

	/// <summary>
	/// The one selected picker, shared across all instances.
	/// </summary>
	private static ColorPicker m_currentColor;
	private static ParticleSystem m_sparkle;
	private static Transform m_sparkleTransform;
	private static GameObject m_sparkleGameObject;
	
	public Color[] Colors;

	public void SetGradient(ColourGradient in_gradient)
	{
		m_gradient = in_gradient;
		Colors = m_gradient.Colors;
		m_colorBottle.SetGradient(in_gradient);

		// initial selected color
		if (m_gradient.Name == k_defaultColor)
		{
			SetAsActiveColour();
		}
	}

	public string GetGradientName()
	{
		return m_gradient.Name;
	}

	/// <summary>
	/// Clears the previous picker's highlight and sparkle, then writes this gradient's colours and
	/// layer count into ColorTool's static fields.
	/// </summary>
	private void SetAsActiveColour()
	{
		DisableSelection();
		m_currentColor = this;
		ColorTool.Color = m_gradient.Colors;
		ColorTool.Layers = m_gradient.Size;
	}

	public RectTransform CreateGraphic(RectTransform in_container)
	{
		return m_colorBottle.CreateGraphic(in_container);
	}

	public FlowActionResult Execute(FlowState in_state)
	{
		SetAsActiveColour();
		if (m_currentColor)
		{
			// m_currentColor is already this picker here, so the flag is cleared and then set
			// again on the same animator.
			m_currentColor.m_toolAni.SetBool("selected", false);
		}
		m_toolAni.SetBool("selected", true);
		m_currentColor = this;

		SetupSparkle(transform.parent);
        GlobalDirector.Service<AudioService>().Play2DSound("SFX_Tool_Select_" + HairTool.Tool.COLOR_SMALL.ToString());

        return FlowActionResult.EXECUTED;
	}

	void Awake()
	{
		m_toolAni = transform.parent.GetComponent<Animator>();

		//we may need multiple sparkles as we scale this, just one for the moment
		if(!m_sparkle)
		{
            // Only the first picker to wake creates the sparkle; later ones reuse it.
            GameObject prefab = Resources.Load("Prefabs/Particles/ToolSparkleLight_Particle") as GameObject;
			m_sparkleGameObject = GameObject.Instantiate(prefab) as GameObject;
			m_sparkleTransform = m_sparkleGameObject.transform;
			m_sparkleGameObject.name = "ColorPickerSparkle";
			m_sparkleGameObject.SetActive(false);
			m_sparkle = m_sparkleGameObject.GetComponent<ParticleSystem>();
		}
	}

	public static void Activate()
	{
		if(m_currentColor)
		{
			m_currentColor.m_toolAni.SetBool("selected",true);
			SetupSparkle(m_currentColor.transform.parent);
		}
	}

	public static void DisableSelection()
	{
		if(m_currentColor)
		{
			m_currentColor.m_toolAni.SetBool("selected",false);
			m_sparkleGameObject.SetActive(false);
		}
	}

	private static void SetupSparkle(Transform parent)
	{
		// Reparents the sparkle under the picker's parent, draws it last among siblings, and
		// centres it at unit scale.
		m_sparkleTransform.parent = parent;
		m_sparkleTransform.SetAsLastSibling();
		m_sparkleTransform.localPosition = Vector3.zero;
		m_sparkleTransform.localScale = Vector3.one;
		m_sparkleGameObject.SetActive(true);
	}
}
