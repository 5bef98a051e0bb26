// Stand-in for the MegaFiers mesh-deformation plugin: plain holders, nothing is deformed.
using UnityEngine;

public class MegaBox3
{
}

public class MegaModifiers : MonoBehaviour
{
}

public class MegaModifyObject : MegaModifiers
{
}

public class MegaModifier : MonoBehaviour
{
}

public class MegaPageFlip : MegaModifier
{
	public float turn;
}

public class MegaMeshPage : MonoBehaviour
{
	public void Rebuild() { }
}
