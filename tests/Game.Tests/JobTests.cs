/*
 * Plays the built game end to end through GameProcess: each test starts a fresh process with its
 * own data folder, sends console commands such as wait, tap, swipe, release, screen, key and type,
 * and checks the printed output. The output is split on "state:", so screens[n] is the n-th screen
 * dump and screens[0] holds what was printed before the first. Later runs of the same GameProcess
 * reuse its data folder, which is how the tests check what is kept. Spawns and hits are random, so
 * the checks look for patterns and ranges rather than exact positions.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>One test per job of the start issue, played through the console of the built start.</summary>
public class JobTests
{
    /// <summary>Starts a match and runs the player off the field's edge, then waits for the result. Spawns are random and
    /// hits can push the player back, so the swipe is held 30 s (falls came up to 16 s after it).</summary>
    const string Lose = "wait 3;tap StartButton;wait 9;swipe 0 -600 0.5;wait 30;release;wait 2";

    /// <summary>
    /// Counts the output lines that begin with the given text, e.g. "text Joined(Clone):" once per
    /// joined player; a line that only contains the text further on is not counted.
    /// </summary>
    static int Count(string output, string line) => output.Split('\n').Count(l => l.StartsWith(line));

    [Fact]
    public void ConsentInTheEeaWaitsForAcceptAndIsKept()
    {
        var game = new GameProcess();
        // A German locale puts the player in the consent region: the first run shows the accept
        // button, the ad SDK does not start before the first screen dump, and after accepting, the
        // banner is shown. The second run on the same data has no button and starts the SDK, so
        // the consent was stored.
        game.Env["LANG"] = "de_DE.UTF-8";
        string first = game.Run("wait 3;screen;tap AcceptButton;wait 1");
        string before = first.Substring(0, first.IndexOf("state:"));
        Assert.Contains("button AcceptButton", first);
        Assert.DoesNotContain("MoPub: InitializeSdk", before);
        Assert.Contains("Analytics: ad_banner_show", first.Substring(first.IndexOf("state:")));
        string again = game.Run("wait 3;screen");
        Assert.DoesNotContain("button AcceptButton", again);
        Assert.Contains("MoPub: InitializeSdk", again);
    }

    [Fact]
    public void NicknameIsSentAndKept()
    {
        var game = new GameProcess();
        // The typed name is sent with the name_collection event and, in a second run, is back in
        // the input field.
        Assert.Contains("Analytics: name_collection player_name=Bob", game.Run("wait 3;type PlayerNameField Bob;wait 1"));
        Assert.Contains("input PlayerNameField: Bob", game.Run("wait 3;screen"));
    }

    [Fact]
    public void SettingsToggleVibrationPickQualityAndGoBack()
    {
        var game = new GameProcess();
        // Vibration is switched off and high quality picked, and Back returns to the title. A new
        // run shows the same settings, and a whole losing match then vibrates zero times.
        string output = game.Run("wait 3;tap SettingButton;wait 1;tap VibrationButton;tap QualityHigh;wait 1;screen;tap BackButton;wait 1;screen");
        Assert.Contains("text Vibration: OFF", output);
        Assert.Contains("text Quality: High", output);
        Assert.Contains("state: Title", output.Substring(output.LastIndexOf("state:")));
        string again = game.Run("wait 3;tap SettingButton;wait 1;screen");
        Assert.Contains("text Vibration: OFF", again);
        Assert.Contains("text Quality: High", again);
        Assert.Equal(0, Count(game.Run(Lose), "Vibrate"));
    }

    [Fact]
    public void SkinPagesShowTheLockedSkinsAchievement()
    {
        // Three screens: the skin list; the next page after a left swipe, where the locked skin
        // shows its achievement and 1/2 progress and has no select button; and the title after
        // Cancel.
        string output = new GameProcess().Run("wait 3;tap SkinButton;wait 1;screen;swipe -600 0 0.3;release;wait 1;screen;tap CancelButton;wait 1;screen");
        string[] screens = output.Split("state:");
        Assert.Contains("button SelectButton", screens[1]);
        Assert.Contains("text Achievement: Play again tomorrow", screens[2]);
        Assert.Contains("text AchievementProgress: 1/2", screens[2]);
        Assert.DoesNotContain("button SelectButton", screens[2]);
        Assert.StartsWith(" Title", screens[3]);
    }

    [Fact]
    public void AnAchievementUnlocksItsSkinWhichCanBeSelected()
    {
        var game = new GameProcess();
        game.Run("wait 3");
        // A day passes: the last login is moved back one day.
        string path = Path.Combine(game.DataDir, "KeyValueStore", "UserDataManager.json");
        string data = File.ReadAllText(path);
        // The day is stored as a quoted number after its key, which the pattern captures.
        int day = int.Parse(Regex.Match(data, "\"lastLoginDay\",\"value\":\"(\\d+)\"").Groups[1].Value);
        File.WriteAllText(path, data.Replace(day.ToString(), (day - 1).ToString()));
        // After the unlock, a color is tapped and the skin selected. The preview shows Penguin in
        // that color, the NEW badge is gone from the last screen, and a fresh run starts with that
        // skin on the player.
        string output = game.Run("wait 3;screen;tap SkinButton;wait 1;swipe -600 0 0.3;release;wait 1;screen;tap ColorButton(Clone) 3;tap SelectButton;wait 1;screen");
        string[] screens = output.Split("state:");
        Assert.Contains("Analytics: unlock_achievement achievement_id=LoginTomorrow", output);
        Assert.Contains("text NewSkinBadge: NEW", screens[1]);
        Assert.Contains("text NewSkin: NEW", screens[2]);
        Assert.Contains("title preview: Penguin #3366E5", screens[3]);
        Assert.DoesNotContain("NewSkinBadge", screens[3]);
        Assert.Matches("player .*skin Penguin #3366E5", game.Run("wait 3;screen"));
    }

    [Fact]
    public void FreeLifeSaverLiftsTheFallingPlayerBack()
    {
        // The fall comes at a random time (spawns, hits): a screen every 0.5 s while the swipe is held.
        string output = new GameProcess().Run("wait 3;tap LifeSaverButton;wait 1;screen;tap StartButton;wait 9;screen;swipe 0 -600 0.5"
            + string.Concat(Enumerable.Repeat(";wait 0.5;screen", 60)));
        // The LifeSaver button is tapped before the match, and the rescue is granted through a
        // rewarded video keyed extend_life; the button is gone from the next screen.
        Assert.Contains("Analytics: ad_reward_end ad_key=extend_life", output);
        string[] screens = output.Split("state:");
        Assert.DoesNotContain("button LifeSaverButton", screens[1]);
        // In the match the player starts alive with 1 life.
        Assert.Matches("player Player \\d+: alive .* lives 1 ", screens[2]);
        // The arm holds the player (life used), lifts them above the field's centre, and lets them go alive in the game.
        var player = screens.Skip(3).Select(s => Regex.Match(s, "player Player \\d+: .*").Value).ToList();
        // arm is the first index, counted from screens[3], where the life is spent and the player
        // line ends with "rescue arm"; screens[3 + i] maps back to the screen.
        int arm = player.FindIndex(p => p.Contains("lives 0") && p.EndsWith("rescue arm"));
        Assert.True(arm >= 0, "the rescue arm catches the fall");
        // The pattern holds the player above the field: x and z between -4.9 and 4.9 and y between
        // 1.0 and 9.9, as printed with one decimal.
        Assert.Contains(player.Skip(arm), p => Regex.IsMatch(p, "alive at \\(-?[0-4]\\.\\d, [1-9]\\.\\d, -?[0-4]\\.\\d\\) .* lives 0 "));
        // free searches on from arm for the first screen without the arm; it must come later, in
        // state Game, with the player alive and 0 lives.
        int free = player.FindIndex(arm, p => !p.EndsWith("rescue arm"));
        Assert.True(free > arm, "the arm lets the player go");
        Assert.StartsWith(" Game", screens[3 + free]);
        Assert.Matches("player Player \\d+: alive .* lives 0 ", screens[3 + free]);
    }

    [Fact]
    public void AMatchGoesFromMatchingToGameAndTheBallGrowsAndIsThrown()
    {
        // At 5.5 s the matching screen lists 8 joined players, and at 9 s the game shows 8 names,
        // 7 guides and 0 kills. A 0.5 s swipe then rolls the ball, and release throws it.
        string output = new GameProcess().Run("wait 3;tap StartButton;wait 5.5;screen;wait 3.5;screen;swipe 0 -300 0.5;wait 0.3;screen;release;screen");
        string[] screens = output.Split("state:");
        Assert.StartsWith(" Matching", screens[1]);
        Assert.Equal(8, Count(screens[1], "text Joined(Clone):"));
        Assert.StartsWith(" Game", screens[2]);
        Assert.Equal(8, Count(screens[2], "text PlayerName:"));
        Assert.Equal(7, Count(screens[2], "text Guide:"));
        Assert.Contains("text KillCount: Kill:0", screens[2]);
        // Reads the ball size from the first player line on a screen, parsed with the invariant
        // culture.
        float Ball(string screen) => float.Parse(Regex.Match(screen, "player Player \\d+: .* ball ([\\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        // The ball must grow by more than 0.2 while rolling and be smaller once it is thrown.
        Assert.True(Ball(screens[3]) > Ball(screens[2]) + 0.2f, "the ball grows while rolling");
        Assert.True(Ball(screens[4]) < Ball(screens[3]), "release throws the ball");
    }

    [Fact]
    public void WinningShowsTheCrownThenTheResultInFirstPlace()
    {
        // Played as a person would, reading the screen: circle near the centre rolling the ball, back off from close
        // enemies, throw at one 3.5 to 12 away. The AI knocks itself off too; a stalled match is left by running off the field.
        var game = new GameProcess();
        // Setting play_count_for_first_rate_dialog to 1 brings up the rate dialog after the first
        // play, which the checks on the result need.
        game.RemoteConfig("{\"play_count_for_first_rate_dialog\": 1}");
        // Send keeps one interactive process, so the loop can read each screen before it chooses
        // the next swipe.
        game.Send("wait 3");
        var culture = System.Globalization.CultureInfo.InvariantCulture;
        string screen = "", output = "";
        // Up to 60 matches are tried until one ends in Success, each with up to 600 steps while
        // the screen stays in Game.
        for (int match = 0; match < 60 && !screen.StartsWith("state: Success"); match++)
        {
            game.Send("tap LifeSaverButton;wait 1;tap StartButton;wait 9");
            for (int step = 0; step < 600 && (screen = game.Send("screen")).StartsWith("state: Game"); step++)
            {
                // half is 30 times the printed stage scale, the field size the steering below
                // works with.
                float half = 30f * float.Parse(Regex.Match(screen, "stage: \\S+ scale ([\\d.]+)").Groups[1].Value, culture);
                // Each player becomes [alive 1 or dead 0, x, y, z, ball]; the first printed
                // player, players[0], is the one steered.
                var players = Regex.Matches(screen, "player .*: (alive|dead) at \\(([-\\d.]+), ([-\\d.]+), ([-\\d.]+)\\) scale [\\d.]+ ball ([\\d.]+)")
                    .Select(m => m.Groups.Values.Skip(1).Select(g => g.Value == "alive" ? 1f : g.Value == "dead" ? 0f : float.Parse(g.Value, culture)).ToArray()).ToList();
                float x = players[0][1], z = players[0][3], r = System.MathF.Sqrt(x * x + z * z);
                // The target is the nearest other player that is alive and has not dropped below y
                // -0.5.
                var enemy = players.Skip(1).Where(p => p[0] == 1f && p[2] > -0.5f).OrderBy(p => (p[1] - x) * (p[1] - x) + (p[3] - z) * (p[3] - z)).FirstOrDefault();
                float dx = enemy == null ? 0f : enemy[1] - x, dz = enemy == null ? 0f : enemy[3] - z, d = System.MathF.Sqrt(dx * dx + dz * dz);
                // want is the radius to circle at, and k bends the circling inward when r is
                // beyond want and outward inside it, e.g. half 10 gives want 3, so r 6 gives k 2,
                // a strong inward pull.
                float want = System.MathF.Max(1.5f, half * 0.3f), k = 2f * (r - want) / want;
                (float ux, float uz) = enemy != null && d < 3.5f ? (-dx / d - x / half, -dz / d - z / half)
                    : enemy != null && d < 12f && players[0][4] >= 0.65f ? (dx, dz)
                    : r < 0.1f ? (1f, 0f) : (-z / r - x / r * k, x / r - z / r * k);
                // n scales the direction to a 100-pixel swipe; the 1e-3 floor keeps the division
                // finite when the direction is zero.
                float n = System.MathF.Max(1e-3f, System.MathF.Sqrt(ux * ux + uz * uz));
                // A throw is added only at a distance of 3.5 to 12 with a ball of at least 0.65;
                // closer enemies are fled by the first branch above.
                bool shoot = enemy != null && d >= 3.5f && d < 12f && players[0][4] >= 0.65f;
                game.Send(string.Format(culture, "swipe {0:0} {1:0} 0.2", ux / n * 100f, uz / n * 100f) + (shoot ? ";release" : ""));
            }
            // release ends any held swipe, and the screen part of the reply starts at its "state:"
            // line.
            output = game.Send("release;screen");
            screen = output.Substring(output.IndexOf("state:"));
            if (!screen.StartsWith("state: Success"))
            {
                // A stalled match still in Game is left by running off the edge; then the result
                // and the rank popup are dismissed before the next try.
                game.Send((screen.StartsWith("state: Game") ? "swipe 0 -600 0.5;wait 30;release;" : "") + "wait 4;tap ContinueButton;wait 3;tap OKButton;wait 1");
            }
        }
        Assert.StartsWith("state: Success", screen);
        // On the Success screen, the winning player's line ends with crown.
        Assert.Matches("player Player \\d+: alive .* crown\n", screen);
        // 3.2 s later the result is up, and RateScore5 posts score 5 and opens the store link.
        string result = game.Send("wait 3.2;screen"), rated = game.Send("tap RateScore5;wait 1;screen");
        game.Send("quit");
        Assert.Contains("state: Result", result);
        Assert.Contains("text Place: 1st", result);
        // Played holds every earlier printout, since the unlock may have come in any of the
        // matches.
        Assert.Contains("Analytics: unlock_achievement achievement_id=FirstPlace", game.Played);
        Assert.Contains("text Unlocked: New skin!", game.Played);
        Assert.Contains("text RateText: Like our game?", result);
        Assert.Contains("Analytics: post_rate_score score=5", rated);
        Assert.Contains("OpenURL: market://", rated);
    }

    [Fact]
    public void FallingLosesAndShowsTheResult()
    {
        // A fall ends the match as a loss: stage_end with success=0 for level 0, vibration lines,
        // a Result screen and the player printed as dead.
        string output = new GameProcess().Run("wait 3;tap StartButton;wait 9;swipe 0 -600 0.5;wait 30;screen");
        Assert.Contains("Analytics: stage_end level_name=0 success=0", output);
        Assert.NotEqual(0, Count(output, "Vibrate"));
        Assert.Contains("state: Result", output);
        Assert.Matches("player Player \\d+: dead", output);
    }

    [Fact]
    public void ResultDoubleExpThenContinueToTheTitle()
    {
        // screens[1] is the result in last place, 8th, with its exp; after the double-exp video
        // the exp shows twice that number.
        string output = new GameProcess().Run(Lose + ";screen;tap DoubleExpButton;wait 2;screen;tap ContinueButton;wait 2;screen");
        string[] screens = output.Split("state:");
        int exp = int.Parse(Regex.Match(screens[1], "text Exp: \\+(\\d+)\n").Groups[1].Value);
        Assert.Contains("text RowPlace: 8th", screens[1]);
        Assert.Contains("Analytics: ad_reward_end ad_key=double_exp", output);
        Assert.Contains("text Exp: +" + (2 * exp) + "exp", screens[2]);
        Assert.StartsWith(" Title", screens[3]);
    }

    [Fact]
    public void RouletteSpinsGrantsAndNoThanksGoesToTheTitle()
    {
        // The spin needs a rewarded video; 12 s later the roulette has granted life or exp and
        // shows the reward and a respin button, and No Thanks goes to the title.
        string output = new GameProcess().Run(Lose + ";tap RouletteButton;wait 1;tap SpinButton;wait 12;screen;tap NoThanksButton;wait 2;screen");
        string[] screens = output.Split("state:");
        Assert.Contains("Analytics: ad_reward_end ad_key=spin_roulette", output);
        Assert.Matches("roulette add (life|exp)", output);
        Assert.Contains("text RewardName:", screens[1]);
        Assert.Contains("button RespinButton", screens[1]);
        Assert.StartsWith(" Title", screens[2]);
    }

    [Fact]
    public void RankUpPopupAfterTheFirstPlayAndOkClosesIt()
    {
        // After the first play, Continue brings up the rank-up popup naming bronze rank 2, and OK
        // closes it.
        string output = new GameProcess().Run(Lose + ";tap ContinueButton;wait 2;screen;tap OKButton;wait 2;screen");
        string[] screens = output.Split("state:");
        Assert.Contains("text RankUpHeader: Rank Up!", screens[1]);
        Assert.Contains("text RankName: bronze rank 2", screens[1]);
        Assert.DoesNotContain("RankUpHeader", screens[2]);
    }

    [Fact]
    public void ProgressIsKeptAcrossRestartsAndTheStageCycles()
    {
        var game = new GameProcess();
        string first = game.Run(Lose + ";tap ContinueButton;wait 2;" + Lose + ";screen");
        // The places (and so the exp) vary with the spawns: the title must show what the last result showed.
        string result = first.Substring(first.LastIndexOf("state:"));
        // The exp lines, with their value and newline, from the last result must show again on the
        // title after a restart, and RankExpRequired must no longer be 10.
        string exp = Regex.Match(result, "text RankExp: \\d+\n").Value;
        string required = Regex.Match(result, "text RankExpRequired: \\d+\n").Value;
        string output = game.Run("wait 3;screen;tap StartButton;wait 1;screen");
        Assert.Contains(exp, output);
        Assert.Contains(required, output);
        Assert.DoesNotContain("text RankExpRequired: 10\n", output);
        // After two finished matches, the next one is on Stage3 and shows Evening.
        Assert.Contains("stage: Stage3", output);
        Assert.Contains("Evening", output);
    }

    [Fact]
    public void RemoteConfigSkipsMatchingBreaksTheFieldAndShowsInterstitials()
    {
        var game = new GameProcess();
        // Remote values are given as strings. Matching UI off makes Start go straight to the
        // countdown, breaking the field leaves the stage printed with 0 to 8 parts after 20 s, and
        // intersticial_sec 0 lets an interstitial show after the next loss.
        game.RemoteConfig("{\"enable_matching_ui\":\"false\",\"enable_break_field\":\"true\",\"intersticial_sec\":\"0\"}");
        string output = game.Run("wait 3;tap StartButton;wait 0.5;screen;wait 20;screen");
        string[] screens = output.Split("state:");
        Assert.StartsWith(" CountDown", screens[1]);
        Assert.Matches("stage: Stage1 scale 1.00 parts [0-8],", screens[2]);
        Assert.Contains("MoPub: ShowInterstitial", game.Run(Lose + ";tap ContinueButton;wait 2"));
    }

    [Fact]
    public void SuspendSchedulesTheReengagementNotifications()
    {
        // Suspending schedules one Come back! notification and three New day ones.
        string output = new GameProcess().Run("wait 3;suspend;wait 1;resume;wait 1");
        Assert.Contains("Notification scheduled: Come back!", output);
        Assert.Equal(3, Count(output, "Notification scheduled: New day"));
    }

    [Fact]
    public void DebugKeysZJumpToTheGameAndXToTheTitle()
    {
        // Key X returns from the settings to the title; after Start and 6.2 s the countdown is up,
        // and Z jumps straight into the game.
        string output = new GameProcess().Run("wait 3;tap SettingButton;key X;screen;tap StartButton;wait 6.2;screen;key Z;screen");
        string[] screens = output.Split("state:");
        Assert.StartsWith(" Title", screens[1]);
        Assert.StartsWith(" CountDown", screens[2]);
        Assert.StartsWith(" Game", screens[3]);
    }

    [Fact]
    public void SkinSelectorOptionSelectsOnlyAvailableSkins()
    {
        // With --skin-selector, only one skin_change is sent, and it is for Snowman.
        string output = new GameProcess().Run("wait 3;tap SkinThumbnail 2;wait 1;tap SkinThumbnail 1;wait 1", "--skin-selector");
        Assert.Equal(1, Count(output, "Analytics: skin_change"));
        Assert.Contains("Analytics: skin_change skin_id=Snowman", output);
    }

    [Fact]
    public void SimulateMovesThePlayerOnTheField()
    {
        // The arguments after "--" pass simulate to the game; the two screens 3 s apart must show
        // the player at y near 0, moved by more than 1 in x plus z.
        string output = new GameProcess().Run("wait 3;tap StartButton;wait 10;screen;wait 3;screen", "--", "simulate");
        var at = Regex.Matches(output, "player Player \\d+: alive at \\(([-\\d.]+), ([-\\d.]+), ([-\\d.]+)\\)")
            .Select(m => m.Groups.Values.Skip(1).Select(g => float.Parse(g.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();
        Assert.Equal(2, at.Length);
        Assert.All(at, p => Assert.Equal(0f, p[1], 0.05f));
        Assert.True(System.Math.Abs(at[1][0] - at[0][0]) + System.Math.Abs(at[1][2] - at[0][2]) > 1, "the player barely moved");
    }

    [Theory]
    [InlineData("ja_JP.UTF-8", "text StartButtonText: スタート")]
    [InlineData("zh_CN.UTF-8", "text StartButtonText: 开始作战")]
    public void LanguageFollowsLang(string lang, string start)
    {
        var game = new GameProcess();
        // LANG picks the language of the start text, replacing the en_US value that GameProcess
        // sets.
        game.Env["LANG"] = lang;
        Assert.Contains(start, game.Run("wait 3;screen"));
    }
}
