/*
 * Builds every screen of the scene in code under one root canvas. For each screen it creates the
 * objects, adds the screen's component with its serialized fields given as name and value pairs,
 * and then binds button events. The binding comes last because the listeners need the component
 * instance that Add returns. The canvas is a root, so the whole tree stays inactive until Program
 * calls Activate, and each component wakes with its fields already set. ConsentDialogPrefab and
 * BuildSkinSelector build separate trees, while Toggle, Effect and Reward build the repeated
 * parts.
 */
using System.Collections.Generic;
using HyperCasual.Consent;
using HyperCasual.User.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>The scene's screens, built in code with their serialized fields set and UI events bound as the editor's scene data would.</summary>
public static class SceneUI
{
    public static void Build()
    {
        // A screen-space canvas: its centre at the screen's centre, in pixels.
        var canvas = Obj("Canvas").transform;
        // Centre of the screen in pixels, e.g. 1920 by 1080 gives (960, 540, 0); dividing by 2f
        // keeps odd sizes exact, e.g. 1081 gives 540.5.
        canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        // Reads the player SceneWorld made, so SceneWorld.Build must run before this method, as
        // Program does.
        var player = SceneWorld.Player;

        // Skins (before the title, so it counts the new skins before the title shows its badge): a page per skin (child 0: its
        // new-skin badge), the colour buttons, the achievement gauge, select and cancel.
        var skinRoot = Obj("SkinUI", canvas);
        var wrap = Obj("Wrap", skinRoot.transform).transform;
        var pages = Obj("Pages", wrap);
        var page = Engine.Prefab("SkinPage");
        // Added before anything else on the page template so that it becomes child 0.
        Text("NewSkin", page.transform, "NEW");
        var gauge = Obj("AchievementGauge", wrap);
        var select = Button("SelectButton", wrap);
        var cancel = Button("CancelButton", wrap);
        // Pages is both ScrollSnap's content and SkinSelectorBase, so the page buttons made there
        // are what ScrollSnap lays out, each pageWidth apart and active ones only. The colour
        // button template gets its Base and Cap images through Effect.
        var skinUI = Add<SkinUI>(skinRoot, "scrollSnap", Add<ScrollSnap>(Obj("Scroll", wrap), "content", pages), "wrap", wrap, "SkinSelectorBase", pages,
            "SkinSelectButtonPrefab", page, "ColorSelectorBase", Obj("Colors", wrap), "ColorSelectButtonPrefab", Effect<EffectButton>(Engine.Prefab("ColorButton")),
            "achievementGauge", Add<AchievementGauge>(gauge, "label", Text("Achievement", gauge.transform), "progressText", Text("AchievementProgress", gauge.transform),
                "gauge", Obj("Gauge", gauge.transform).AddComponent<Image>()),
            "SelectSkinButton", select, "textSelectButton", Text("SelectButtonText", select.transform));
        // Listeners are bound only after Add returns the SkinUI they call; the method names are
        // used as they stand.
        select.onClick.AddListener(skinUI.OnClickSelectSekinButton);
        cancel.onClick.AddListener(skinUI.OnClickCancelButton);

        // Title: the name field, start, skins (with the new-skin badge), settings and the free life saver.
        var blind = Obj("Blind", canvas).AddComponent<Image>();
        var title = Obj("TitleUI", canvas).transform;
        var nameField = Obj("PlayerNameField", title).AddComponent<InputField>();
        var start = Button("StartButton", title);
        var skins = Button("SkinButton", title);
        // The badge starts inactive and carries NotificationIconMover; it is handed to TitleUI as
        // hasNewSkinIcon.
        var badge = Text("NewSkinBadge", skins.transform, "NEW", false);
        Add<NotificationIconMover>(badge.gameObject);
        var lifeSaver = Button("LifeSaverButton", title);
        var titleUI = Add<TitleUI>(title.gameObject, "Player", player, "PlayerNameField", nameField, "Blind", blind, "TitleScene", SceneWorld.TitleScene,
            "hasNewSkinIcon", badge, "OpenSettingButton", Button("SettingButton", title), "PreviousRewardButton", lifeSaver,
            "ExtendLifeViewer", SceneWorld.LifeSaver, "textGetLifeSaver", Text("LifeSaverButtonText", lifeSaver.transform),
            "textStartButton", Text("StartButtonText", start.transform), "textSkinButton", Text("SkinButtonText", skins.transform),
            "textNameFieldPlaceHolder", Text("PlayerNamePlaceholder", nameField.transform));
        start.onClick.AddListener(titleUI.OnClickStartButton);
        skins.onClick.AddListener(titleUI.OnClickSkinButton);
        // onEndEdit passes the edited text, which is discarded here because OnChangedName takes no
        // argument.
        nameField.onEndEdit.AddListener(_ => titleUI.OnChangedName());

        // Settings: vibration on/off and three quality tabs.
        var setting = Obj("SettingUI", canvas).transform;
        var quality = Obj("QualityTab", setting);
        var tabs = new List<EffectButtonToggle>();
        foreach (var name in new[] { "Low", "Middle", "High" })
        {
            // The list keeps the order Low, Middle, High, so tab index 0 is Low. A null off text
            // gives these tabs no off contents, unlike the vibration toggle.
            tabs.Add(Toggle("Quality" + name, quality.transform, "Quality", name, null));
        }
        Add<SettingUI>(setting.gameObject, "BackButton", Button("BackButton", setting), "VibrationButton", Toggle("VibrationButton", setting, "Vibration", "ON", "OFF"),
            "QualityTab", Add<ButtonTabController>(quality, "buttons", tabs));

        // Matching: a card per entrant (its first Image is the rank icon) and a "joined" line each.
        var matching = Obj("MatchingUI", canvas);
        var card = Engine.Prefab("Card");
        // RankIcon is the only Image this code adds to the card.
        Add<MatchingPlayerData>(card, "rankIcon", Obj("RankIcon", card.transform).AddComponent<Image>());
        Add<MatchingUI>(matching, "Player", player, "matchingPlayersBase", Obj("Cards", matching.transform), "matchingPlayerObj", card,
            "joinedPlayerNameBase", Obj("JoinedNames", matching.transform), "joinedPlayerNameText", Engine.Prefab("Joined").AddComponent<Text>(),
            "textMatching", Text("MatchingTitle", matching.transform));

        // Countdown: Ready, Go and the swipe tutorial's finger.
        var countDown = Obj("CountDownUI", canvas);
        var ready = Text("Ready", countDown.transform);
        var go = Text("Go", countDown.transform);
        var tutorial = Obj("Tutorial", countDown.transform);
        // Made with a RectTransform from the start instead of through Obj, and parented with world
        // position not kept, as Obj does for children.
        var finger = new GameObject("Finger", typeof(RectTransform));
        finger.transform.SetParent(tutorial.transform, false);
        Add<TutorialMovement>(tutorial, "Finger", finger.transform);
        // The Ready text object is passed twice, as ReadyText by its transform and as textReady by
        // its Text; Go likewise as GoText and textGo.
        Add<CountDownUI>(countDown, "ReadyText", ready.transform, "GoText", go, "TutorialViewer", tutorial, "textReady", ready, "textGo", go);

        // In game: kill count, the "+N" on a kill, a name label per player and a direction guide per enemy.
        var inGame = Obj("InGameUI", canvas);
        var label = Engine.Prefab("NameAnchor");
        var guide = Engine.Prefab("DirectionGuide");
        // The name label and direction guide templates are passed as prefabs for InGameUI to copy
        // per player and per enemy. ScaleUp starts inactive.
        Add<InGameUI>(inGame, "nameAnchorPrefab", Add<NameAnchor>(label, "text", Text("PlayerName", label.transform), "rankIcon", Obj("RankIcon", label.transform).AddComponent<Image>()),
            "directionGuidePrefab", Add<DirectionGuide>(guide, "nameText", Text("Guide", guide.transform)), "player", player, "Camera", SceneWorld.MainCamera,
            "scaleUpText", Text("ScaleUp", inGame.transform, "", false), "killCountText", Text("KillCount", inGame.transform));

        // Victory: confetti and the header.
        var success = Obj("SuccessUI", canvas);
        var header = Obj("Header", success.transform);
        // Localized once, here, so the header keeps the language in effect when Build runs.
        Text("Victory", header.transform, LangLocalizer.Loc("success.victory"));
        Add<SuccessUI>(success, "Confetti", Add<ParticleSystem>(Obj("Confetti", success.transform)), "HeaderCanvasGroup", Add<CanvasGroup>(header), "HeaderTransform", header);

        // The rank gauge (title and result).
        var rank = Obj("RankGauge", canvas);
        Add<RankGauge>(rank, "rankIcon", Obj("RankIcon", rank.transform).AddComponent<Image>(), "gauge", Obj("Gauge", rank.transform).AddComponent<Image>(),
            "nowExpText", Text("RankExp", rank.transform), "requreExpText", Text("RankExpRequired", rank.transform));

        // Result: the place (winner's layout) or who killed the player (kill camera), the finishing order, exp, kills and the buttons.
        var result = Obj("ResultUI", canvas);
        var top = Obj("TopLayout", result.transform);
        var killCam = Obj("KillCamLayout", result.transform);
        var orders = Obj("Orders", result.transform);
        var row = Engine.Prefab("Order");
        var roulette = Button("RouletteButton", result.transform);
        var next = Button("ContinueButton", result.transform);
        var doubleExp = Button("DoubleExpButton", result.transform);
        // Four order colours are passed. The Order row's Image is added as its Base, and each text
        // and rank icon is a child of the row template.
        var resultUI = Add<ResultUI>(result, "player", player, "UIforTop", top, "UIforUnder2", killCam, "orderListBase", orders,
            "orderItemPrefab", Add<Order>(row, "BaseImageForPlayer", new Sprite("order_player"), "BaseImageForEnemy", new Sprite("order_enemy"), "Base", row.AddComponent<Image>(),
                "orderText", Text("RowPlace", row.transform), "rankIcon", Obj("RowRankIcon", row.transform).AddComponent<Image>(),
                "playerName", Text("RowName", row.transform), "expText", Text("RowExp", row.transform)),
            "OrderHeaderBase", Obj("PlaceHeader", top.transform).AddComponent<Image>(), "OrderHeaderText", Text("Place", top.transform),
            "ExpText", Text("Exp", result.transform), "KillCount", Text("Kills", result.transform), "PlayerKillerName", Text("KilledBy", killCam.transform),
            "HeaderImageTop3", new Sprite("header_top3"), "HeaderImageUnder4", new Sprite("header_under4"), "ExpStarPrefab", Add<StarAnimation>(Engine.Prefab("ExpStar")),
            "RewardRouletteButton", roulette, "ContinueButton", next, "RouletteButotnIcon", Obj("RouletteIcon", roulette.transform),
            "textContinueButton", Text("ContinueButtonText", next.transform), "textFreeRouletteButton", Text("RouletteButtonText", roulette.transform),
            "orderColor", new[] { new Color(1f, 0.8f, 0.2f), new Color(0.75f, 0.75f, 0.8f), new Color(0.8f, 0.5f, 0.3f), Color.white });
        next.onClick.AddListener(resultUI.OnClickContinueButton);
        // The double exp button reaches ResultUI only through this listener; it is not among
        // ResultUI's fields.
        doubleExp.onClick.AddListener(resultUI.OnClickDoubleExpButton);

        // Roulette: a slice per reward (probabilities sum to 1), the reward view and the spin, respin and no-thanks buttons.
        var wheelRoot = Obj("RouletteUI", canvas);
        var slice = Engine.Prefab("Slice");
        var part = Add<RoulettePart>(slice, "Base", Obj("SliceBase", slice.transform).AddComponent<Image>(), "message", Text("SliceText", slice.transform),
            "icon", Obj("SliceIcon", slice.transform).AddComponent<Image>(), "subText", Text("SliceSubText", slice.transform));
        var view = Obj("RewardView", wheelRoot.transform);
        var spin = Button("SpinButton", wheelRoot.transform);
        var respin = Button("RespinButton", wheelRoot.transform);
        var end = Button("NoThanksButton", wheelRoot.transform);
        var rouletteUI = Add<RouletteUI>(wheelRoot, "player", player, "StartSpinButton", spin, "ReSpinButton", respin, "EndButton", end,
            "rouletteRotaterBase", Obj("Wheel", wheelRoot.transform), "roulettePartitionPrefab", Engine.Prefab("Partition").AddComponent<Image>(),
            "RewardViewBase", view, "RewardViewLight", Obj("RewardLight", view.transform), "RewardViewIcon", Obj("RewardIcon", view.transform).AddComponent<Image>(),
            "RewardViewName", Text("RewardName", view.transform), "textStartSpinButton", Text("SpinButtonText", spin.transform),
            "textReSpinButton", Text("RespinButtonText", respin.transform), "textNoThanksButton", Text("NoThanksButtonText", end.transform));
        // Rewards are set after Add because their actions call methods on rouletteUI, which exists
        // only once Add returns. The probabilities here are 0.2, 0.5, 0.2 and 0.1.
        Set(rouletteUI, "rewards", new[]
        {
            Reward(0.2f, "", "common.lifesaver", part, new Color(1f, 0.4f, 0.2f), rouletteUI.RewardOfAddLife),
            Reward(0.5f, "x2", "common.exp", part, new Color(0.2f, 0.6f, 1f), () => rouletteUI.RewardOfAddExp(2f)),
            Reward(0.2f, "x3", "common.exp", part, new Color(0.3f, 0.8f, 0.4f), () => rouletteUI.RewardOfAddExp(3f)),
            Reward(0.1f, "x5", "common.exp", part, new Color(1f, 0.8f, 0.2f), () => rouletteUI.RewardOfAddExp(5f)),
        });

        // Rank up: the blind behind it and the popup with the rank's icon and name.
        var rankUpBlind = Add<CanvasGroup>(Obj("RankUpBlind", canvas));
        var rankUp = Obj("RankUpPopup", canvas);
        var ok = Button("OKButton", rankUp.transform);
        // The popup gets the RankUpBlind canvas group as BlindForRankUpView.
        var popup = Add<RankUpPopup>(rankUp, "BlindForRankUpView", rankUpBlind, "RankIconOfRankUp", Obj("RankUpIcon", rankUp.transform).AddComponent<Image>(),
            "RankName", Text("RankName", rankUp.transform), "textHeader", Text("RankUpHeader", rankUp.transform), "textCloseButton", Text("OKButtonText", ok.transform));
        ok.onClick.AddListener(popup.OnClickCloseRankUp);

        // The achievement popup, showing the skin it unlocked.
        var achieved = Obj("AchievementPopup", canvas);
        Text("Unlocked", achieved.transform, "New skin!");
        Add<ActivePopup>(achieved, "skinAnchor", Obj("SkinAnchor", achieved.transform));

        // Debug panel (removes itself at start).
        var debug = Obj("DebugUI", canvas).transform;
        Add<DebugUI>(debug.gameObject, "SnowballMotionButton", Button("SnowballMotionButton", debug), "SnowballMotionText", Text("SnowballMotionText", debug),
            "StageShrinkModeButton", Button("StageShrinkModeButton", debug), "StageShrinkText", Text("StageShrinkText", debug),
            "OpenRouletteButton", Button("OpenRouletteButton", debug), "AdsRemoverButton", Button("AdsRemoverButton", debug));
    }

