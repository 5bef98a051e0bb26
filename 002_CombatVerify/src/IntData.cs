/*
 * Attaches one public integer to a GameObject.
 */
using UnityEngine;

public class IntData : MonoBehaviour
{
	public int data;
}
