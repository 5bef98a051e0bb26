/*
 * Shows two frame rates and CardGame.VerCode in cyan near the top right. Update averages per-frame
 * rates over windows of updateDelay seconds, and OnRenderObject counts render callbacks per real
 * second. The static isEnabled stops updating and drawing for every instance.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {
	
	public float updateDelay = 0.5f;
	
	private Rect mTxtRect;
	public int posX = 400;
	public int posY = 40;
	public int width = 200;
	public int height = 50;
	
	private float accum;
	private int frames;
	private float timeleft;
	private string fps = string.Empty;
	
	private int mRenderCount;
	private float mLastTime;
	private float mRenderFPS = 0f;
	
	public static bool isEnabled = true;
	
	// Use this for initialization
	void Awake () {
		mTxtRect.Set(Screen.width - width, posY, width, height);
		timeleft = updateDelay;
	}
		
	// Update is called once per frame
	void Update () {
		if(!isEnabled)
		{
			return;
		}
		
	    timeleft -= Time.deltaTime; 
	    // Adds this frame's rate, scaled by timeScale. With 0.02 s frames and timeScale 1, each
	    // frame adds 50, so after about 25 frames the window closes and shows 50.0.
	    accum += Time.timeScale/Time.deltaTime; 
    	++frames; 
		if( timeleft <= 0.0 ) 
		{ 
	        fps = (accum/frames).ToString("f1"); 
	        timeleft = updateDelay; 
	        accum = 0.0f; 
	        frames = 0; 
    	} 

	}
	
	void OnRenderObject()
	{
		mRenderCount++;
		if(Time.realtimeSinceStartup - mLastTime > updateDelay){
			// Render callbacks divided by the real seconds elapsed, measured over windows longer
			// than updateDelay.
			mRenderFPS = (float)(mRenderCount/(Time.realtimeSinceStartup - mLastTime));
			mLastTime = Time.realtimeSinceStartup;
			mRenderCount = 0;
		}
	}
	
	void OnGUI()
	{
		if(!isEnabled)
		{
			return;
		}
		GUI.color = Color.cyan;
		GUI.Label(mTxtRect, string.Format("FPS U-{0},R-{1}\n{2}", fps, mRenderFPS.ToString("f1"), CardGame.VerCode));
	}
	
}