    /// <summary>ConsentManager's dialog prefab: background, the question with its privacy-policy and accept buttons, and an indicator.</summary>
    public static GameObject ConsentDialogPrefab()
    {
        // Made as a prefab for ConsentManager rather than as a scene root; its children are
        // parented to it, so none joins the roots Activate wakes. Program calls this while
        // creating the ConsentManager asset, before Build. Background, dialog and the Loading
        // indicator all start inactive.
        var prefab = Engine.Prefab("ConsentDialog");
        var background = Obj("Background", prefab.transform, false);
        var dialog = Obj("Dialog", prefab.transform, false);
        Text("ConsentText", dialog.transform, "We use your data to show ads and to improve the game.");
        Add<ConsentDialog>(prefab, "PlivacyPolicyButton", Button("PrivacyPolicyButton", dialog.transform), "AcceptButton", Button("AcceptButton", dialog.transform),
            "background", background, "dialog", dialog, "indicator", Text("Indicator", prefab.transform, "Loading...", false));
        return prefab;
    }

    /// <summary>The framework's skin screen (-- skin-selector): an item per skin group and per skin of the group chosen.</summary>
    public static void BuildSkinSelector()
    {
        // A root, so it stays inactive until Activate; this method must run before that call, as
        // Program arranges when skin-selector is given.
        var root = Obj("SkinSelector").transform;
        var group = Engine.Prefab("SkinGroupItem");
        var groupButton = Button("SkinGroupButton", group.transform);
        // The group and skin items are templates that SkinSelector copies into Groups and Skins,
        // then activates.
        var groupItem = Add<SkinGroupItem>(group, "button", groupButton, "label", Text("SkinGroupLabel", groupButton.transform));
        groupButton.onClick.AddListener(groupItem.OnClickButton);
        var skin = Engine.Prefab("SkinItem");
        var thumbnail = Button("SkinThumbnail", skin.transform);
        var skinItem = Add<SkinItem>(skin, "thumbnail", thumbnail, "selectedMark", Text("Selected", skin.transform, "selected"), "newMark", Text("New", skin.transform, "NEW"));
        thumbnail.onClick.AddListener(skinItem.OnClickButton);
        // Each button's image field is pointed at the Image that Button() added beside it.
        Set(groupButton, "image", groupButton.GetComponent<Image>());
        Set(thumbnail, "image", thumbnail.GetComponent<Image>());
        Add<SkinSelector>(root.gameObject, "skinGroupItemPrefab", groupItem, "skinGroupContainer", Obj("Groups", root), "skinItemPrefab", skinItem,
            "skinContainer", Obj("Skins", root), "achievementText", Text("Achievement", root));
    }

