/*
 * One button per skin group. It shows the group's part name, tints itself with the selector's
 * selected or unselected color, and reports clicks to the SkinSelector singleton. SetSkinGroup
 * must run before any click, or the selector receives null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.User.UI
{
    public class SkinGroupItem : MonoBehaviour
    {
        [SerializeField]
        Button button;
        
        [SerializeField]
        Text label;

        [NonSerialized]
        SkinGroup group;

        public SkinGroup SkinGroup => group;

        public void SetSkinGroup(SkinGroup group)
        {
            this.group = group;
            label.text = group.Part;
        }

        public void SetSelected(bool selected)
        {
            button.image.color = selected ? SkinSelector.Instance.SelectedColor : SkinSelector.Instance.UnselectedColor;
        }

        public void OnClickButton()
        {
            SkinSelector.Instance.OnClickSkinGroup(group);
        }
    }
}
