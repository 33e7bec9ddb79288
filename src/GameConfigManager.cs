/*
 * Holds inspector-set item amounts and the item price. SetBuyPrice lets a price parsed from the
 * store replace the configured value.
 */
using UnityEngine;

public class GameConfigManager : MonoBehaviourSingleton<GameConfigManager> 
{
    [SerializeField]
    int freeItemAmount;
    public int GetFreeItemAmount
    {
        get { return freeItemAmount; }
    }

    [SerializeField]
    int buyItemAmount;
    public int GetBuyItemAmount
    {
        get { return buyItemAmount; }
    }

    [SerializeField]
    float buyPrice;
    public float GetBuyPrice
    {
        get { return buyPrice; }
    }

    public void SetBuyPrice(float price)
    {
        buyPrice = price;
    }
}
