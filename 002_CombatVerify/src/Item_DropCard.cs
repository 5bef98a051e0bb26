/*
 * Shows one dropped card in a reward sequence. Init picks a back-light effect by star level, and
 * marks unit cards the player lacks as new and records them as owned. Show activates the card and
 * runs CoAnimation, which blocks input during the drop and then plays the back-light. On a new
 * card, the first click opens a new-card pane. The next click destroys the card, closes the pane
 * and calls the caller's handler.
 */
using UnityEngine;
using System.Collections;

class Item_DropCard : MonoBehaviour
{
    public Animation animation;

    private bool mHaveDropAni;
    public bool haveDropAni
    {
        get { return mHaveDropAni; }
        // Also enables or disables the Animation component, so animation must be assigned first.
        set { mHaveDropAni = value; animation.enabled = value; }
    }
    public void Init(DropItem data)
    {
        // Five stars or more use CardBackLight3, exactly four use CardBackLight, and lower levels
        // get no back-light.
        if (data.BaseId > 0)
        {
            if (data.StarLevel >= 5)
            {
                mCardBackLight = AnimationStuff.CardBackLight3;
            }
            else if (data.StarLevel >= 4)
            {
                mCardBackLight = AnimationStuff.CardBackLight;
            }
        }

        if (IDUtil.GetCardType(data.BaseId) == CardType.UNIT)
        {
            // A new card is recorded as owned here, so the same card later in the list is not new.
            if (CardsInfo.HavedCard.Contains(data.BaseId))
            {
                isNewCard = false;
            }
            else
            {
                isNewCard = true;
                // mData is kept only for new cards, the only branch that reads it.
                mData = data;
                CardsInfo.AddHavedCard(data.BaseId);
            }
        }
    }

    bool haveBackLight;
    GameObject mCardBackLight;
    NewCardPane mNewCardPane;
    DropItem mData;
    bool isNewCard
    {
        get;
        set;
    }
    public void Show()
    {
        NGUITools.SetActive(gameObject, true);
        UICoroutineManager.Instance().StartCoroutine(CoAnimation());
        
    }

    private IEnumerator CoAnimation()
    {
        // Input is masked and this card's collider is off for 1.3 s with a drop animation or 0.5 s
        // without, so the card cannot be clicked mid-animation.
        if (haveDropAni)
        {
            UIMaskManager.Instance().active = true;
            collider.enabled = false;
            yield return new WaitForSeconds(1.3f);
            UIMaskManager.Instance().active = false;
            collider.enabled = true;

        }
        else
        {
            UIMaskManager.Instance().active = true;
            collider.enabled = false;
            yield return new WaitForSeconds(0.5f);
            UIMaskManager.Instance().active = false;
            collider.enabled = true;
        }

        if(mCardBackLight!=null)
        {
            mCardBackLight.GetComponent<GokitAniCtrl>().Play(true);
        }

    }

    public void Destroy()
    {
        Hide();
        // Destruction is delayed 0.5 s to match the slide-down tween in Hide.
        Destroy(this.gameObject, 0.5f);
    }


    private void Hide()
    {
        var pos = transform.localPosition;
        // Slides down to y = -900 with an eased 0.5 s tween.
        pos.y = -900;

        var tween = TweenPosition.Begin(gameObject, 0.5f, pos);
        tween.method = UITweener.Method.EaseOut;
        tween.steeperCurves = true;
    }

    public UIEventListener.VoidDelegate ClickCallback
    {
        set
        {
            // Each set replaces the whole click handler; value runs only on the non-new path.
            UIEventListener.Get(gameObject).onClick = (go) =>
            {
                if (isNewCard)
                {
                    mNewCardPane = new NewCardPane();
                    mNewCardPane.Init(mData.BaseId, mData.Level);

                   
                    // Slides the card to local x = -350 over 0.2 s while the pane shows.
                    Prime31.GoKitLite.GoKitLite.instance.localPositionTo(transform, 0.2f, new Vector3(-350f, 0f, 0f), 0f, GoKitLiteEasing.Linear.EaseNone, false);
                    mNewCardPane.Show();
                
	
                    isNewCard = false;
                }
                else
                {
                    Destroy();
                    if (mNewCardPane != null)
                    {
                        mNewCardPane.HideAndClean();
                        mNewCardPane = null;
                    }
                    value(go);
                }

                if (mCardBackLight != null)
                {
                    NGUITools.SetActive(mCardBackLight, false);
                }
            };
               
        }
    }
}
