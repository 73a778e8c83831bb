/*
 * Runs the custom actions against a real component key under HKLM and a log file on the desktop,
 * so the tests need write access to both. xUnit builds a new instance for each test, so the
 * constructor resets both before every test.
 */
namespace HandleRegistry.Tests {
    using System;
    using System.IO;
    using Microsoft.Deployment.WindowsInstaller;
    using Microsoft.Win32;
    using Xunit;

    public class CustomActionsTests {
        const string KeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Components\E125D8B41FE77F0479CA2E929003DF4B";
        static readonly string Desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        static readonly string LogPath = Path.Combine(Desktop, "SharedInfoLog.txt");

        /// <summary>
        /// Recreates the desktop folder that one test deletes, removes any old log, and restores
        /// the key that another test deletes.
        /// </summary>
        public CustomActionsTests() {
            Directory.CreateDirectory(Desktop);
            File.Delete(LogPath);
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath)) {
                key.SetValue("P1", @"C:\1");
                key.SetValue("P2", @"C:\2");
            }
        }

        /// <summary>
        /// The backreferences tie each code to its own path, and the lookahead makes the two codes
        /// differ, so either order passes.
        /// </summary>
        [Fact]
        public void BeforeRemoveExistingProductsLogsEachSharingProduct() {
            CustomActions.WriteSharedCountLogBeforeRemoveExistingProducts(null);

            // Each code with its own path, in the registry's order.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\nCallerSource=BeforeRemoveExistingProducts\n\[0] P(\d), C:\\\1\n\[1] P(?!\1)(\d), C:\\\2\n\n$", File.ReadAllText(LogPath));
        }

        [Fact]
        public void AfterRemoveExistingProductsAppendsItsOwnEntry() {
            // Existing content shows that the action appends rather than overwrites.
            File.WriteAllText(LogPath, "earlier\n");

            CustomActions.WriteSharedCountLogAfterRemoveExistingProducts(null);

            Assert.Matches("^earlier\n.+\nCallerSource=AfterRemoveExistingProducts\n", File.ReadAllText(LogPath));
        }

        [Fact]
        public void MissingComponentKeyIsLogged() {
            Registry.LocalMachine.DeleteSubKeyTree(KeyPath);

            CustomActions.WriteSharedCountLogBeforeRemoveExistingProducts(null);

            Assert.Contains("\nTarget component key does not exist.\n", File.ReadAllText(LogPath));
        }

        [Fact]
        public void UnwritableLogStillSucceeds() {
            // Without the folder the log cannot be written, yet the action must still report
            // Success.
            Directory.Delete(Desktop, true);

            Assert.Equal(ActionResult.Success, CustomActions.WriteSharedCountLogAfterRemoveExistingProducts(null));
        }
    }
}
