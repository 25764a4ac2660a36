/*
 * Relaunches the game through an external restarter executable in streaming assets. restart takes
 * the current process arguments and drops the ones listed in excludedArguments through
 * filterCommandLineArguments. It then adds the caller's extra arguments and quotes each one with
 * appendArgument to rebuild a single command line. That line is UTF-8 encoded as Base64 and
 * passed, with the current process id, to the restarter, which is started with administrator
 * rights. The application then quits.
 */
using UnityEngine;
using RENMETIX;
using System.Text;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;

public static class Restarter
{
    /// <summary>
    /// Maps an argument name to whether its value is the next token. True drops the name and the
    /// argument after it. False drops only the argument itself, including the name=value form.
    /// </summary>
    static readonly Dictionary<string, bool> excludedArguments = new Dictionary<string, bool>()
    {
        { "+connect_lobby", true },
        { "+connect", true },
        { "+password", true },
        { "--continuelastsave", false },
        { "-connect_to", false },
        { "connect_to", false },
        { "-savefile", false },
        { "savefile", false },
        { "-worldgentest", false },
        { "worldgentest", false },
        { "-quickstartdbg", false },
        { "quickstartdbg", false },
        { "-is_host", false },
        { "is_host", false },
    };

    public static void restart(params string[] commandLineArguments)
    {
        // Index 0 is the executable path, so only the real arguments are filtered.
        var executableArguments = filterCommandLineArguments(Environment.GetCommandLineArgs()[1..]);
        var restarterPath = Path.Combine(Application.streamingAssetsPath, "FoundryRestarter", "FoundryRestarter.exe");
        if (!File.Exists(restarterPath))
        {
            Dbg.LogError($"{restarterPath} does not exist!");
            return;
        }
        var process = Process.GetCurrentProcess();
        if (process == null)
        {
            Dbg.LogError("Failed to get current process!");
            return;
        }
        var processId = process.Id;

        var path = Environment.GetCommandLineArgs()[0];
        var commandLineSb = new StringBuilder();
        commandLineSb.Append(path);
        foreach (var arg in executableArguments)
        {
            appendArgument(commandLineSb, arg);
        }
        foreach (var argument in commandLineArguments)
        {
            appendArgument(commandLineSb, argument);
        }
        var commandLine = commandLineSb.ToString();
        // Base64 keeps spaces and quotes inside one argument for the restarter.
        var arguments = Convert.ToBase64String(Encoding.UTF8.GetBytes(commandLine));
        Dbg.Log($"Restarting with command line \"{commandLine}\".");
        StartExternalProcess.Start($"{restarterPath} {processId} {arguments}", Directory.GetCurrentDirectory(), runAsAdministrator: true);
        Application.Quit();
    }

    static void appendArgument(StringBuilder sb, string argument)
    {
        sb.Append(' ');
        // A non-empty argument with no whitespace or double quote is copied unchanged. Anything
        // else is wrapped in quotes, so an empty argument becomes "".
        if (argument.Length != 0 && !Regex.IsMatch(argument, @"[\s\""]"))
        {
            sb.Append(argument);
        }
        else
        {
            sb.Append('"');
            var index = 0;
            while (index < argument.Length)
            {
                var c = argument[index++];
                // Backslashes matter only before a quote. A run before an embedded quote is
                // doubled, plus one more to escape the quote. A trailing run is doubled so the
                // closing quote still acts as a delimiter. Other runs are copied as is. For
                // example, a\"b becomes "a\\\"b".
                if (c == '\\')
                {
                    int backslashCount = 1;
                    while (index < argument.Length && argument[index] == '\\')
                    {
                        index++;
                        backslashCount++;
                    }

                    if (index == argument.Length)
                        sb.Append('\\', backslashCount * 2);
                    else if (argument[index] == '"')
                    {
                        sb.Append('\\', (backslashCount * 2) + 1);
                        sb.Append('"');
                        index++;
                    }
                    else
                        sb.Append('\\', backslashCount);
                }
                else if (c == '"')
                {
                    sb.Append('\\');
                    sb.Append('"');
                }
                else
                    sb.Append(c);
            }
            sb.Append('"');
        }
    }

    public static string[] filterCommandLineArguments(string[] commandLineArguments)
    {
        var filteredArguments = new List<string>();
        for (var i = 0; i < commandLineArguments.Length; i++)
        {
            var argument = commandLineArguments[i];
            // The lookup key is the text before the first '=', so -savefile=x matches the
            // -savefile entry.
            var key = argument;
            var equalsIndex = argument.IndexOf('=');
            if (equalsIndex >= 0)
            {
                key = argument.Substring(startIndex: 0, length: equalsIndex);
            }

            if (!excludedArguments.TryGetValue(key, out var isPair))
            {
                filteredArguments.Add(argument);
            }
            else if (isPair)
            {
                // Skips the following argument too, so +connect 1234 removes both tokens.
                i++;
            }
            // else nothing to do
        }

        return filteredArguments.ToArray();
    }
}
