/*
 * Base for the guide popups: a typewriter shows the text, and clicks reach clickAction only once
 * typing has stopped. Show re-enables the collider, activates the object and plays the typewriter,
 * and OnEnable also plays it on each activation.
 */
using UnityEngine;
using System;

public class GuideDisplayBaseControl : MonoBehaviour
{
    public TypewriteControl typewriteControl;
    public Action clickAction=null;
    protected virtual void OnClick()
    {
        if (typewriteControl.isPlaying)
        {
            
        }
        else
        {
            if (clickAction != null)
            {
                clickAction();
            }
        }
    }
    public void Show()
    {
        this.GetComponent<Collider>().enabled = true;
        NGUITools.SetActive(this.gameObject, true);
        typewriteControl.Play();
    }
    void OnEnable()
    {
        typewriteControl.Play();
    }
    public void  Hide()
    {        
        NGUITools.SetActive(this.gameObject, false);
    }
}
