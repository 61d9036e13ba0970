/*
 * Purchase categories, plus a proxy struct that ties a purchase mode to a numeric id.
 */
using UnityEngine;

public enum PurchaseType
{
    Coin
}

public enum PurchaseMode { Adventure, Tour, Character, Plane, Boat, Car }
public struct PurchaseProxy
{
    public PurchaseMode mode;
    public int id;
}
