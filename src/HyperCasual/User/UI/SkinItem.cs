/*
 * Shows one skin as a thumbnail button with selected and new markers, and forwards clicks and long
 * presses to the SkinSelector singleton. SetSkin stores the skin and refreshes it, and Refresh can
 * be called again later to redraw after the skin's state changes.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HyperCasual.User.UI
{
    public class SkinItem : MonoBehaviour
    {
        [SerializeField]
        Button thumbnail;

        [SerializeField]
        GameObject selectedMark;

        [SerializeField]
        GameObject newMark;

        [NonSerialized]
        Skin skin;

        public void SetSkin(Skin skin)
        {
            this.skin = skin;

            Refresh();
        }

        public void Refresh()
        {
            thumbnail.interactable = true;

            Color availableColor = SkinSelector.Instance.AvailableColor;
            Color unavailableColor = SkinSelector.Instance.UnavailableColor;

            thumbnail.image.sprite = skin.Thumbnail;

            var colors = thumbnail.colors;
            var defaultFadeDuration = colors.fadeDuration;
            // With the fade zeroed while the new color block is assigned, the tint change shows
            // without a cross-fade; the saved duration is restored afterwards for later presses.
            colors.fadeDuration = 0;

            if (skin.IsAvailable())
            {
                colors.normalColor = availableColor;
                // A 90/10 blend: with available white and unavailable (0.5, 0.5, 0.5, 1), the
                // pressed color is (0.95, 0.95, 0.95, 1).
                colors.pressedColor = (availableColor * 0.9f) + (unavailableColor * 0.1f);
            }
            else
            {
                colors.normalColor = unavailableColor;
                colors.pressedColor = unavailableColor;
            }

            // Hovering keeps the same tint as the normal state.
            colors.highlightedColor = colors.normalColor;
            thumbnail.colors = colors;

            // restore original values
            colors = thumbnail.colors;
            colors.fadeDuration = defaultFadeDuration;
            thumbnail.colors = colors;

            // Both markers are re-evaluated on every refresh, so they follow the skin's current
            // state.
            selectedMark.SetActive(skin.IsSelected);
            newMark.SetActive(skin.IsNew());
        }

        public void OnClickButton()
        {
            SkinSelector.Instance.OnClickSkin(skin);
        }

        public void OnLongPressButton()
        {
            SkinSelector.Instance.OnLongPressSkin(skin);
        }
    }
}
