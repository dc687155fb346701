using UnityEngine;

/// <summary>
/// The scene's coin effect: coins fly from where they were earned to the coin counter. There is no
/// art for it here, so the effect is a log line.
/// </summary>
public class CurrencyAnimationManager : MonoBehaviour
{
    public void SpawnCoins(Vector3 in_source, int in_amount)
    {
        Debug.Log(string.Format("CurrencyAnimationManager: {0} coins from {1}", in_amount, in_source));
    }
}
