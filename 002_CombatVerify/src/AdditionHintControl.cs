/*
 * Shows a percentage bonus hint near a unit, with an icon for the bonus kind and a label that
 * fades in. On the player side the hint stays up, and its number animates from the last value
 * shown to the new one through the NumberControl. On the other side it shows briefly with plain
 * label text, then a coroutine on the shared UICoroutineManager fades it out and deactivates it.
 * The poisition setter places the hint YOffset units below the given point.
 */
using System.Collections;
using UnityEngine;

class AdditionHintControl : MonoBehaviour
{
    public UILabel valueLabel;
    public UISprite typeSprite;
    public NumberControl increasingNumber;
    public PositionControl positionControl;

    /// <summary>
    /// Subtracted from the requested y; e.g. a value of (100, 50) puts the hint at (100, 20).
    /// </summary>
    const int YOffset = 30;

    public int Type
    {
        set
        {
            // A value that matches none of the four cases keeps the previous sprite name, but the
            // sprite is still resized.
            switch (value)
            {
                case (int)BuffSpriteType.ATK:
                    typeSprite.spriteName = "deco_sword";
                    break;
                case (int)BuffSpriteType.RANGE:
                    typeSprite.spriteName = "deco_bow";
                    break;
                case (int)BuffSpriteType.MAGIC:
                    typeSprite.spriteName = "deco_staff";
                    break;
                case (int)BuffSpriteType.COUNTERATK:
                    typeSprite.spriteName = "deco_book";
                    break;
            }
            typeSprite.MakePixelPerfect();
        }
    }

    void Awake()
    {
        // Display pattern for the animated number. The non-player branch writes the same pattern
        // into the label itself. The number stays disabled until Play is called.
        increasingNumber.format = "+{0}%";
        increasingNumber.enabled = false;
    }

    public Vector3 poisition
    {
        set
        {
            Vector3 realPos = new Vector3(value.x, value.y - YOffset);
            transform.localPosition = realPos;
        }
    }

    public void UpdateState(bool isPlayer, bool show, int value)
    {
        enabled = true;
        if (isPlayer)
        {
            if (show)
            {
                // The fade-in runs only when the hint was hidden, so repeated updates while it is
                // visible just retarget the number.
                if (!gameObject.active)
                {
                    NGUITools.SetActive(gameObject, true);
                    valueLabel.alpha = 0;
                    typeSprite.alpha = 0;
                    TweenAlpha.Begin(valueLabel.gameObject, 0.3f, 1);
                    TweenAlpha.Begin(typeSprite.gameObject, 0.3f, 1);
                }

                // Compares with the last target; e.g. showing 20 after 10 plays from 10 to 20, and
                // showing 10 again does nothing. Setting `to` to 0 on hide makes the next show
                // count up from 0.
                if (value != (int)increasingNumber.to)
                {
                    positionControl.Play();
                    increasingNumber.from = increasingNumber.to;
                    increasingNumber.to = value;
                    increasingNumber.Play(true);
                }
            }
            else
            {
                NGUITools.SetActive(gameObject, false);
                increasingNumber.to = 0;
            }
        }
        else
        {
            //预先不会创建
            if (show && value != 0)
            {
                // When show is false or value is 0, nothing happens. Otherwise the hint fades in,
                // shows its text and hides itself after 0.5 seconds.
                NGUITools.SetActive(gameObject, true);
                valueLabel.alpha = 0;
                typeSprite.alpha = 0;
                TweenAlpha.Begin(valueLabel.gameObject, 0.3f, 1);
                TweenAlpha.Begin(typeSprite.gameObject, 0.3f, 1);
                valueLabel.text = string.Format("+{0}%", value);
                // The coroutine runs on the manager, so it keeps going while this GameObject is
                // deactivated by the coroutine itself.
                UICoroutineManager.Instance().StartCoroutine(DelayHide(0.5f));
            }
        }
    }

    /// <summary>
    /// The hint lives for delay plus 0.3 seconds of fade; e.g. with 0.5 the object is deactivated
    /// 0.8 seconds after it starts.
    /// </summary>
    IEnumerator DelayHide(float delay)
    {
        yield return new WaitForSeconds(delay);
        TweenAlpha.Begin(valueLabel.gameObject, 0.3f, 0);
        TweenAlpha.Begin(typeSprite.gameObject, 0.3f, 0);
        yield return new WaitForSeconds(0.3f);
        NGUITools.SetActive(gameObject, false);
    }
}
