/*
 * Shows one chapter entry: Init keeps the chapter id for callers and fills the numbered chapter
 * label and the chapter name.
 */
using UnityEngine;

class Item_Act : MonoBehaviour {

    public int ChapterId { get; private set; }

    public UILabel chapterLabel;
    public UILabel nameLabel;
    public UISprite bgSprite;

    public void Init(DB_ChapterInfo data)
    {
        ChapterId = data.id;
        chapterLabel.text = string.Format(Localization.instance.Get("_ChapterID"), data.id);
        nameLabel.text = data.chapter_name;

    }
}
