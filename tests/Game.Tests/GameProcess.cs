using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the built start as its own process, feeding console commands and reading what it prints.</summary>
public sealed class GameProcess
{
    public string DataDir { get; } = Directory.CreateTempSubdirectory("game-").FullName;
    public Dictionary<string, string> Env { get; } = new Dictionary<string, string>();

    Process live;

    public string Run(string commands, params string[] args)
    {
        using var process = Start(args);
        var error = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(commands.Replace(";", "\n") + "\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(120000), "the game did not quit");
        return output + error.Result;
    }

    /// <summary>Plays interactively: sends commands and returns what they print (read up to an unknown command's error).</summary>
    public string Send(string commands)
    {
        live ??= Start();
        live.StandardInput.Write(commands.Replace(";", "\n") + "\nend\n");
        var output = new System.Text.StringBuilder();
        for (string line; (line = live.StandardOutput.ReadLine()) != null && line != "error: unknown command end";)
        {
            output.Append(line).Append('\n');
        }
        Played += output;
        return output.ToString();
    }

    /// <summary>All that the interactive game has printed so far.</summary>
    public string Played { get; private set; } = "";

    Process Start(params string[] args)
    {
        var info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Game.dll"));
        foreach (var arg in args)
        {
            info.ArgumentList.Add(arg);
        }
        info.Environment["GAME_DATA_DIR"] = DataDir;
        info.Environment["LANG"] = "en_US.UTF-8";
        info.Environment.Remove("REMOTE_CONFIG_FILE");
        foreach (var pair in Env)
        {
            info.Environment[pair.Key] = pair.Value;
        }
        return Process.Start(info);
    }

    /// <summary>Writes a remote config file that the next runs fetch.</summary>
    public void RemoteConfig(string json)
    {
        string path = Path.Combine(DataDir, "remote.json");
        File.WriteAllText(path, json);
        Env["REMOTE_CONFIG_FILE"] = path;
    }
}
