/*
 * Settings tab with two slide switches bound to the SoundManager flags for background music and
 * sound effects. Each switch starts from the current flag and writes its new state straight back
 * when toggled. The constructor also destroys the Button3 and Button4 entries of the prefab.
 */
using UnityEngine;

class SetPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/Config/SetPane";

    public SetPane()
        : base(path)
    {
        //bgm
        SlideButton bgmControl = centerTweenTf.FindChild("Button1/SlideButton").GetComponent<SlideButton>();
        bgmControl.State = SoundManager.Instance().SoundOnBGM;
        bgmControl.Callback = (go, state) =>
        {
            if (state)
            {
                SoundManager.Instance().SoundOnBGM = true;
            }
            else
            {
                SoundManager.Instance().SoundOnBGM = false;
            }
        };


        //se
        SlideButton seControl = centerTweenTf.FindChild("Button2/SlideButton").GetComponent<SlideButton>();
        seControl.State = SoundManager.Instance().SoundOnSE;
        seControl.Callback = (go, state) =>
        {
            if (state)
            {
                SoundManager.Instance().SoundOnSE = true;
            }
            else
            {
                SoundManager.Instance().SoundOnSE = false;
            }
        };

        //quality
        Object.Destroy(centerTweenTf.FindChild("Button3").gameObject);
        Object.Destroy(centerTweenTf.FindChild("Button4").gameObject);

    }
}
