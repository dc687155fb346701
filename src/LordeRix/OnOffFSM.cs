namespace LordeRix
{
    /// <summary>
    /// Two states, on and off. Each id is also the action that moves to that state: k_on turns
    /// the machine on from off, k_off turns it off from on.
    /// </summary>
    public class OnOffFSM : FSMDescriptor
    {
        public const int k_on = 0, k_off = 1;

        public OnOffFSM()
        {
            AddStateInfo(k_on, "ON");
            AddStateInfo(k_off, "OFF");

            AddTransitionInfo(k_on, "TURN_ON", k_off, k_on);
            AddTransitionInfo(k_off, "TURN_OFF", k_on, k_off);
        }
    }
}
