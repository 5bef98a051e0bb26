/*
 * Names special buff kinds; None is value zero, the enum's default.
 */
namespace NewLog
{
    public enum SpecialBuffType
    {
        None,
        Treasure,
        Revive,
        Control,
        Confuse,
        Transform,
        Summon
    }
}
