/*
 * Holds a fixed table of UI strings in English, Japanese and Simplified Chinese, keyed by dotted
 * ids, and returns the one for the current language. The static constructor builds the table and
 * picks the language from a stored user choice or else the device language. SetLangByUser saves a
 * new choice through PlayerPrefs and reads it back. Loc looks up an id and fills a single
 * placeholder when an argument is given.
 */
using System.Collections.Generic;
using HyperCasual;
using UnityEngine;

public static class LangLocalizer
{
  /// <summary>
  /// Read by Loc on every call; any value other than ChineseSimplified or Japanese yields English
  /// text.
  /// </summary>
  public static SystemLanguage CurrentLanguage;

  static LangLocalizer()
  {
    // Dictionary.Add throws on a repeated key, so a duplicate id below would make the class fail
    // to initialize.
    langMap = new();
    CurrentLanguage = GetLang();

    langMap.Add("common.title", new LangSet("Snowball.io", "Snowball.io", "雪球大作战"));
    langMap.Add("common.lifesaver", new LangSet("LifeSaver", "ライフセーバー", "救生圈"));
    langMap.Add("common.exp", new LangSet("Exp", "Exp", "Exp"));
    langMap.Add("common.rank", new LangSet("{0} rank", "{0}ランク", "{0}段位"));
    langMap.Add("common.rank.bronze", new LangSet("bronze", "ブロンズ", "青铜"));
    langMap.Add("common.rank.silver", new LangSet("silver", "シルバー", "白银"));
    langMap.Add("common.rank.gold", new LangSet("gold", "ゴールド", "黄金"));
    langMap.Add("common.rank.diamond", new LangSet("diamond", "ダイヤモンド", "钻石"));
    langMap.Add("common.rank.expert", new LangSet("expert", "エキスパート", "大师"));
    langMap.Add("common.rank.master", new LangSet("master", "マスター", "宗师"));
    langMap.Add("common.rank.legend", new LangSet("legend", "レジェンド", "传说"));

    langMap.Add("title.getlifesaver", new LangSet("Free LifeSaver", "ライフセーバー プレゼント", "获取救生圈"));
    langMap.Add("title.nickname", new LangSet("nickname", "ニックネーム", "昵称"));
    langMap.Add("title.selectskin", new LangSet("Skin", "スキン", "皮肤"));
    langMap.Add("title.start", new LangSet("START", "スタート", "开始作战"));

    langMap.Add("rankup.title", new LangSet("Rank Up!", "ランクアップ！", "段位升级！"));
    langMap.Add("rankup.ok", new LangSet("Great!", "OK", "继续"));

    langMap.Add("skin.select", new LangSet("SELECT", "これにする", "选择"));
    langMap.Add("skin.logintomorrow", new LangSet("Play again tomorrow", "明日またきてね", "明天登录游戏"));
    langMap.Add("skin.logincontinue", new LangSet("Play {0} consecutive days", "{0}日間連続プレイする", "连续玩{0}天"));
    langMap.Add("skin.firstplace", new LangSet("Get the first place", "１位になる", "赢下一局"));
    langMap.Add("skin.firstplaceNtimes", new LangSet("Get the first place 50 times", "５０回１位になる", "拿下50次第一"));
    langMap.Add("skin.killperonegame", new LangSet("Beat more than N players in one round", "１試合中に敵をN回倒す", "一局内拿下N次击杀"));
    langMap.Add("skin.killtotalN", new LangSet("Kill {0} players in total", "敵を合計{0}体倒す", "获得{0}次击杀"));
    langMap.Add("skin.snowballNtimesbigger", new LangSet("Make a snowball {0} times bigger than yourself", "自分より{0}倍大きい雪玉をつくる", "造一个比自己大{0}倍的雪球"));
    langMap.Add("skin.achieverank", new LangSet("Achieve {0} rank", "{0}ランクになる", "达到{0}段位"));

    langMap.Add("matching.title", new LangSet("Matching...", "Matching...", "匹配中..."));
    langMap.Add("matching.joined", new LangSet("{0} joined.", "{0}が参加", "{0}加入游戏"));

    langMap.Add("countdown.ready", new LangSet("Ready?", "Ready?", "Ready?"));
    langMap.Add("countdown.go", new LangSet("Go!", "Go!", "Go!"));

    langMap.Add("ingame.killcount", new LangSet("kill : {0}", "kill : {0}", "{0}杀"));

    langMap.Add("success.victory", new LangSet("Victory!", "Victory!", "Victory!"));
    langMap.Add("result.continue", new LangSet("Next Game", "つづける", "再来一局"));
    langMap.Add("result.freeroulette", new LangSet("Free Prize!", "プレゼントを受け取る", "获得奖励！"));
    langMap.Add("result.killedby", new LangSet("killed by {0}", "{0}にやられた！", "被{0}击杀了"));

    langMap.Add("roulette.startspin", new LangSet("Spin!", "まわす", "转一下"));
    langMap.Add("roulette.respin", new LangSet("Spin Again!", "もういちど！", "再转一下"));
    langMap.Add("roulette.nothanks", new LangSet("No Thanks", "もうやめる", "返回"));

    langMap.Add("rate.question", new LangSet("Like our game?", "気に入りましたか？", "是否喜欢我们的游戏"));
    langMap.Add("rate.pleaserate", new LangSet("Please rate us.", "よろしければ評価をお願いします！", "请给我们评价"));
    langMap.Add("rate.pleasetellus", new LangSet("Please tell us what you didn't like:", "気に入らなかった点を教えてください：", "请告诉我们不足之处"));

  }


