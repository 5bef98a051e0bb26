/*
 * Wraps a spawned effect GameObject and decides once, at construction, how it is shown and hidden.
 * Objects carrying a ParticleSysComp are switched through that component and kept for reuse.
 * Objects found with either timed-destroy component, looked up by name, are destroyed when
 * deactivated. Active does nothing for those two kinds, and ErrorType objects are ignored by both
 * Active and DeActive.
 */
using UnityEngine;
public class CompWrapper
{
    enum CompType
    {
        ErrorType = 0,
        Seltenor,
        SKMagic,
        DynEle,
    }

    GameObject mGo;
    CompType mType;

    public CompWrapper(GameObject go)
    {
        // The checks run in order, so an object with a ParticleSysComp counts as Seltenor even if
        // it also has a timed-destroy component.
        if (go.GetComponent<ParticleSysComp>() != null)
        {
            mType = CompType.Seltenor;
        }
        else if (go.GetComponent("SM_destroyThisTimed") != null)
        {
            mType = CompType.SKMagic;
        }
        else if( go.GetComponent("destroyThisTimed") != null)
        {
            mType = CompType.DynEle;
        }
        else
        {
            mType = CompType.ErrorType;
        }
        mGo = go;
    }
    public CompWrapper(ParticleSysComp ps)
	{
		mGo = ps.gameObject;
        mType = CompType.Seltenor;
	}

    public void Active()
    {
        switch (mType)
        {
            case CompType.Seltenor:
                ParticleSysComp ps = mGo.GetComponent<ParticleSysComp>();
				if (ps != null)
				{
					ps.Active();
				}
                break;
            case CompType.SKMagic:
            case CompType.DynEle:
                break;
        }
    }
    
    public void DeActive()
    {
        switch (mType)
        {
            case CompType.Seltenor:
                ParticleSysComp ps = mGo.GetComponent<ParticleSysComp>();
				if (ps != null)
				{
					ps.DeActive();
				}
                break;
            case CompType.SKMagic:
            case CompType.DynEle:
                Object.Destroy(mGo);
                
                break;
        }
    }

    /// <summary>
    /// When dontDestroyKLEft is true, only a Seltenor object survives, by being deactivated. Every
    /// other kind, and any object when the flag is false, is destroyed.
    /// </summary>
    public void Destroy(bool dontDestroyKLEft)
    {
        if (dontDestroyKLEft && mType == CompType.Seltenor)
        {
            DeActive();
        }
        else
        {
            Object.Destroy(mGo);
        }
    }

    public GameObject gameObject
    {
        get { return mGo; }
    }

    public Transform transform
    {
        get { return mGo.transform; }
    }
}