    /// <summary>An on/off button: its label object shows onText while on (offText, if any, while off).</summary>
    static EffectButtonToggle Toggle(string name, Transform parent, string label, string onText, string offText)
    {
        var go = Obj(name, parent);
        // Both contents share the label's name. The on text starts active and the off text starts
        // inactive, and the four colours are for the on and off states of the cap and base.
        return Effect<EffectButtonToggle>(go, "ContentsOfOn", Text(label, go.transform, onText),
            "ContentsOfOff", offText == null ? null : Text(label, go.transform, offText, false),
            "OnColorCap", new Color(0.3f, 0.8f, 0.4f), "OnColorBase", new Color(0.2f, 0.5f, 0.3f), "OffColorCap", Color.gray, "OffColorBase", new Color(0.3f, 0.3f, 0.3f));
    }

    /// <summary>A raised button: its cap over its base.</summary>
    static T Effect<T>(GameObject go, params object[] fields) where T : EffectButton
    {
        var button = Add<T>(go, fields);
        // Base is created before Cap, so Cap is the later sibling and draws over it.
        Set(button, "Base", Obj("Base", go.transform).AddComponent<Image>(), "Cap", Obj("Cap", go.transform).AddComponent<Image>());
        return button;
    }

    static RouletteUI.RewardData Reward(float probability, string subText, string text, RoulettePart part, Color color, UnityAction action)
    {
        // The icon sprite is named after the text key, so the three exp slices share "common.exp".
        // Each reward gets a new UnityEvent holding just the given action.
        var reward = new RouletteUI.RewardData { probability = probability, subText = subText, text = text, icon = new Sprite(text), baseColor = color,
            textColor = Color.white, PartBasePrefab = part, action = new UnityEvent() };
        reward.action.AddListener(action);
        return reward;
    }
}
