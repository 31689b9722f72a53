/*
 * Builds one item per SkinManager skin group at Start, then shows the first group's skins.
 * Clicking a group rebuilds the skin list for that group. Clicking a skin passes it to
 * SkinManager.SelectSkin only when it is available, then refreshes every skin item. A long press
 * writes that skin's achievement text into achievementText. groupItems lasts as long as the
 * screen, while skinItems is emptied and refilled on each group click.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.User.UI
{
    /// <summary>
    /// The skin screen: an item per skin group of the SkinManager and, for the group clicked (the
    /// first at start), an item per skin. A click selects an available skin; a long press shows
    /// the skin's achievement.
    /// </summary>
    public class SkinSelector : SingletonMonoBehaviour<SkinSelector>
    {
        public Color SelectedColor = Color.white;
        public Color UnselectedColor = Color.gray;
        public Color AvailableColor = Color.white;
        public Color UnavailableColor = Color.black;

        [SerializeField]
        SkinGroupItem skinGroupItemPrefab;

        [SerializeField]
        Transform skinGroupContainer;

        [SerializeField]
        SkinItem skinItemPrefab;

        [SerializeField]
        Transform skinContainer;

        [SerializeField]
        Text achievementText;

        List<SkinGroupItem> groupItems = new List<SkinGroupItem>();
        List<SkinItem> skinItems = new List<SkinItem>();

        void Start()
        {
            foreach (var group in SkinManager.Instance.SkinGroups)
            {
                // Each clone is activated explicitly, so an inactive template still gives visible
                // items.
                var item = Instantiate(skinGroupItemPrefab, skinGroupContainer);
                item.gameObject.SetActive(true);
                item.SetSkinGroup(group);
                groupItems.Add(item);
            }
            // Needs at least one skin group: with none, groupItems[0] throws.
            OnClickSkinGroup(groupItems[0].SkinGroup);
        }

        public void OnClickSkinGroup(SkinGroup group)
        {
            foreach (var item in groupItems)
            {
                // Groups are compared by reference, so only the clicked group is marked selected.
                item.SetSelected(item.SkinGroup == group);
            }
            foreach (var item in skinItems)
            {
                Destroy(item.gameObject);
            }
            // Destroy only takes effect at the end of the frame, so the list is cleared here to
            // keep old items out of later refreshes.
            skinItems.Clear();
            foreach (var skin in group.Skins)
            {
                var item = Instantiate(skinItemPrefab, skinContainer);
                item.gameObject.SetActive(true);
                item.SetSkin(skin);
                skinItems.Add(item);
            }
        }

        public void OnClickSkin(Skin skin)
        {
            if (!skin.IsAvailable())
            {
                return;
            }
            SkinManager.Instance.SelectSkin(skin);
            foreach (var item in skinItems)
            {
                // SelectSkin changes both the skin left and the skin chosen, so every item is
                // refreshed, not just the clicked one.
                item.Refresh();
            }
        }

        public void OnLongPressSkin(Skin skin)
        {
            // A free skin has no achievement to show.
            var achievement = skin.Achievement != null ? skin.Achievement.NewAchievement : null;
            achievementText.text = achievement == null ? ""
                : LangLocalizer.Loc(achievement.TextKey, achievement.Goal.ToString(CultureInfo.InvariantCulture));
        }
    }
}
