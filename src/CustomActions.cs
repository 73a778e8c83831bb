/*
 * Windows Installer custom actions that append a snapshot of one installer component registry
 * key's values to a text file on the desktop. Both entry points share one writer and differ only
 * in the label they pass. Any error is swallowed, so logging never fails the install.
 */
namespace HandleRegistry {
    using System;
    using System.Linq;
    using System.IO;
    using Microsoft.Deployment.WindowsInstaller;
    using Microsoft.Win32;

    public class CustomActions {
        [CustomAction]
        public static ActionResult WriteSharedCountLogBeforeRemoveExistingProducts(Session session) {
            return WriteSharedInfoLog("BeforeRemoveExistingProducts");
        }

        [CustomAction]
        public static ActionResult WriteSharedCountLogAfterRemoveExistingProducts(Session session) {
            return WriteSharedInfoLog("AfterRemoveExistingProducts");
        }

        private static ActionResult WriteSharedInfoLog(string callerSource) {
            // Opened through the 64-bit registry view so a 32-bit process reads the same key
            // rather than a redirected copy.
            const string path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Components\E125D8B41FE77F0479CA2E929003DF4B";

            try {
                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var key = hklm.OpenSubKey(path))
                using (var sw = new StreamWriter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "SharedInfoLog.txt"), true)) {
                    sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sw.WriteLine($"CallerSource={callerSource}");

                    if (key != null) {
                        // Pairs each value name with its zero-based position, giving lines such as
                        // "[0] name, data".
                        foreach (var item in key.GetValueNames().Select((v, i) => new { v, i })) {
                            sw.WriteLine($"[{item.i}] {item.v}, {key.GetValue(item.v)}");
                        }
                    } else {
                        // A missing key is recorded rather than skipped, so its absence shows in
                        // the log.
                        sw.WriteLine("Target component key does not exist.");
                    }

                    sw.WriteLine();
                }
            } catch {
                // Ignore.
            }

            // Success is returned even when opening the key or writing failed.
            return ActionResult.Success;
        }
    }
}
