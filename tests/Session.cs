using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the program as a first run does: nothing stored, ads finishing, the menu open.</summary>
public abstract class Session
{
    protected Session()
    {
        PlayerPrefs.DeleteAll();
        Advertisement.result = ShowResult.Finished;
        Time.timeScale = 1;
        Host.Boot();
    }

    /// <summary>Commands, as the example takes them on standard input.</summary>
    protected static void Run(params string[] commands)
    {
        foreach (var command in commands) Host.Run(command);
    }

    /// <summary>What the commands print beside the screen.</summary>
    protected static string Printed(params string[] commands)
    {
        var printed = new StringWriter();
        var standardOutput = Console.Out;
        Console.SetOut(printed);
        try { Run(commands); }
        finally { Console.SetOut(standardOutput); }
        return printed.ToString();
    }

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    protected static bool Shown(string name) => GameObject.Find(name) != null;
}
