/*
 * A list item component whose Init sets nothing.
 */
using UnityEngine;

class Item_Arena : MonoBehaviour {

    public void Init()
    {

    }
}
