/*
 * Purchase dialog that shows an item graphic and the LockBank cost of the lock being bought, using
 * the animated base for showing and hiding.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;

public class UIPurchaseDialog : UIBMonoAnimated
{
	[SerializeField]
	private RectTransform m_itemContainer;

	[SerializeField]
	private TextLocalisationMono m_costText;

	private const string k_name = "UIPurchaseDialog";
    public void SetItem(string in_lockName, IUIGraphicProvider in_item)
    {
        // The graphic provider creates the graphic for the item container, and it is then parented
        // there without keeping world position.
        in_item.CreateGraphic(m_itemContainer).SetParent(m_itemContainer, false);

		// The cost shown comes from LockBank under the same lock name that a purchase would use.
		m_costText.SetParams(LockBank.GetInstance().GetCost(in_lockName));
    }

    public override void StartInitializationState()
    {
        m_UIContainer = transform.Find("Container").gameObject;

        base.StartInitializationState();
    }

    public override void StartDismissedState()
    {
        m_UIContainer.SetActive(false);

        base.StartDismissedState();
    }
}
