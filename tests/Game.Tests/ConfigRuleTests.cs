/*
 * Covers the configuration side of the game: event key cleaning, localized texts, remote config
 * bindings and getters, time span and reengagement entry parsing, and the key-value store. Remote
 * values are supplied through FirebaseRemoteConfig.SetDefaults before each read. Several tests
 * switch CurrentCulture to de-DE, whose decimal comma shows whether parsing and storing depend on
 * culture, and they put the old culture back before asserting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Firebase.RemoteConfig;
using HyperCasual;
using HyperCasual.Analytics;
using HyperCasual.Notification;
using HyperCasual.RemoteConfig;
using HyperCasual.Storages;
using UnityEngine;
using Xunit;

public class ConfigRuleTests : RuleTests
{
    /// <summary>
    /// Each row gives the cleaned name and the number of problems found: characters other than
    /// letters, digits and underscores become underscores (the trailing "!" of "stage-1!" is
    /// dropped), a name starting with "ga" gets an X prefix, one with nothing usable becomes
    /// "Invalid", and over 40 characters are cut to 40.
    /// </summary>
    [Theory]
    [InlineData("play_count", "play_count", 0)]
    [InlineData("stage-1!", "stage_1", 2)]
    [InlineData("a.b c+d", "a_b_c_d", 3)]
    [InlineData("ga-level", "Xga_level", 2)]
    [InlineData("Firebase_x", "Firebase_x", 0)]
    [InlineData("!!", "Invalid", 3)]
    [InlineData("abcdefghijabcdefghijabcdefghijabcdefghijXYZ", "abcdefghijabcdefghijabcdefghijabcdefghij", 1)]
    public void EventKeyNamesAreCleaned(string name, string valid, int errors)
    {
        var validation = EventKeyValidator.Validate(name);
        Assert.Equal(valid, validation.validName);
        Assert.Equal(errors, validation.errors.Count);
    }

    /// <summary>
    /// The row with the raw enum value expects the English text, and an unknown id comes back
    /// unchanged as the text.
    /// </summary>
    [Theory]
    [InlineData(SystemLanguage.Japanese, "title.start", "スタート")]
    [InlineData(SystemLanguage.ChineseSimplified, "title.start", "开始作战")]
    [InlineData((SystemLanguage)14, "title.start", "START")]
    [InlineData(SystemLanguage.Japanese, "no.such.key", "no.such.key")]
    public void TextsFollowTheLanguageAndFallBack(SystemLanguage language, string id, string text)
    {
        LangLocalizer.CurrentLanguage = language;
        Assert.Equal(text, LangLocalizer.Loc(id));
    }

    /// <summary>
    /// Only the first argument is used and the extra one is ignored; its place differs per
    /// language, before "rank" in English and before 段位 in Chinese.
    /// </summary>
    [Theory]
    [InlineData(SystemLanguage.English, "gold rank")]
    [InlineData(SystemLanguage.ChineseSimplified, "gold段位")]
    public void TextsTakeTheFirstArgument(SystemLanguage language, string text)
    {
        LangLocalizer.CurrentLanguage = language;
        Assert.Equal(text, LangLocalizer.Loc("common.rank", "gold", "extra"));
    }

    [Fact]
    public void LanguageChosenByTheUserIsUsedAndKept()
    {
        // SetLangByUser switches the language at once and stores it under LangSettingByUser as the
        // enum's int value; the -1 default would show if nothing had been stored.
        LangLocalizer.SetLangByUser(SystemLanguage.Japanese);
        Assert.Equal("スタート", LangLocalizer.Loc("title.start"));
        Assert.Equal((int)SystemLanguage.Japanese, PlayerPrefs.GetInt("LangSettingByUser", -1));
        LangLocalizer.SetLangByUser(SystemLanguage.English);
        Assert.Equal("START", LangLocalizer.Loc("title.start"));
    }

    /// <summary>
    /// Members of each kind the binding factory is tried with: fields and a property of supported
    /// types, plus the Vector3 ones it refuses.
    /// </summary>
    class Bound : MonoBehaviour
    {
        public bool b = true;
        public float f = 1.5f;
        public double d = 2.5;
        public int i = 7;
        public long l = 8;
        public string s = "x";
        public Vector3 v;
        public int P { get; set; } = 9;
        public Vector3 V { get; set; }
    }

    /// <summary>
    /// registered is what the binding writes into the defaults dictionary: int members appear as
    /// long (7L, 9L) and the float as a double (1.5). The remote string is then parsed into the
    /// member's own type, e.g. "1e3" gives 1000.0 for the double and "5000000000" a long.
    /// </summary>
    [Theory]
    [InlineData("b", true, "false", false)]
    [InlineData("f", 1.5, "0.25", 0.25f)]
    [InlineData("d", 2.5, "1e3", 1000.0)]
    [InlineData("i", 7L, "42", 42)]
    [InlineData("l", 8L, "5000000000", 5000000000L)]
    [InlineData("s", "x", "hi", "hi")]
    [InlineData("P", 9L, "-3", -3)]
    public void BindingsRegisterTheMembersDefaultAndTakeTheRemoteValue(string member, object registered, string remote, object value)
    {
        var bound = Make<Bound>();
        string key = "rule_" + member;
        var field = typeof(Bound).GetField(member);
        // Fields and properties go through different Create overloads; a null field means the
        // member is the property.
        var binding = field != null ? RemoteConfigBindingFactory.Create(key, bound, field) : RemoteConfigBindingFactory.Create(key, bound, typeof(Bound).GetProperty(member));
        var defaults = new Dictionary<string, object>();
        binding.RegisterSelfWith(defaults);
        Assert.Equal(registered, defaults[key]);
        FirebaseRemoteConfig.SetDefaults(new Dictionary<string, object> { { key, remote } });
        // UpdateValue reads the value now set for the key and writes it into the bound member.
        binding.UpdateValue();
        Assert.Equal(value, field != null ? field.GetValue(bound) : bound.P);
    }

    /// <summary>
    /// The attribute and the private field sit on the base class, so binding a Marked instance
    /// shows that members are found up the inheritance chain, private ones included.
    /// </summary>
    [RemoteConfigurable]
    class MarkedBase : MonoBehaviour
    {
        [RemoteConfigValue("rule_base")]
        int value = 1;
        public int Value => value;
    }

    class Marked : MarkedBase
    {
    }

    /// <summary>
    /// Its posts run on the engine's loop through Engine.Post, so an awaited continuation runs when
    /// Engine.Run advances, on the thread that calls Run.
    /// </summary>
    class Loop : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Engine.Post(() => d(state));
    }

    [Fact]
    public void SceneMembersAreBoundOnTheLoopAlsoFromABaseClass()
    {
        var marked = Make<Marked>();
        var config = ScriptableObject.CreateInstance<RemoteConfigManager>();
        config.RegisterRemoteConfigValuesInCurrentScene();
        FirebaseRemoteConfig.SetDefaults(new Dictionary<string, object> { { "rule_base", "5" } });
        var context = SynchronizationContext.Current;
        // The context is installed only around the call that starts the fetch, so the fetch's
        // continuation is captured to Loop; the old context is restored before the engine runs.
        SynchronizationContext.SetSynchronizationContext(new Loop());
        int thread = 0;
        var fetch = config.FetchAsyncAndActivateFetched(_ => thread = Environment.CurrentManagedThreadId);
        SynchronizationContext.SetSynchronizationContext(context);
        Engine.Run(0.1f);
        // The 1000 ms timeout keeps the test from hanging if the posted continuation never ran;
        // the thread check shows the callback ran on the test thread.
        Assert.True(fetch.Wait(1000));
        Assert.Equal((5, Environment.CurrentManagedThreadId), (marked.Value, thread));
    }

    [Fact]
    public void BindingsRefuseUnsupportedTypes()
    {
        var bound = Make<Bound>();
        // Vector3 is supported neither as a field nor as a property, and Create throws at once.
        Assert.Throws<NotImplementedException>(() => RemoteConfigBindingFactory.Create("v", bound, typeof(Bound).GetField("v")));
        Assert.Throws<NotImplementedException>(() => RemoteConfigBindingFactory.Create("V", bound, typeof(Bound).GetProperty("V")));
    }

    /// <summary>
    /// A JSON config type: GetJson fills count and also records the key and the raw text it came
    /// from.
    /// </summary>
    [Serializable]
    class Sample : RemoteConfigJson
    {
        public int count;
    }

    [Fact]
    public void GettersReadKnownKeysAndFallBackToTheCallersDefault()
    {
        FirebaseRemoteConfig.SetDefaults(new Dictionary<string, object>
        {
            { "n", "12" }, { "x", "0.5" }, { "t", "true" }, { "s", "abc" }, { "j", "{\"count\":3}" }, { "empty", "" },
        });
        var config = ScriptableObject.CreateInstance<RemoteConfigManager>();
        Assert.Equal(12, config.GetInt("n", 5));
        Assert.Equal(12L, config.GetLong("n", 5));
        Assert.Equal(0.5f, config.GetFloat("x", 2f));
        Assert.Equal(0.5, config.GetDouble("x", 2));
        Assert.True(config.GetBool("t", false));
        Assert.Equal("abc", config.GetString("s", "d"));
        var json = config.GetJson<Sample>("j");
        Assert.Equal((3, "j", "{\"count\":3}"), (json.count, json.ConfigKey, json.Json));

        // Each getter returns the caller's default for a missing key; GetJson returns the very
        // fallback instance, for an empty value and for a missing key alike.
        Assert.Equal(5, config.GetInt("none", 5));
        Assert.Equal(5L, config.GetLong("none", 5));
        Assert.Equal(2f, config.GetFloat("none", 2f));
        Assert.Equal(2.0, config.GetDouble("none", 2));
        Assert.True(config.GetBool("none", true));
        Assert.Equal("d", config.GetString("none", "d"));
        var fallback = new Sample();
        Assert.Same(fallback, config.GetJson("empty", fallback));
        Assert.Same(fallback, config.GetJson("none", fallback));
    }

    /// <summary>
    /// A number with an optional unit s, m, h or d, with case and surrounding spaces ignored; no
    /// unit means days ("1" gives 86400). "1.5m" gives 90 under de-DE, so the decimal point is read
    /// without regard to culture, and a failed parse leaves a zero span.
    /// </summary>
    [Theory]
    [InlineData("30s", 30f)]
    [InlineData("10m", 600f)]
    [InlineData(" 12H ", 43200f)]
    [InlineData("2d", 172800f)]
    [InlineData("1", 86400f)]
    [InlineData("1.5m", 90f)]
    [InlineData("", null)]
    [InlineData("m", null)]
    [InlineData("soon", null)]
    public void TimeSpansParseANumberAndAUnit(string text, float? seconds)
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        bool parsed = UnityTimeSpan.TryParse(text, out var span);
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(seconds.HasValue, parsed);
        Assert.Equal(seconds ?? 0f, span.ToTotalSeconds());
    }

    /// <summary>
    /// An entry needs a non-blank body; a delay must be a valid, non-negative time span, a time a
    /// valid clock time, and a repeat either a time span or two numbers joined by x, both above
    /// zero. With no notifications list at all (the null row) decoding fails.
    /// </summary>
    [Theory]
    [InlineData("{'body':'b','delay':'1d'}", true)]
    [InlineData("{'body':'b','delay':'2h','time':'19:00','repeat':'1x3'}", true)]
    [InlineData("{'body':'b','repeat':'12h'}", true)]
    [InlineData("{'title':'t'}", false)]
    [InlineData("{'body':'  '}", false)]
    [InlineData("{'body':'b','delay':'-1d'}", false)]
    [InlineData("{'body':'b','delay':'soon'}", false)]
    [InlineData("{'body':'b','time':'late'}", false)]
    [InlineData("{'body':'b','repeat':'0x3'}", false)]
    [InlineData("{'body':'b','repeat':'1x0'}", false)]
    [InlineData(null, false)]
    public void ReengagementEntriesAreValidated(string entry, bool valid)
    {
        var manager = ScriptableObject.CreateInstance<ReengagementNotificationManager>();
        // The JSON uses single quotes, so the valid rows show the decoder accepts them.
        Engine.Set(manager, "defaultReengagementRemoteConfigJson", entry == null ? "{}" : "{'notifications':[" + entry + "]}");
        Assert.Equal(valid, manager.DecodeDefaultReengagementRemoteConfigJson());
    }

    [Serializable]
    public class Pair
    {
        public int a;
        public string b;
    }

    [Fact]
    public void StoredValuesAreReadByANewStore()
    {
        var culture = CultureInfo.CurrentCulture;
        // de-DE stays set while storing and reopening, so the float 1.25 must round-trip without
        // depending on the decimal comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var store = KeyValueStore.Get("RuleStore");
        store.Set("i", 3);
        store.Set("f", 1.25f);
        store.Set("b", true);
        store.Set("s", "text");
        store.Set("o", new Pair { a = 4, b = "x" });
        var again = ScoreRuleTests.Reopen("RuleStore");
        CultureInfo.CurrentCulture = culture;
        Assert.Equal((3, 1.25f, true, "text"), (again.GetInt("i"), again.GetFloat("f", 0f), again.GetBool("b"), again.Get<string>("s")));
        Assert.Equal((4, "x"), (again.Get<Pair>("o").a, again.Get<Pair>("o").b));
        Assert.Equal(-1, again.GetInt("missing", -1));
        // RemoveAll on the first store also removes the keys from what a reopened store sees.
        store.RemoveAll();
        Assert.False(ScoreRuleTests.Reopen("RuleStore").HasKey("i"));
    }

    [Fact]
    public void DeleteSettingClearsTheSavedSettings()
    {
        // DeleteSetting on a SettingManager must remove the Exp key saved in the SnowballSetting
        // store.
        KeyValueStore.Get("SnowballSetting").Set("Exp", false);
        Make<SettingManager>().DeleteSetting();
        Assert.False(ScoreRuleTests.Reopen("SnowballSetting").HasKey("Exp"));
    }
}
