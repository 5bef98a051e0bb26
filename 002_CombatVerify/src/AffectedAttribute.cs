/*
 * Pairs a skill result type with one integer parameter, both set once by the constructor.
 */
using UnityEngine;

public class AffectedAttribute
{
    public SKILL_RESULT_TYPE ResultType; //技能效果类型
    public int Param1; //范围1或强度1（如果存在时间的要用幅度）

    public AffectedAttribute(SKILL_RESULT_TYPE rtype, int param)
    {
        ResultType = rtype;
        Param1 = param;
    }
}
