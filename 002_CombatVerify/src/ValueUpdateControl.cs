/*
 * Grants periodic regeneration based on real time since startup, so time-scale changes don't
 * affect it. Every 600 s it adds one energy and one action point, and on every sixth such grant it
 * adds one PvP token.
 */
using UnityEngine;

public class ValueUpdateControl : MonoBehaviour
{
    private static ValueUpdateControl instance;
   
    private int mark;
    public float time;
    public float recordPoint;
    
    public static ValueUpdateControl Instance()
    {
        if (instance == null)
        {
            // The component must sit on UIInfo's uiroot object; it is looked up there, not
            // created.
            instance = UIInfo.Instance().uiroot.GetComponent<ValueUpdateControl>();
        }
        return instance;
    }

	void Start ()
	{
	    recordPoint = Time.realtimeSinceStartup;
	}
	
	void Update () 
    {
        time = Time.realtimeSinceStartup;
        // Only one grant happens per check, so a gap longer than 600 s, such as a long pause,
        // still yields a single grant, because recordPoint jumps to the current time.
        if (time - recordPoint > 600)
	    {
	        recordPoint = time;
            PlayerController.Instance.Energy += 1;
            PlayerController.Instance.ActionPoint += 1;
            mark++;
	    }

        // mark counts grants. When it reaches 6 the token is given and the count starts over, so
        // one token arrives about every 3600 s.
        if (mark > 5)
        {
            PlayerController.Instance.PvpToken += 1;
            mark = 0;
	    }
	}
}
