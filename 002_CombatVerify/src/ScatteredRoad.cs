using UnityEngine;

// A road of pieces (the children) that fly in from scattered offsets to their laid-out places.
public class ScatteredRoad : MonoBehaviour
{
	public float duration = 0.5f;
	public float scatter = 100f;
	private Vector3[] mPositions;

	public void Play()
	{
		// Places are read on the first Play, before any piece has moved.
		if (mPositions == null)
		{
			mPositions = new Vector3[transform.childCount];
			for (int i = 0; i < mPositions.Length; i++)
			{
				mPositions[i] = transform.GetChild(i).localPosition;
			}
		}
		for (int i = 0; i < mPositions.Length; i++)
		{
			GameObject piece = transform.GetChild(i).gameObject;
			piece.transform.localPosition = mPositions[i] + new Vector3(0f, i % 2 == 0 ? scatter : -scatter, 0f);
			TweenPosition.Begin(piece, duration, mPositions[i]);
		}
	}
}
