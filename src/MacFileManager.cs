/*
 * Replaces a macOS .app bundle in a destination folder by writing a small bash script, running it
 * and reporting the outcome through a callback. ReplaceAppMac checks the source and creates the
 * destination folder. The script is then written under Application.persistentDataPath, made
 * executable with chmod, run through /bin/bash -c and deleted. Every path placed in a shell
 * command goes through QuoteForShell. The process is waited on, so the caller blocks until the
 * copy ends and the callback runs on that same thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public class MacFileManager
{
    /// <summary>
    /// The callback gets false if the source is missing or a shell step fails, and true only when
    /// the script exits 0 with nothing on standard error.
    /// </summary>
    public void ReplaceAppMac(string sourceAppPath, string destinationFolderPath, Action<bool> callback)
    {
        if (!ValidatePaths(sourceAppPath, destinationFolderPath, out string destinationAppPath))
        {
            callback?.Invoke(false);
            return;
        }

        // Create the script file path
        string scriptPath = CreateBatchScript(sourceAppPath, destinationFolderPath, destinationAppPath, "replace");

        // Execute the shell script
        ExecuteScript(scriptPath, callback);
    }


    // Validate source and destination paths
    private bool ValidatePaths(string sourceAppPath, string destinationFolderPath, out string destinationAppPath)
    {
        destinationAppPath = null;

        // A .app bundle is a directory, so Directory.Exists is the check for it.
        if (!Directory.Exists(sourceAppPath))
        {
            UnityEngine.Debug.LogError($"Source .app does not exist: {sourceAppPath}");
            return false;
        }

        if (!Directory.Exists(destinationFolderPath))
        {
            Directory.CreateDirectory(destinationFolderPath);
        }

        // The bundle keeps its name, e.g. source /tmp/dl/Game.app and folder /Apps give
        // /Apps/Game.app.
        destinationAppPath = Path.Combine(destinationFolderPath, Path.GetFileName(sourceAppPath));
        return true;
    }

    // Create a shell script for the specified operation (replace or remove)
    private string CreateBatchScript(string sourceAppPath, string destinationFolderPath, string destinationAppPath, string operation)
    {
        // The script name comes from the operation, e.g. replace gives replace_app.sh.
        string scriptPath = Path.Combine(Application.persistentDataPath, $"{operation}_app.sh");

        string quotedSource = QuoteForShell(sourceAppPath);
        string quotedDestination = QuoteForShell(destinationAppPath);

        using (StreamWriter writer = new StreamWriter(scriptPath))
        {
            writer.WriteLine("#!/bin/bash");
            // set -e stops the script at the first failing command, so its non-zero status reaches
            // the exit code check.
            writer.WriteLine("set -e");
            if (operation == "replace")
            {
                // The old bundle is deleted first because cp -R onto an existing directory copies
                // the source inside it instead of replacing it.
                writer.WriteLine($"if [ -d {quotedDestination} ]; then");
                writer.WriteLine($"    echo \"Deleting existing app directory...\";");
                writer.WriteLine($"    rm -rf {quotedDestination};");
                writer.WriteLine($"fi");
                writer.WriteLine($"echo \"Copying new .app file from \"{quotedSource}\" to \"{quotedDestination};");
                writer.WriteLine($"cp -R {quotedSource} {quotedDestination};");
            }
            else if (operation == "remove")
            {
                writer.WriteLine($"if [ -d {quotedDestination} ]; then");
                writer.WriteLine($"    echo \"Deleting existing app directory...\";");
                writer.WriteLine($"    rm -rf {quotedDestination};");
                writer.WriteLine($"else");
                writer.WriteLine($"    echo \"App does not exist at: \"{quotedDestination};");
                // Remove fails with exit 1 when there is nothing to delete.
                writer.WriteLine($"    exit 1;");
                writer.WriteLine($"fi");
            }
            writer.WriteLine("exit 0");
        }

        return scriptPath;

    }

    // Execute the shell script
    private void ExecuteScript(string scriptPath, Action<bool> callback)
    {
        // Quoted because the persistent data path on macOS contains a space, as in Application
        // Support.
        string escapedScriptPath = QuoteForShell(scriptPath);

        // Make the script executable
        if (!RunShellCommand($"chmod +x {escapedScriptPath}"))
        {
            callback?.Invoke(false);
            return;
        }

        // Execute the script
        bool success = RunShellCommand(escapedScriptPath);

        // Clean up the script file
        try
        {
            // The script is deleted whatever the outcome; a failed delete is only logged and does
            // not change the result.
            if (File.Exists(scriptPath))
            {
                File.Delete(scriptPath);
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"Failed to delete script: {ex.Message}");
        }

        callback?.Invoke(success);
    }

    private bool RunShellCommand(string command)
    {
        try
        {
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = "/bin/bash",
                Arguments = $"-c \"{command}\"",
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using (Process process = new Process())
            {
                process.StartInfo = startInfo;
                process.Start();
                // Standard error is read alongside, so neither pipe fills while the other is read.
                var errorRead = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                string error = errorRead.Result;
                process.WaitForExit();

                // Any standard error output counts as failure even with exit code 0; the script's
                // echo lines go to standard output, so they do not trigger this.
                if (!string.IsNullOrEmpty(error))
                {
                    UnityEngine.Debug.LogError($"Shell Error: {error}");
                    return false;
                }

                return process.ExitCode == 0;
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"Failed to execute shell command: {ex.Message}");
            return false;
        }
    }

    // Helper function to quote a path as a single shell word
    private string QuoteForShell(string path)
    {
        if (path == null)
        {
            // Null becomes an empty quoted word, so the command keeps its argument count.
            return "''";
        }
        // Each single quote becomes close-quote, escaped quote, reopen: it's becomes 'it'\''s'.
        return "'" + path.Replace("'", "'\\''") + "'";
    }
}
