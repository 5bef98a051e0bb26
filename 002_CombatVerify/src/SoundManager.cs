/*
 * Scene-level audio service. Clips load from Resources into one dictionary keyed by file name, and
 * each is listed under its group so a whole group can be unloaded. Every sound plays on a new
 * GameObject carrying an AudioSource. One-shot and looping effects schedule their own destruction,
 * while background music keeps one current object that is either cross-faded by coroutines or
 * swapped at once. The two on/off settings are read in Awake and saved when changed; switched off,
 * they give zero volume rather than skipping playback. Instance is null until Awake has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class SoundManager : MonoBehaviour
{
    public enum SoundGroup
    {
        Menu, Battle, Common
    }

    const bool DisableSound = false;
    const float FADE_STEP_TIME   = 0.2f;
    const float FADE_TIME        = 3f;
    const float BM_VOL           = 0.4f;
    const float SE_VOL           = 0.8f;

    static SoundManager sInstance;
    bool mSoundOnBGM;
    bool mSoundOnSE;

    GameObject mCurBGMObj;
    /// <summary>
    /// Keys are file names without folders, so two clips sharing a name in different folders cannot
    /// both be held.
    /// </summary>
    Dictionary<string, AudioClip> mSoundLib = new Dictionary<string, AudioClip>();

    List<string> mMenuGroupList = new List<string>();
    List<string> mBattleGroupList = new List<string>();
    List<string> mCommonGroupList = new List<string>();

    private SoundManager() 
    { }

    public static SoundManager Instance()
    {
        return sInstance;
    }

    void Awake()
    {
        sInstance = this;
        mSoundOnBGM = CardGame.GetSetting( CardGame.GameSetting.SoundOnBGM );
        mSoundOnSE = CardGame.GetSetting( CardGame.GameSetting.SoundOnSE );
    }

    public void LoadSoundGroup(SoundGroup group)
    {
        switch (group)
        {
            case SoundGroup.Menu:
                LoadAudioClip("Audio/BG/MenuBGM", group);
                LoadAudioClip("Audio/SE/Menu/BtnClick", group);
                LoadAudioClip("Audio/SE/Menu/PaneShow", group);
                LoadAudioClip("Audio/SE/Menu/TurnBook", group);
                LoadAudioClip("Audio/SE/Menu/OnBoard", group);
                LoadAudioClip("Audio/SE/Menu/DownBoard", group);
                LoadAudioClip("Audio/SE/Menu/Equip", group);
                LoadAudioClip("Audio/SE/Menu/UnEquip", group);
                break;
            case SoundGroup.Battle:
                LoadAudioClip("Audio/BG/BattleBGM", group);
                LoadAudioClip("Audio/SE/Battle/BatWin", group);
                LoadAudioClip("Audio/SE/Battle/BatLose", group);
                LoadAudioClip("Audio/SE/Battle/BoxDrop", group);
                LoadAudioClip("Audio/SE/Battle/ArmyMarch", group);
                LoadAudioClip("Audio/SE/Battle/MeetEnemy", group);
                LoadAudioClip("Audio/SE/Battle/Dash", group);
                LoadAudioClip("Audio/SE/Battle/Run_Humanoid", group);
                LoadAudioClip("Audio/SE/Battle/Run_Tetrapod", group);
                LoadAudioClip("Audio/SE/Battle/Blink", group);
                break;
            case SoundGroup.Common:
                LoadAudioClip("Audio/SE/Common/ErrorMsg", group);
                LoadAudioClip("Audio/SE/Common/GainItem", group);
                LoadAudioClip("Audio/SE/Common/UserLevelup", group);
                LoadAudioClip("Audio/SE/Common/NumScroll", group);
                LoadAudioClip("Audio/SE/Common/NewOpen", group);
                break;
        }
    }

    public void UnloadSoundGroup(SoundGroup sg)
    {
        List<string> listRes = null;
        switch (sg)
        {
            case SoundGroup.Menu:
                listRes = mMenuGroupList;
                break;
            case SoundGroup.Battle:
                listRes = mBattleGroupList;
                break;
            case SoundGroup.Common:
                listRes = mCommonGroupList;
                break;
        }

        if (listRes != null)
        {
            // Unloading the Menu or Battle group destroys the current music object whatever clip
            // it plays; unloading Common leaves it.
            if (sg != SoundGroup.Common && mCurBGMObj != null)
            {
                Destroy(mCurBGMObj);
                mCurBGMObj = null;
            }

            foreach (var clipName in listRes)
            {
                // Names in a group list are always present in the dictionary, because
                // LoadAudioClip adds to both together and duplicates go to neither.
                Resources.UnloadAsset(mSoundLib[clipName]);
                mSoundLib.Remove(clipName);
            }
            listRes.Clear();
        }
    }

    public void PlayBGM(string name, bool fadein, bool loop)
    {
        if (mSoundLib.ContainsKey(name))
        {
            var lastBGMObj = mCurBGMObj;
            // Asking for the clip already set as current music does nothing, so it is not
            // restarted.
            if (lastBGMObj != null && lastBGMObj.audio.clip == mSoundLib[name])
            {
                return;
            }

            mCurBGMObj = CreateAudioSource(mSoundLib[name]);
            mCurBGMObj.audio.loop = loop;
            if (fadein)
            {
                // With fading, the old object fades out and is destroyed by FadeOut while the new
                // one fades in, so both play during the crossfade.
                if (lastBGMObj != null)
                {
                    StartCoroutine(FadeOut(lastBGMObj, FADE_TIME));
                }
                StartCoroutine(FadeIn(mCurBGMObj, FADE_TIME, mSoundOnBGM ? BM_VOL : 0f));
            }
            else
            {
                if (lastBGMObj != null)
                {
                    lastBGMObj.audio.Stop();
                    Destroy(lastBGMObj);
                }
                mCurBGMObj.audio.Play();
                mCurBGMObj.audio.volume = mSoundOnBGM ? BM_VOL : 0f;
            }
        }
    }

    public void PlaySound(string name, float delay, bool autoDestruct)
    {
        if (mSoundLib.ContainsKey(name))
        {
            var srcObj = CreateAudioSource(mSoundLib[name]);
            srcObj.audio.volume = mSoundOnSE ? SE_VOL : 0f;
            // The delay is turned into samples at the clip's rate; for example, 0.5 seconds at
            // 44100 Hz gives 22050.
            ulong samples = (ulong)(delay * srcObj.audio.clip.frequency);
            srcObj.audio.Play(samples);
            if (autoDestruct)
            {
                // Destroyed after the delay plus the clip length; for example, 0.5 + 2 = 2.5
                // seconds.
                Destroy(srcObj, delay + srcObj.audio.clip.length);
            }
        }
    }

    public void PlaySound(string name)
    {
        PlaySound(name, 0f, true);
    }

    public void PlaySkillSE(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        if (!mSoundLib.ContainsKey(name))
        {
            // Skill sounds load on demand into the Battle group, so unloading Battle frees them
            // too. If the asset is missing, the name stays unknown and PlaySound plays nothing.
            LoadAudioClip(string.Format("Audio/SE/Skill/{0}", name), SoundGroup.Battle);
        }

        PlaySound(name, 0f, true);
    }

    // Normal : for looping effect just for play duration seconds, autodestructed when ended.
    public void PlayInSeconds(string name, float delay, float duration)
    {
        if (mSoundLib.ContainsKey(name))
        {
            var srcObj = CreateAudioSource(mSoundLib[name]);
            srcObj.audio.volume = mSoundOnSE ? SE_VOL : 0f;
            srcObj.audio.loop = true;
            ulong samples = (ulong)(delay * srcObj.audio.clip.frequency);
            srcObj.audio.Play(samples);
            // The looping source plays for duration seconds after the delay, then its object is
            // destroyed.
            Destroy(srcObj, duration + delay);
        }
    }

    public bool SoundOnBGM
    {
        get { return mSoundOnBGM; }
        set 
        {
            // A change is saved and also applied to the live music volume. The SE setting, by
            // contrast, affects only sounds started after the change.
            if (mSoundOnBGM != value)
            {
                CardGame.SaveSetting( CardGame.GameSetting.SoundOnBGM, value );
                mSoundOnBGM = value;
                if (mCurBGMObj != null)
                {
                    mCurBGMObj.audio.volume = mSoundOnBGM ? BM_VOL : 0f;
                }
            }
        }
    }

    public bool SoundOnSE
    {
        get { return mSoundOnSE; }
        set
        {
            if (mSoundOnSE != value)
            {
                CardGame.SaveSetting( CardGame.GameSetting.SoundOnSE, value );
                mSoundOnSE = value;
            }
        }
    }

    void LoadAudioClip(string path, SoundGroup sg)
    {
        AudioClip clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
        if (clip == null)
        {
            return;
        }
        // The name is the text after the last slash; for example, "Audio/SE/Menu/BtnClick" gives
        // "BtnClick".
        string clipName = path.Substring(path.LastIndexOf('/') + 1);
        // A duplicate name is logged and skipped, so the group that loaded it first keeps
        // ownership.
        if (mSoundLib.ContainsKey(clipName))
        {
            Debug.Log(clipName);
            return;
        }
        mSoundLib.Add(clipName, clip);
        switch (sg)
        {
            case SoundGroup.Menu:
                mMenuGroupList.Add(clipName);
                break;
            case SoundGroup.Battle:
                mBattleGroupList.Add(clipName);
                break;
            case SoundGroup.Common:
                mCommonGroupList.Add(clipName);
                break;
        }
    }

    GameObject CreateAudioSource(AudioClip clip)
    {
        // The object is named after the clip. The initializer sets the new AudioSource's clip and
        // turns off playOnAwake, so playback starts only when called.
        return new GameObject("Sound_" + clip.name, typeof(AudioSource))
        {
            audio = {
                clip = clip,
                playOnAwake = false
            }
        };
    }

    IEnumerator FadeIn(GameObject srcObj, float fadeTime, float maxVol)
    {
        srcObj.audio.Play();
        srcObj.audio.volume = 0f;

        // The step count is fadeTime divided by FADE_STEP_TIME, rounded down, and each step adds
        // an equal share of maxVol.
        int stepCount = Mathf.FloorToInt(fadeTime / FADE_STEP_TIME);
        float stepVol = maxVol / stepCount;
        for (int i = 0; i < stepCount; i++)
        {
            // If the object is destroyed mid-fade, for example by a later PlayBGM without fading,
            // the loop stops.
            if (srcObj == null || srcObj.audio == null)
            {
                break;
            }
            srcObj.audio.volume += stepVol;
            yield return new WaitForSeconds(FADE_STEP_TIME);
            fadeTime -= FADE_STEP_TIME;
        }
        // Waits out whatever fadeTime remains after the steps, then sets the exact target volume
        // to cover rounding.
        yield return new WaitForSeconds(fadeTime);
        if (srcObj == null || srcObj.audio == null)
        {
            yield break;
        }
        srcObj.audio.volume = maxVol;
    }

    IEnumerator FadeOut(GameObject srcObj, float fadeTime)
    {
        int stepCount = Mathf.FloorToInt(fadeTime / FADE_STEP_TIME);
        // The step size comes from the current volume, so the fade starts wherever the volume was.
        float stepVol = srcObj.audio.volume / stepCount;
        for (int i = 0; i < stepCount; i++)
        {
            if (srcObj == null || srcObj.audio == null)
            {
                break;
            }
            srcObj.audio.volume -= stepVol;
            yield return new WaitForSeconds(FADE_STEP_TIME);
            fadeTime -= FADE_STEP_TIME;
        }

        yield return new WaitForSeconds(fadeTime);
        // The object ends stopped at zero volume and is then destroyed, even if it vanished
        // partway through.
        if (srcObj != null && srcObj.audio != null)
        {
            srcObj.audio.volume = 0f;
            srcObj.audio.Stop();
        }
        if (srcObj != null)
        {
            Destroy(srcObj);
        }
    }
}
