/*
 * Keeps one scene instance that holds flyout prefabs and offers static calls to spawn them. Each
 * call spawns a flyout through TrashMan at a world position, then passes a number and a gained
 * flag to its UIFlyout component if it has one. The calls read prefabs through the stored
 * instance, so one instance must have run Awake first.
 */
using UnityEngine;


public class FlyoutManager : MonoBehaviour
{
    public GameObject CurrencyFlyoutPrefab;

    public GameObject CloseCallBonusFlyoutPrefab;

    private static FlyoutManager mInstance;


    private void Awake()
    {
        if (mInstance != null)
        {
            // Destroys only this extra component, not its GameObject, so the first instance stays
            // the one the static calls use.
            GameObject.Destroy(this);
            return;
        }

        mInstance = this;
    }

    public static void SpawnCurrencyFlyout(CCurrency currency, Vector3 pos, bool gained = false)
    {
        GameObject o = TrashMan.spawn(mInstance.CurrencyFlyoutPrefab, pos, Quaternion.identity);
        UIFlyout f = o.GetComponent<UIFlyout>();

        if (f != null)
        {
            f.Setup((int)currency.Amount, gained);
        }
    }

    public static void SpawnCloseCallBonusFlyout(int amount, Vector3 pos)
    {
        GameObject o = TrashMan.spawn(mInstance.CloseCallBonusFlyoutPrefab, pos, Quaternion.identity);
        UIFlyout f = o.GetComponent<UIFlyout>();

        if (f != null)
        {
            // The gained flag is true only for a positive amount, so zero or a negative bonus
            // shows as not gained.
            f.Setup(amount, amount > 0);
        }
    }

    public static void SpawnReachedGoalFlyout(GameObject reachedGoalPrefab, Vector3 pos)
    {
        if(reachedGoalPrefab == null)
        {
            return;
        }

        GameObject o = TrashMan.spawn(reachedGoalPrefab, pos, Quaternion.identity);
        UIFlyout f = o.GetComponent<UIFlyout>();

        if (f != null)
        {
            f.Setup(0, false);
        }
    }
}
