/*
 * An NGUI tweener that moves a MegaPageFlip's turn value from from to to. It also keeps the curl
 * mesh's two materials with their original textures, so screenshots placed on them can be undone.
 */
using UnityEngine;

public class TurnPageControl : UITweener
{
    public MegaPageFlip megaPageFlip;

    public Material mat1;

    public Material mat2;

    public MeshRenderer meshRender;

    public void ResetMat1Texture()
    {
        mat1.mainTexture = mTexture1;
    }

    public void ResetMat2Texture()
    {
        mat2.mainTexture = mTexture2;
    }

    void Awake()
    {
        // Renderer.materials gives this renderer its own material copies; the textures read here
        // are what ResetMat1Texture and ResetMat2Texture restore.
        mat1 = meshRender.materials[0];
        mTexture1 = mat1.mainTexture;
        mat2 = meshRender.materials[1];
        mTexture2 = mat2.mainTexture;
    }

    private Texture mTexture1;
    private Texture mTexture2;

    public float from;

    public float to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // The value is truncated to a whole number: from 0 to 100 at factor 0.456 gives 45.
        int value = (int)(from * (1f - factor) + to * factor);
        megaPageFlip.turn = value;
    }

    static public TurnPageControl Begin(GameObject go, float duration, float to)
    {
        TurnPageControl comp = UITweener.Begin<TurnPageControl>(go, duration);

        if (comp.mat1.mainTexture == null)
        {
            comp.ResetMat1Texture();
        }
        if (comp.mat2.mainTexture == null)
        {
            comp.ResetMat2Texture();
        }

        // Starting from the current turn lets a tween continue from wherever a drag left the page.
        comp.from = comp.megaPageFlip.turn;
        comp.to = to;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }

        return comp;
    }
}
