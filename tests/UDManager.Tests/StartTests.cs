/*
 * Tests the start-up work of Settings. The settings file holds four lines: a header, the download
 * folder, the temp folder and the language. The tests cover defaults written on a first or
 * unreadable start, the language chosen from the culture, the browser script next to the program,
 * and the browser-integration registry entries written by the settings dialog.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace UDManager.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartWritesTheDefaultsAndTheNextReadsTheSettingsBack()
        {
            Files.Reset();

            // A first start writes the defaults: the downloads folder under the home folder, the
            // temp folder inside it, and English.
            Assert.Equal(new[] { "[UDManager Settings File]", Path.Combine(Files.Home, "UDManager Downloads"), Settings.strUserDir, "English" },
                File.ReadAllLines(Files.SettingsFile));
            Assert.Equal(Path.Combine(Files.Home, "UDManager Downloads", "Temp"), Settings.strUserDir);
            Assert.True(Directory.Exists(Settings.strUserDir));
            Assert.Equal("Status", Settings.GetStringResx("UDManager_clmStatus"));

            // Rewrites the file and reads it back through initializeVariables, as a later start
            // would. Deutsch switches the strings to German.
            File.WriteAllLines(Files.SettingsFile, new[] { "[UDManager Settings File]", "/tmp/dl", "/tmp/temp", "Deutsch" });
            Settings.initializeVariables();
            Assert.Equal("/tmp/dl", Settings.strDlFolder);
            Assert.Equal("/tmp/temp", Settings.strTempFolder);
            Assert.Equal("Hilfe", Settings.GetStringResx("UDManager_helpToolStripMenuItem"));
        }

        [Fact]
        public void WithoutASettingsFileTheCultureChoosesTheLanguage()
        {
            // The culture is restored in finally so that later tests on this thread keep theirs.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ro-RO");
                // The culture must be set first, because the assertions after Reset expect Romana,
                // which only ro-RO gives.
                Files.Reset();
                Assert.Equal("Romana", Settings.strLanguage);
                Assert.Equal("Ajutor", Settings.GetStringResx("UDManager_helpToolStripMenuItem"));

                // Any other culture, the invariant one too, gets English, and the next start
                // reads it back.
                foreach (CultureInfo other in new[] { new CultureInfo("fr-FR"), CultureInfo.InvariantCulture })
                {
                    Thread.CurrentThread.CurrentCulture = other;
                    Files.Reset();
                    // The second initializeVariables reads the file written by the first, so
                    // English has to survive that round trip.
                    Settings.initializeVariables();
                    Assert.Equal("English", Settings.strLanguage);
                    Assert.Equal("Help", Settings.GetStringResx("UDManager_helpToolStripMenuItem"));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AnUnreadableSettingsFileIsReplacedByTheDefaults()
        {
            Files.Reset();
            // The download folder line is empty and the other two lines are missing.
            File.WriteAllLines(Files.SettingsFile, new[] { "[UDManager Settings File]", "" });

            Settings.initializeVariables();

            // The broken file is rewritten whole, as four lines, and the defaults are used.
            Assert.Equal(4, File.ReadAllLines(Files.SettingsFile).Length);
            Assert.Equal("English", Settings.strLanguage);
            Assert.Equal(Path.Combine(Files.Home, "UDManager Downloads"), Settings.strDlFolder);
        }

        [Fact]
        public void TheBrowserScriptIsWrittenAndRewrittenWhenItDiffers()
        {
            Files.Reset();
            string script = Path.Combine(Application.StartupPath, "udmanager.htm");
            string written = File.ReadAllText(script);
            Assert.Contains("UDManager.exe", written);

            // A changed script is put back to exactly the earlier text by the next
            // initializeVariables.
            File.WriteAllText(script, "changed");
            Settings.initializeVariables();

            Assert.Equal(written, File.ReadAllText(script));
        }

        [Fact]
        public void TheBrowserCheckBoxWritesTheRegistryEntriesAndClearingRemovesThem()
        {
            Files.Reset();
            // The menu key's name ends in en.UDManager_mess4. The extension key is a fixed GUID
            // that is read under LocalMachine.
            string menuKey = @"Software\Microsoft\Internet Explorer\MenuExt\" + en.UDManager_mess4;
            string extensionKey = @"Software\Microsoft\Internet Explorer\Extensions\{AEF9B8DB-0DEF-4c0b-8209-661C9E82B8C3}";

            Ui.Answer(Ui.Click("Ok", form => Ui.Get<CheckBox>(form, "cckIEIntegration").Checked = true));
            new UdManager_settings().ShowDialog();
            // The menu entry's default value is the script path, with backslashes turned into
            // slashes before comparing.
            Assert.Equal(Path.Combine(Application.StartupPath, "udmanager.htm"), Registry.CurrentUser.OpenSubKey(menuKey).GetValue("").ToString().Replace('\\', '/'));
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(extensionKey).GetValue("Exec"));

            bool shownChecked = false;
            Ui.Answer(Ui.Click("Ok", form =>
            {
                shownChecked = Ui.Get<CheckBox>(form, "cckIEIntegration").Checked;
                Ui.Get<CheckBox>(form, "cckIEIntegration").Checked = false;
            }));
            new UdManager_settings().ShowDialog();
            // The box reflects the existing entries when the dialog opens, so the second dialog
            // shows it checked.
            Assert.True(shownChecked);
            Assert.Null(Registry.CurrentUser.OpenSubKey(menuKey));
            // Clearing the box removes both keys, not just their values.
            Assert.Null(Registry.LocalMachine.OpenSubKey(extensionKey));
        }
    }
}
