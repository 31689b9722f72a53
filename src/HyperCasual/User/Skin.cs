using System;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// One skin of a group: the object it stands for (e.g. a SkinData), the achievement that
    /// unlocks it (none: free) and its thumbnail.
    /// </summary>
    [Serializable]
    public class Skin
    {
        [SerializeField]
        private UnityEngine.Object obj;

        [SerializeField]
        private AchievementWrapper achievement;

        [SerializeField]
        private Sprite thumbnail;

        /// <summary>
        /// Set by SkinManager.Init.
        /// </summary>
        [NonSerialized]
        internal SkinGroup Group;

        public UnityEngine.Object Obj { get { return obj; } }

        public AchievementWrapper Achievement { get { return achievement; } }

        public Sprite Thumbnail { get { return thumbnail; } }

        public bool IsSelected { get { return SkinManager.Instance.GetSelectedSkin(Group.Part) == this; } }

        public bool IsAvailable()
        {
            return achievement == null || achievement.NewAchievement.IsAchieved;
        }

        /// <summary>
        /// Available but never selected yet.
        /// </summary>
        public bool IsNew()
        {
            return IsAvailable() && !IsSelected && !SkinManager.Instance.IsUsed(this);
        }
    }
}
