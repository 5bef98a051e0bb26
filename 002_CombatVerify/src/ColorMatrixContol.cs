/*
 * Drives a color-matrix material on an NGUI widget by splitting a 20-float matrix into four row
 * vectors and one offset vector and writing them as shader properties; a debug button applies a
 * preset.
 */
using System;
using UnityEngine;

public class ColorMatrixContol : MonoBehaviour {

	public enum Effect
    {
        Inversion, Brightness, Saturation, Contrast, Hue, Threshold
    }
	
    /// <summary>
    /// Each preset is 20 floats in row order: four groups of four for _R, _G, _B and _A, then the
    /// four _Offset values.
    /// </summary>
    private float[] InversionMatrix = new float[] { -1f, 0f, 0f, 0f,
                                                     0f, -1f, 0f, 0f,
                                                     0f, 0f, -1f, 0f,
                                                     0f, 0f, 0f, 1f,
                                                     1f, 1f, 1f, 0f };
    private float[] BrightnessMatrix = new float[] { 1f, 0f, 0f, 0f,
                                                     0f, 1f, 0f, 0f,
                                                     0f, 0f, 1f, 0f,
                                                     0f, 0f, 0f, 1f,
                                                     1f, 1f, 1f, 0f };

    public float brightness;
    public UIWidget widget;
	
	public bool debugMode;
	
	// Use this for initialization
	void Start () 
	{
	    // Falls back to a widget on the same object, because Set reads widget.material and needs a
	    // widget.
	    if(widget == null)
		{
			widget = GetComponent<UIWidget>();
		}
	}
	
	
	/// <summary>
	/// Entries 0-3 become _R, 4-7 _G, 8-11 _B, 12-15 _A and 16-19 _Offset, so the array must hold
	/// at least 20 values.
	/// </summary>
	void Set(float[] matrix)
	{
		Material material = widget.material;
		
		material.SetVector("_R", new Vector4(matrix[0], matrix[1], matrix[2], matrix[3]));
		material.SetVector("_G", new Vector4(matrix[4], matrix[5], matrix[6], matrix[7]));
		material.SetVector("_B", new Vector4(matrix[8], matrix[9], matrix[10], matrix[11]));
		material.SetVector("_A", new Vector4(matrix[12], matrix[13], matrix[14], matrix[15]));
		material.SetVector("_Offset", new Vector4(matrix[16], matrix[17], matrix[18], matrix[19]));
	}
	
	// Debug...
    void OnGUI()
    {
        if (debugMode)
        {
            // A 50 by 50 pixel button in the lower-right corner, drawn only while debugMode is on.
            if (GUI.Button(new Rect(Screen.width - 50, Screen.height - 50, 50, 50), "Test"))
            {
                float[] brightnessM = new float[20];
                
				// Works on a copy so the stored brightness preset stays unchanged when its offsets
				// are replaced by brightness.
				Array.Copy(BrightnessMatrix, brightnessM, 20);
				brightnessM[16] = brightness;
				brightnessM[17] = brightness;
				brightnessM[18] = brightness;
				brightnessM[19] = 0;
                
                Set(InversionMatrix);
            }
        }
    }

}
