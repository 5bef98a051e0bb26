// Stand-in for NGUI 2's widgets (UIWidget, UILabel, UISprite family, UIAtlas, UIPanel, UIDrawCall): values kept, sizes computed for layout, nothing drawn.
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Sizes come from simple counting rules for layout, and panels keep no widgets, so nothing is ever
/// batched or drawn.
/// </summary>
public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mDepth;
	[SerializeField] Material mMat;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Transform cachedTransform { get { return transform; } }
	public virtual Material material { get { return mMat; } set { mMat = value; } }
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	// Offset of the widget's top-left corner from its pivot, in units of relativeSize (y up).
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2(-0.5f * (p % 3), 0.5f * (p / 3));
		}
	}

	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	static Regex mCodes = new Regex(@"\[[0-9a-fA-F]{6}\]|\[-\]");
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	// Printed size in font-size units: half an em per ASCII character, a full em otherwise, one unit per line.
	public override Vector2 relativeSize
	{
		get
		{
			string[] lines = mCodes.Replace(mText, "").Split('\n');
			float w = 0f;
			foreach (string line in lines)
			{
				float lw = 0f;
				foreach (char c in line) lw += c < 128 ? 0.5f : 1f;
				w = Mathf.Max(w, lw);
			}
			return new Vector2(Mathf.Max(w, 1f), lines.Length);
		}
	}
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] Type mType = Type.Simple;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public virtual Type type { get { return mType; } set { mType = value; } }
}

public class UISlicedSprite : UISprite
{
}

public class UIAtlas : MonoBehaviour
{
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour
{
	public bool depthPass;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] float mAlpha = 1f;

	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
	public float alpha { get { return mAlpha; } set { mAlpha = value; } }

	/// <summary>
	/// AddWidget and Refresh do nothing here, whereas NGUI's panel adds the widget to its list and
	/// rebuilds its draw calls.
	/// </summary>
	public void AddWidget(UIWidget w) { }

	public void Refresh() { }
}
