/*
 * Reports whether the OS is in dark mode by running the macOS defaults command through bash and
 * checking its output. The outer IsDarkMode calls the macOS check on every platform. Any exception
 * from starting the process or reading its output is logged and treated as light mode.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;

public static class SystemAppearance
{
    public static bool IsDarkMode()
    {
        return MacOSAppearance.IsDarkMode();
    }

    public static class MacOSAppearance
    {
        public static bool IsDarkMode()
        {
            try
            {
                // Command to read the AppleInterfaceStyle preference
                string command = "defaults read -g AppleInterfaceStyle";

                // Start the process
                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.FileName = "/bin/bash";
                // bash -c runs the whole command string. Only standard output is captured, so any
                // output other than Dark, including empty output, gives false below.
                processInfo.Arguments = "-c \"" + command + "\"";
                processInfo.RedirectStandardOutput = true;
                processInfo.UseShellExecute = false;
                processInfo.CreateNoWindow = true;

                using (Process process = Process.Start(processInfo))
                {
                    using (StreamReader reader = process.StandardOutput)
                    {
                        // ReadToEnd blocks until the process closes its output, so the calling
                        // thread waits for the command to finish.
                        string result = reader.ReadToEnd().Trim();

                        // If the result is "Dark", Dark Mode is enabled
                        if (result.Equals("Dark", System.StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError("Error detecting Dark Mode: " + ex.Message);
                return false;
            }
        }
    }
}
