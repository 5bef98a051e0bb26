/*
 * Holds the XftInfo entries that EffectManager.LoadDataFromLib reads into its skill table.
 */
using UnityEngine;

public class XftLib : MonoBehaviour {

    public XftInfo[] XftList;
}
