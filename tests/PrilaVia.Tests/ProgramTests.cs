/*
 * Tests how the program toggles two context-menu handler keys under the classes root. Each test
 * sets up the keys with Arrange, runs the entry point through Run and then checks two things: the
 * message boxes that were shown, and which keys hold the handler value afterwards (read with
 * Read). All tests share one registry, so each test must call Arrange first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace PrilaVia.Tests
{
    public class ProgramTests
    {
        const string FilePath = "*\\shellex\\ContextMenuHandlers\\WRShellExt";
        const string FolderPath = "Folder\\ShellEx\\ContextMenuHandlers\\WRShellExt";
        const string Guid = "{69D72956-317C-44bd-B369-8E44D4EF9802}";

        /// <summary>
        /// This runs once before any test touches the registry. It points Mono's registry at a new
        /// random temp directory, so the tests start empty and leave any existing registry alone.
        /// </summary>
        static ProgramTests()
        {
            string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        }

        static void Arrange(bool file, bool folder)
        {
            // Each key is deleted first, with false so that a missing key is not an error. It is
            // recreated with the handler value as its default value only when requested.
            foreach (var (path, present) in new[] { (FilePath, file), (FolderPath, folder) })
            {
                Registry.ClassesRoot.DeleteSubKeyTree(path, false);
                if (present)
                    using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(path))
                        key.SetValue(String.Empty, Guid);
            }
        }

        static string Read(string path)
        {
            // This returns null both when the key is missing and when it has no default value.
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(path))
                return (string)key?.GetValue(String.Empty);
        }

        // Runs the program as its command line does, closing each message box it shows; returns their texts.
        static List<string> Run(params string[] args)
        {
            var shown = new List<string>();
            using (var timer = new Timer { Interval = 100 })
            {
                // A modal message box keeps pumping messages on this thread, so the timer still
                // fires while the entry point is blocked. It reads each open form's non-public
                // text field before closing the form.
                timer.Tick += (sender, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                    {
                        shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                // The entry point runs synchronously, and the timer is disposed only after it
                // returns.
                Assembly.Load("PrilaVia").EntryPoint.Invoke(null, new object[] { args });
            }
            return shown;
        }

        [Theory]
        [InlineData(false, false, true, "Belnetia file and folder context menu replaced.")]
        [InlineData(false, true, true, "Belnetia file context menu replaced.")]
        [InlineData(true, false, true, "Belnetia folder context menu replaced.")]
        [InlineData(true, true, false, "Belnetia file and folder context menu deleted.")]
        public void ToggleAddsWhatIsMissingOrDeletesBoth(bool file, bool folder, bool present, string message)
        {
            Arrange(file, folder);

            // With no arguments the program toggles. For example, file present and folder absent
            // adds only the folder key and shows one message, and both keys then hold the value.
            Assert.Equal(new[] { message }, Run());
            Assert.Equal(present ? Guid : null, Read(FilePath));
            Assert.Equal(present ? Guid : null, Read(FolderPath));
        }

        [Fact]
        public void EnableAddsTheMissingKeyAndKeepsTheOther()
        {
            Arrange(false, true);

            // With /on the missing key is added without showing any message.
            Assert.Empty(Run("/on"));
            Assert.Equal(Guid, Read(FilePath));
            Assert.Equal(Guid, Read(FolderPath));
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void DisableDeletesTheKeysThatAreThere(bool file, bool folder)
        {
            Arrange(file, folder);

            Assert.Empty(Run("/off"));
            Assert.Null(Read(FilePath));
            Assert.Null(Read(FolderPath));
        }

        [Theory]
        [InlineData("/foo")]
        [InlineData("/on", "/off")]
        public void OtherArgumentsChangeNothing(params string[] args)
        {
            Arrange(true, false);

            // An unknown switch, or two arguments, shows nothing and leaves the keys as arranged.
            Assert.Empty(Run(args));
            Assert.Equal(Guid, Read(FilePath));
            Assert.Null(Read(FolderPath));
        }
    }
}
