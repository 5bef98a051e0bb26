/*
 * Declares mesh modifier enums and a context struct bundling bounds, offset, modifier set and
 * GameObject, using UnityEngine types.
 */
using UnityEngine;

public enum MegaAxis
{
    X = 0,
    Y = 1,
    Z = 2,
}

public enum MegaJobType
{
    Modifier = 0,
    FaceNormalCalc = 1,
    VertexNormalCalc = 2,
    FaceTangentCalc = 3,
    VertexTangentCalc = 4,
}

/// <summary>
/// Named channels are distinct bits, combinable with |; All (32767) sets bits 0–14, covering every
/// one.
/// </summary>
public enum MegaModChannel
{
    None = 0,
    Verts = 1,
    UV = 2,
    UV1 = 4,
    UV2 = 8,
    Normals = 16,
    Tris = 32,
    Col = 64,
    Selection = 128,
    All = 32767,
}

public enum MegaNormalMethod
{
    Unity = 0,
    Mega = 1,
}

public enum MegaWeightChannel
{
    Red = 0,
    Green = 1,
    Blue = 2,
    Alpha = 3,
    None = 4,
}

public struct MegaModContext
{
    public MegaBox3 bbox;
    public Vector3 Offset;
    public MegaModifiers mod;
    public GameObject go;
}
