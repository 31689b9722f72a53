/*
 * Runs the character skin picker. At startup it builds one scroll page per character skin that has
 * a prefab, each showing a shadowless preview model, plus one button per palette color. Paging
 * updates the achievement gauge, the color row and the select button for the skin in view, and the
 * color buttons recolor the current preview. Choosing a skin applies a new instance with the
 * chosen color through SkinManager, records the selection and returns to Title. Lock positions and
 * new-skin markers refresh whenever Title starts.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using DG.Tweening;
using HyperCasual;
using HyperCasual.User;

public class SkinUI : SingletonMonoBehaviour<SkinUI>
{
    /// <summary>
    /// Per-page record: achievement is null for skins without one, and newSkinIcon is the first
    /// child of the page's selector button.
    /// </summary>
    public class SkinUIData
    {
        public AchievementSystem.Achievement achievement;
        public Model skinUiInstance;
        public Skin skin;
        public SkinData skinData;

        public GameObject newSkinIcon;
    }
    List<SkinUIData> skinDataList = new List<SkinUIData>();

    [SerializeField] ScrollSnap scrollSnap = null;
    [SerializeField] Transform wrap = null;
    [SerializeField] Transform SkinSelectorBase  = null;
    [SerializeField] Transform SkinSelectButtonPrefab  = null;
    [SerializeField] Transform ColorSelectorBase = null;
    [SerializeField] EffectButton ColorSelectButtonPrefab = null;
    [SerializeField] AchievementGauge achievementGauge = null;
    [SerializeField] Button SelectSkinButton = null;
    [Space, SerializeField] Text textSelectButton = null;

    SkinGroup CharacterSkinGroup;
    // 現在選択中のスキンのユーザーカラー
    Color selectedColor;
    /// <summary>
    /// Index into skinDataList of the page in view; it is also the page restored when the picker
    /// opens.
    /// </summary>
    int currentIndex;

    /// <summary>
    /// True when at least one listed skin reports IsNew, as of the last UpdateSkinUIFromStatus.
    /// </summary>
    public bool HasUnusedSkin { get; private set; }

    void Start()
    {
        textSelectButton.text = LangLocalizer.Loc("skin.select");
        StateManager.Title.OnStart.Subscribe(_ =>
        {
            UpdateSkinUIFromStatus();
        });
        StateManager.SkinUI.OnStart.Subscribe(_ =>
        {
            OpenUI();
        });
        StateManager.SkinUI.OnEnd.Subscribe(_ =>
        {
            CloseUI();
        });

        // The wrap starts collapsed to a sliver so that OpenUI can grow it to full height.
        wrap.localScale = new Vector3(1f, 0.001f, 1f);
        base.gameObject.SetActive(false);

        var skinManager = SettingsObject<HyperCasual.User.SkinManager>.Instance;
        var selectedSkin = skinManager.GetSelectedSkin("Character");
        CharacterSkinGroup = skinManager.GetSkinGroup("Character");
        {
            // Counts only skins that get a page, so the nth shown skin takes the nth palette
            // color.
            var skinColorIndex = 0;
            foreach (var skin in CharacterSkinGroup.Skins)
            {
                var skinData = skin.Obj as SkinData;
                if (skinData.SkinPrefab == null)
                {
                    // Skins without a prefab get no page, so page indexes count only listed skins.
                    continue;
                }
                var skinSelector = Instantiate(SkinSelectButtonPrefab, SkinSelectorBase);
                skinSelector.gameObject.SetActive(true);
                var skinUiInstance = Instantiate(skinData.SkinPrefab, skinSelector);
                // The preview is placed 50 units along -z, turned 145 degrees about y and scaled
                // up 180 times inside its button.
                skinUiInstance.transform.localPosition = Vector3.back * 50f;
                skinUiInstance.transform.rotation = Quaternion.Euler(0f, 145f, 0f);
                skinUiInstance.transform.localScale = Vector3.one * 180f;

                var meshRenderer = skinUiInstance.GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
                foreach (var renderer in skinUiInstance.GetComponentsInChildren<MeshRenderer>())
                {
                    renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
                skinUiInstance.SetColor(SingletonMonoBehaviour<SkinManager>.Instance.GetColorByIndex(skinColorIndex++));

                skinDataList.Add(new SkinUIData
                {
                    achievement     = skin.Achievement?.NewAchievement,
                    skinUiInstance  = skinUiInstance,
                    skin            = skin,
                    skinData        = skinData,
                    newSkinIcon     = skinSelector.transform.GetChild(0).gameObject,
                });
            }
        }
        currentIndex = skinDataList.FindIndex(d => d.skin == selectedSkin);
        // FindIndex gives -1 when the selected skin has no page, and the code then falls back to
        // the first page. That fallback needs at least one listed skin, because index 0 is read
        // below.
        if (currentIndex < 0 || skinDataList.Count <= currentIndex)
        {
            currentIndex = 0;
        }

        // カラーボタン初期化
        var colors = SingletonMonoBehaviour<SkinManager>.Instance.Colors;
        foreach (var color in colors)
        {
            var colorButton = Instantiate(ColorSelectButtonPrefab, ColorSelectorBase);
            colorButton.gameObject.SetActive(true);
            colorButton.SetColor(color);
            // Each closure captures its own loop color, so each button applies the color it was
            // built with.
            colorButton.onClick.AddListener(() =>
            {
                ChangeColor(color);
            });
        }
        // スキン情報初期化
        {
            scrollSnap.InitPages(skinDataList.Count, 0);
            // While dragging, the color row and the gauge are hidden; OnFinishSnap decides what to
            // show again.
            scrollSnap.OnStartDrag += () =>
            {
                ColorSelectorBase.gameObject.SetActive(false);
                achievementGauge .gameObject.SetActive(false);
            };
            scrollSnap.OnFinishSnap += (index) =>
            {
                var skinUIData = skinDataList[index];
                // A skin is locked only when it has an achievement that is not yet achieved. Skins
                // with no achievement are usable and hide the gauge.
                var isLocked = skinUIData.achievement != null && !skinUIData.achievement.IsAchieved;
                var isNoachieve = skinUIData.achievement == null;
                achievementGauge.gameObject.SetActive(!isNoachieve);
                if (!isNoachieve)
                {
                    achievementGauge.UpdateStatus(skinUIData);
                }
                // The color row appears only for unlocked skins that can change color, and the
                // select button is hidden for locked ones.
                ColorSelectorBase.gameObject.SetActive(!isLocked && skinUIData.skinData.CanChangeColor);
                SelectSkinButton.gameObject.SetActive(!isLocked);
                currentIndex = index;
                if (skinUIData.skinData.CanChangeColor)
                {
                    // selectedColor follows the preview on the new page, so a color picked on an
                    // earlier page is not carried over.
                    selectedColor = skinUIData.skinUiInstance.GetColor();
                }
            };
            var baseColor = skinDataList[currentIndex].skinUiInstance.GetColor();
            if (skinDataList[currentIndex].skinData.CanChangeColor)
            {
                // For the starting page, the stored user color is looked up from the preview's
                // base color and painted onto the preview.
                selectedColor = SingletonMonoBehaviour<SkinManager>.Instance.GetSelectedColor(baseColor);
                skinDataList[currentIndex].skinUiInstance.SetColor(selectedColor);
            }
            ColorSelectorBase.gameObject.SetActive(skinDataList[currentIndex].skinData.CanChangeColor);
        }
    }

    void UpdateSkinUIFromStatus()
    {
        HasUnusedSkin = false;
        foreach (var data in skinDataList)
        {
            // A skin without an achievement yields null here, not false, so it counts as unlocked.
            var isLocked = data.achievement?.IsAchieved == false;
            // Locked previews are pushed back to z 200, and unlocked ones brought to z -100.
            data.skinUiInstance.transform.localPosition = isLocked ? Vector3.forward * 200f : Vector3.back * 100f;
            data.newSkinIcon.SetActive(data.skin.IsNew());
            HasUnusedSkin |= data.skin.IsNew();
        }
    }

    void ChangeColor(Color color)
    {
        selectedColor = color;
        skinDataList[currentIndex].skinUiInstance.SetColor(color);
        UpdateSkinUIFromStatus(); // カラーの色情報を再更新する
    }
    void OpenUI()
    {
        base.gameObject.SetActive(true);
        // Jumps to the remembered page before the wrap grows back to full height over 0.3 s.
        scrollSnap.SetPagePosition(currentIndex, 0);
        wrap.DOScaleY(1f, 0.3f).SetEase(Ease.OutBack);

        var isNoachieve = skinDataList[currentIndex].achievement == null;
        achievementGauge.gameObject.SetActive(!isNoachieve);
        if (!isNoachieve)
        {
            achievementGauge.UpdateStatus(skinDataList[currentIndex]);
        }
    }

    void CloseUI()
    {
        // Deactivation waits for the collapse tween to finish, so the close animation stays
        // visible.
        wrap.DOScaleY(0.001f, 0.3f).SetEase(Ease.InBack)
            .OnComplete(() =>
            {
                base.gameObject.SetActive(false);
            });
    }

    public void OnClickCancelButton()
    {
        StateManager.Instance.ShiftTo(StateManager.Title);
    }

    public void OnClickSelectSekinButton()
    {
        var skinData = skinDataList[currentIndex].skinData;
        var prefab = skinData.SkinPrefab;
        // A fresh prefab instance is handed to SkinManager, separate from the preview model.
        var instance = Instantiate(prefab);
        // A skin that cannot change colour keeps its own colour, not the one picked on another page.
        var color = skinData.CanChangeColor ? selectedColor : instance.GetColor();
        SkinManager.Instance.ChangeSkin(instance, color);

        UpdateSkinUIFromStatus();

        // Records the chosen skin and color after applying them, then returns to Title.
        SkinManager.Instance.SelectSkin(skinDataList[currentIndex].skin, color);

        StateManager.Instance.ShiftTo(StateManager.Title);
    }
    public SkinUIData GetSkinFromAchievement(AchievementSystem.Achievement achievement)
    {
        // Matches by achievement reference and returns null when no page has it.
        return skinDataList.FirstOrDefault(data => data.achievement == achievement);
    }
}
