/// <summary>
/// Holds one section's id, star level, energy cost, and current and maximum entry counts, as passed
/// to the constructor.
/// </summary>
public class SectionLimitInfo
{
    public int SecId;
    public int StarLv;
    public int HasEnterCnt;
    public int MaxEnterCnt;
    public int EnergyCost;
    public SectionLimitInfo(int secId, int starlv, int cost, int curCnt, int maxCnt)
    {
        SecId = secId; StarLv = starlv; EnergyCost = cost; HasEnterCnt = curCnt; MaxEnterCnt = maxCnt;
    }
}
