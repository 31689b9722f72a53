/*
 * Builds character models from serialized prefabs and colours, and keeps the title-screen preview
 * in step with the chosen skin. The selected skin comes from HyperCasual.User.SkinManager, while
 * the selected colour is kept separately under "selectedColor" in a store opened on first use.
 * ChangeSkin colours a model, hands it to PlayerStateController, then runs a coroutine that
 * shrinks the preview, swaps in a copy of the model and grows it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using HyperCasual;
using HyperCasual.Storages;


public class SkinManager : SingletonMonoBehaviour<SkinManager> {
    [SerializeField] private PlayerStateController PlayerState;
    [SerializeField] Transform TitleSkinViewer;
    [SerializeField] private Model[] SkinPrefabs;
    [SerializeField] public Color[] Colors;


    /// <summary>
    /// Lazy defers opening the store until the first colour read or write.
    /// </summary>
    Lazy<KeyValueStore> kvs = new Lazy<KeyValueStore>(() => {
        return KeyValueStore.Get("SkinManagerSetting");
    });

    void Start()
    {
        var skin = GetSelectedSkin();
        // Without a stored colour, the skin's own colour is used.
        ChangeSkin(skin, GetSelectedColor(skin.GetColor()));
    }

    public Model GetRandomSkin()
    {
        // Random.Range with ints excludes the maximum, so each index falls in 0..Length-1; an
        // empty array leaves no valid index.
        return GetSkin(UnityEngine.Random.Range(0, SkinPrefabs.Length),UnityEngine.Random.Range(0, Colors.Length));
    }

    public Model GetSkin(int skinIndex,int colorIndex)
    {
        Model skin = Instantiate(SkinPrefabs[skinIndex]);
        skin.SetColor(Colors[colorIndex]);

        return skin;
    }


    public Model GetSelectedSkin()
    {
        var skinData = HyperCasual.User.SkinManager.Instance.GetSelectedSkin("Character").Obj as SkinData;
        // Falls back to the first skin of the "Character" group when nothing usable is selected or
        // its prefab is missing.
        if (skinData == null || skinData.SkinPrefab == null) skinData = HyperCasual.User.SkinManager.Instance.GetSkinGroup("Character").Skins[0].Obj as SkinData;

        //キャラクターのプレハブを取得　※スキンデータから

        return Instantiate(skinData.SkinPrefab);
    }

    public Color GetColorByIndex(int idx)
    {
        // Wraps the index, e.g. with 5 colours idx 7 gives 2. idx must not be negative, since C# %
        // keeps the sign.
        return Colors[idx % Colors.Length];
    }

    public Color GetSelectedColor(Color defColor)
    {
        if (!kvs.Value.HasKey("selectedColor")) return defColor;
        return kvs.Value.Get<Color>("selectedColor");
    }

    public void SelectSkin(HyperCasual.User.Skin skin, Color color)
    {
        HyperCasual.User.SkinManager.Instance.SelectSkin(skin);
        // The colour is saved here, beside the skin selection made through the user skin manager.
        kvs.Value.Set("selectedColor", color);
        kvs.Value.Save();
    }

    public void ChangeSkin(Model model, Color color)
    {
        model.SetColor(color);

        PlayerState.ChangeSkin(model);

        // The model passed in is not parented to the preview; the coroutine instantiates its own
        // copy there.
        StartCoroutine(SkinChangeAnimation(model));
    }

    IEnumerator SkinChangeAnimation(Model model)
    {
        // Only the first child is destroyed, after the 0.3 s shrink; with no child the same wait
        // is kept so the timing matches.
        if (TitleSkinViewer.childCount != 0)
        {
            TitleSkinViewer.transform.DOScaleY(0, 0.3f).SetEase(Ease.InCubic);
            TitleSkinViewer.transform.DOScaleX(0, 0.3f).SetEase(Ease.InCubic);
            TitleSkinViewer.transform.DOScaleZ(0, 0.3f).SetEase(Ease.InCubic);

            yield return new WaitForSeconds(0.3f);

            Destroy(TitleSkinViewer.GetChild(0).gameObject);
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
        }

        Instantiate(model, TitleSkinViewer, false);

        // Y springs back over 1.3 s with an elastic ease while X and Z settle in 0.7 s. The
        // coroutine itself ends after 0.4 s, before the tweens finish.
        TitleSkinViewer.transform.DOScaleY(1, 1.3f).SetEase(Ease.OutElastic);
        TitleSkinViewer.transform.DOScaleX(1, 0.7f).SetEase(Ease.OutQuint);
        TitleSkinViewer.transform.DOScaleZ(1, 0.7f).SetEase(Ease.OutQuint);
        yield return new WaitForSeconds(0.4f);
    }
}
