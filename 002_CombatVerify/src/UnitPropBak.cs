using System;
using System.Xml.Serialization;

/// <summary>
/// 武将属性备份
/// </summary>
[Serializable]
public class UnitPropBak
{
    /// <summary>编号</summary>
    public int UnitId;
    /// <summary>基础武将编号</summary>
    public int BaseCardId;
    /// <summary>等级</summary>
    public int Level;
    /// <summary>战斗坐标</summary>
    public Position Position;
    /// <summary>军心</summary>
    public int Morale;
}
