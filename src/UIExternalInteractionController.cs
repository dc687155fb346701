/*
 * Exposes a public Trigger that lets outside code relay an interaction to the base controller.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIExternalInteractionController : UIInteractionController
{
    public void Trigger()
    {
        RelayInteractionToBase();
    }
}
