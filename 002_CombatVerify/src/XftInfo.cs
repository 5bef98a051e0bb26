/*
 * Holds one skill's effect settings and converts them to and from one comma-separated text line;
 * it is Serializable so Unity can store an array of them on XftLib.
 */
using System;
using System.Globalization;

[Serializable]
public class XftInfo
{
    public int SkillID = 0;             //技能ID
    public string XftName = string.Empty;   //技能取动作名
    public string HitXftName = string.Empty; //受影响动作名

    public string XftSound = string.Empty; //技能音效
    public string HitXftSound = string.Empty; //受影响音效

    public EftBehaviour Behaviour = EftBehaviour.AriseBody;     //动作行为特征
    public float Speed = 45.0f;         //移动速度
    public float ParamVal = 0.3f;         //参数值
    public int ShakeVal = 0;           //震动

    public bool MoveAvatar = true; //受影响后退

    /// <summary>
    /// The second argument is stored in XftName, and HitXftName stays empty. val goes to ParamVal
    /// for Arise behaviours and to Speed for the others, while the other field keeps its default;
    /// MissileAvatar with val 60 gives Speed 60 and ParamVal 0.3.
    /// </summary>
    public XftInfo(int sid, string hitXft, EftBehaviour b, float val)
    {
        SkillID = sid;
        XftName = hitXft;
        Behaviour = b;

        switch (Behaviour)
        {
            case EftBehaviour.AriseHead:
            case EftBehaviour.AriseBody:
            case EftBehaviour.AriseFoot:
            case EftBehaviour.AriseRow:
            case EftBehaviour.AriseCol:
            case EftBehaviour.AriseAll:
            case EftBehaviour.AriseAOE:
            case EftBehaviour.AriseRepeat:
                ParamVal = val;
                break;

            case EftBehaviour.MissileAvatar:
            case EftBehaviour.MissileRow:
            case EftBehaviour.MissileCol:
            case EftBehaviour.MissileAll:
            case EftBehaviour.MissileAOE:
            case EftBehaviour.MissileRepeat:
            case EftBehaviour.Bounce:
            case EftBehaviour.Chain:
            case EftBehaviour.Beam:
                Speed = val;
                break;
        }
    }

    public XftInfo(int sid, string xftName, string hitName, string xftSound, string hitSound,
        EftBehaviour b, float spd, float pval, int sval, bool move)
    {
        SkillID = sid;
        XftName = xftName;
        HitXftName = hitName;
        XftSound = xftSound;
        HitXftSound = hitSound;
        Behaviour = b;
        Speed = spd;
        ParamVal = pval;
        ShakeVal = sval;
        MoveAvatar = move;
    }

    /// <summary>
    /// Field order must match FromString and GetMemberNameStr. No field may contain a comma. Numbers
    /// are written with the invariant culture, so decimals always use a dot whatever the machine
    /// culture.
    /// </summary>
    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",
            SkillID, XftName, HitXftName, XftSound, HitXftSound, Behaviour, Speed, ParamVal, ShakeVal, MoveAvatar);
    }

    /// <summary>
    /// Returns null for an empty string or a field count other than 10, and a bad number, enum name
    /// or bool makes its Parse call throw. Enum.Parse takes the name ToString writes and bool.Parse
    /// accepts its True, so a line such as 7,fx,hit,s,hs,Beam,45,0.3,0,True converts both ways.
    /// </summary>
    public static XftInfo FromString(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
        string[] vals = str.Split(new char[] { ',' });
        if (vals.Length != 10)
        {
            return null;
        }
        return new XftInfo(
            int.Parse(vals[0]), vals[1], vals[2], vals[3], vals[4],
            (EftBehaviour)Enum.Parse(typeof(EftBehaviour), vals[5]), 
            float.Parse(vals[6], CultureInfo.InvariantCulture), float.Parse(vals[7], CultureInfo.InvariantCulture), 
            int.Parse(vals[8]), bool.Parse(vals[9]));
    }


    /// <summary>
    /// Header line naming the fields in the order ToString writes them.
    /// </summary>
    public static string GetMemberNameStr()
    {
        return "SkillID,XftName,HitXftName,XftSound,HitXftSound,Behaviour,Speed,ParamVal,ShakeVal,MoveAvatar";
    }
}
