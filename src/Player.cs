/*
 * Component holding only a public integer id, with no behaviour of its own.
 */
using UnityEngine;

public sealed class Player : HKBehaviour
{
    public int id;
}
