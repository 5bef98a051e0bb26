using UnityEngine;

// The promotion or relegation match entry that ArenaPane adds to its list.
class Item_Arena2 : MonoBehaviour
{
	public const string path = "GUI2.0/Prefabs/MissionSystem/Item_Arena2";
}
