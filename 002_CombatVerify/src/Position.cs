using System.Runtime.InteropServices;

/// <summary>
/// 定义了在战场上的位置
/// </summary>
[StructLayout(LayoutKind.Sequential), System.Serializable]
public struct Position
{
    /// <summary>
    /// 初始化偏移参数
    /// </summary>
    /// <param name="row">横向参数</param>
    /// <param name="col">纵向参数</param>
    public Position(byte row, byte col)
    {
        this.row = row;
        this.column = col;
    }
    /// <summary>
    /// Row 4, column 4 lies outside the 3 by 2 grid, so IsValid() is false for it.
    /// </summary>
    public static Position Invalid = new Position(4, 4);
    /// <summary>
    /// 判断所在位置是否合法
    /// </summary>
    public bool IsValid()
    {
        // Row and column are bytes, so the >= 0 checks always hold; only the upper bounds matter.
        if (row >= 0 && row < 3 && column >= 0 && column < 2)
            return true;
        else
            return false;
    }
    /// <summary>
    /// 使无效
    /// </summary>
    public void MakeInvalid()
    {
        // Copies the sentinel fields instead of assigning Invalid, which is a mutable public
        // static.
        row = Invalid.row;
        column = Invalid.column;
    }
    /// <summary>
    /// 判断两坐标是否相等的操作符重载
    /// </summary>
    public static bool operator ==(Position x, Position y)
    {
        // Equals and GetHashCode are not overridden, so collections still use the default struct
        // comparison.
        return (x.row == y.row && x.column == y.column);
    }
    /// <summary>
    /// 判断两坐标是否不相等的操作符重载
    /// </summary>
    public static bool operator !=(Position x, Position y)
    {
        return (x.row != y.row || x.column != y.column);
    }
    /// <summary>
    /// 横向置位从 0 ~ 2
    /// </summary>
    public byte row;
    /// <summary>
    /// 纵向置位从 0 ~ 1
    /// </summary>
    public byte column;
}
