/*
 * Holds a public Shield reference and adds no behaviour: Start is empty.
 */
using UnityEngine;

public class Balloon : HKBehaviour {

    public Shield shield;
    GameObject myPlayer;
    GameObject myCar;

    public void Start()
    {

    }
}
