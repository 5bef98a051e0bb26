// A UIGrid that calls onRepositionFinished after every reposition.
public class UISortGrid : UIGrid
{
	public System.Action onRepositionFinished;

	public override void Reposition()
	{
		base.Reposition();
		if (onRepositionFinished != null)
		{
			onRepositionFinished();
		}
	}
}
