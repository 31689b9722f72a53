using System.Collections.Generic;
using HyperCasual.Analytics;
using HyperCasual.Storages;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// Skin groups by part. The selected skin of each group is kept in the "SkinManager" store by
    /// its object's name; with none saved, the group's first skin is the selected one.
    /// </summary>
    public class SkinManager : SettingsObject<SkinManager>, IInitializable
    {
        [SerializeField]
        private List<SkinGroup> skinGroups = new List<SkinGroup>();

        private static KeyValueStore Storage { get { return KeyValueStore.Get("SkinManager"); } }

        public IEnumerable<SkinGroup> SkinGroups { get { return skinGroups; } }

        bool IInitializable.IsInitialized => IsInitialized;

        public void Init()
        {
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;

            foreach (var group in skinGroups)
            {
                foreach (var skin in group.Skins)
                {
                    skin.Group = group;
                }
            }
        }

        public SkinGroup GetSkinGroup(string groupName)
        {
            return skinGroups.Find(group => group.Part == groupName);
        }

        public Skin GetSelectedSkin(string groupName)
        {
            var name = Storage.Get<string>("selected." + groupName);
            var skins = GetSkinGroup(groupName).Skins;
            return skins.Find(skin => skin.Obj.name == name) ?? skins[0];
        }

        public void SelectSkin(Skin skin)
        {
            // The skin left counts as used too, so the default first skin never shows as new.
            Storage.Set(UsedKey(GetSelectedSkin(skin.Group.Part)), true);
            Storage.Set(UsedKey(skin), true);
            Storage.Set("selected." + skin.Group.Part, skin.Obj.name);
            AnalyticsManager.Instance.SendEvent(DefaultEventKeys.ChangeSkinKey, skin.Obj.name);
        }

        internal bool IsUsed(Skin skin)
        {
            return Storage.HasKey(UsedKey(skin));
        }

        private static string UsedKey(Skin skin)
        {
            return "used." + skin.Group.Part + "." + skin.Obj.name;
        }
    }
}