  /// <summary>
  /// PlayerPrefs key holding the user's explicit language choice as the integer value of a
  /// SystemLanguage.
  /// </summary>
  private const string LangSettingByUserKey = "LangSettingByUser";

  /// <summary>
  /// One translation per supported language; a template may contain a {0} placeholder that Loc
  /// fills.
  /// </summary>
  private struct LangSet
  {
    public string English,Japanese,Chinese;
    public LangSet(string english, string japanese, string chinese)
    {
      this.English = english;
      this.Japanese = japanese;
      this.Chinese = chinese;
    }
  }

  static readonly Dictionary<string, LangSet> langMap;


  /// <summary>
  /// A saved user choice wins and is returned unchanged, even if it is not one of the three table
  /// languages. Without one, only ChineseSimplified and Japanese device settings are kept, and
  /// every other system language maps to English.
  /// </summary>
  private static SystemLanguage GetLang()
  {
    if (PlayerPrefs.HasKey(LangSettingByUserKey))
      return (SystemLanguage)(PlayerPrefs.GetInt(LangSettingByUserKey));

    var sysLang = Application.systemLanguage;
    if (sysLang == SystemLanguage.ChineseSimplified || sysLang == SystemLanguage.Japanese)
      return sysLang;
    else
      return SystemLanguage.English;
  }

  public static void SetLangByUser(SystemLanguage langSetting)
  {
    // Writing first and then calling GetLang means CurrentLanguage always matches what is stored,
    // so the choice also holds after a restart.
    PlayerPrefs.SetInt(LangSettingByUserKey, (int)(langSetting));
    CurrentLanguage = GetLang();
  }


  /// <summary>
  /// Unknown ids come back unchanged, so a missing entry shows its id on screen. Only param[0] is
  /// used and further arguments are ignored. Example: Loc("common.rank", "gold") in English gives
  /// "gold rank", while Loc("common.rank") returns the raw "{0} rank".
  /// </summary>
  public static string Loc(string id, params string[] param)
  {
    // string.Format runs only when at least one argument is passed; without arguments the branch
    // below returns the template as it is.
    if(param.Length > 0)
    {
      if (!langMap.ContainsKey(id)) return id;
      switch (CurrentLanguage)
      {
        case SystemLanguage.ChineseSimplified: return string.Format(langMap[id].Chinese, param[0]);
        case SystemLanguage.Japanese: return string.Format(langMap[id].Japanese, param[0]);
        default: return string.Format(langMap[id].English, param[0]);
      }
    }

    if (!langMap.ContainsKey(id)) return id;
    switch (CurrentLanguage)
    {
      case SystemLanguage.ChineseSimplified: return langMap[id].Chinese;
      case SystemLanguage.Japanese: return langMap[id].Japanese;
      default: return langMap[id].English;
    }
  }


}
