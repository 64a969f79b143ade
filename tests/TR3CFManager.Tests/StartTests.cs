/*
 * Screen starts FrmMain with a tags file made for the test, pumps the WinForms message loop, and
 * reads the log box, the three result lists and the menus by name and index. Start and Restart
 * point the TR3_TAGS environment variable at a new file before each form is created. The tests use
 * WaitFor to poll for text that arrives asynchronously. StartTests checks startup output,
 * inventory listing and counting, the no-tag message, and that the settings file is written.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TR3CFManager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TR3CFManager.Tests
{
    /// <summary>
    /// Starts FrmMain with the stand-in reader and a tags file of its own, and reads its screen.
    /// </summary>
    public static class Screen
    {
        public const string Tag1 = "E007000012345678";
        public const string Tag2 = "E004010087654321";

        /// <summary>
        /// Sits next to FrmMain's assembly; Start deletes it, and the startup test expects it to
        /// reappear.
        /// </summary>
        public static readonly string Settings = Path.Combine(Path.GetDirectoryName(typeof(FrmMain).Assembly.Location), "TR3CFManager.xml");

        /// <summary>Starts the program afresh, with no settings file, and these tags in the field.</summary>
        public static FrmMain Start(params string[] uids)
        {
            // File.Delete does not throw when the file is missing, so this also works on a first
            // run.
            File.Delete(Settings);
            return Restart(uids);
        }

        public static FrmMain Restart(params string[] uids)
        {
            // Each start gets its own file with one UID per line; an empty uids array gives an
            // empty file, which the tests treat as no tag answering.
            string tags = Path.Combine(Path.GetTempPath(), "tr3tags_" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(tags, uids);
            // Set before the form is created, so the value is in place when the form starts.
            Environment.SetEnvironmentVariable("TR3_TAGS", tags);
            FrmMain form = new FrmMain();
            form.Show();
            // Startup counts as finished once the log shows ﾘｰﾀﾞﾗｲﾀ動作ﾓｰﾄﾞ; callers read the ROM
            // version and mode only after this.
            WaitFor(() => Log(form).Contains("ﾘｰﾀﾞﾗｲﾀ動作ﾓｰﾄﾞ"));
            return form;
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            // Searches child controls recursively and takes the first match; indexing throws if no
            // control has that name.
            return (T)form.Controls.Find(name, true)[0];
        }

        public static string Log(Form form)
        {
            // Pumps pending messages first, so text set by UI-thread handlers is current when
            // read.
            Application.DoEvents();
            return Find<TextBox>(form, "txt_Log").Text;
        }

        /// <summary>The rows of 受信ﾃﾞｰﾀ一覧 as "count|uid|data".</summary>
        public static string[] Rows(Form form)
        {
            Application.DoEvents();
            ListBox count = Find<ListBox>(form, "listb_DataCount"), data = Find<ListBox>(form, "listb_Data"), uid = Find<ListBox>(form, "listb_UID");
            // Rows are joined by index across the three lists and counted by the UID list; for
            // example, a tag read twice gives "2|E007000012345678|E007000012345678".
            return Enumerable.Range(0, uid.Items.Count).Select(i => count.Items[i] + "|" + uid.Items[i] + "|" + data.Items[i]).ToArray();
        }

        public static void Click(FrmMain form, int menu, params int[] items)
        {
            // menu picks the top-level item and items is the path down the submenus; Click(form,
            // 2, 1) clicks MenuItems[2].MenuItems[1].
            MenuItem item = form.Menu.MenuItems[menu];
            foreach (int i in items)
            {
                item = item.MenuItems[i];
            }
            item.PerformClick();
        }

        public static void WaitFor(Func<bool> condition, int seconds = 5)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // Polls every 20 ms and pumps messages between checks, until the condition holds or
            // the deadline (default 5 seconds) passes.
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // The condition is checked once more, so a success right at the deadline passes and a
            // timeout fails the test.
            Assert.True(condition());
        }

        public static void Pump(int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Runs an action that shows a message box, closes the box and returns its caption.</summary>
        public static string Dismiss(Action action)
        {
            string text = null;
            // A WinForms timer ticks on the UI thread, and the message box's modal loop keeps
            // pumping messages while the action blocks.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // Each tick closes any modal open form and keeps its caption. If none appears,
                    // text stays null and the timer is disposed once the action returns.
                    if (open.Modal)
                    {
                        text = open.Text;
                        open.Close();
                        timer.Stop();
                    }
                }
            };
            timer.Start();
            action();
            timer.Dispose();
            return text;
        }
    }

    public class StartTests
    {
        [Fact]
        public void StartShowsRomVersionAndModeAndClosingSavesSettings()
        {
            FrmMain form = Screen.Start();
            Assert.Contains("ROMﾊﾞｰｼﾞｮﾝ: 135 TRF7960", Screen.Log(form));
            Assert.Equal("ｺﾏﾝﾄﾞﾓｰﾄﾞ", Screen.Find<TextBox>(form, "txt_mode").Text);
            // Clicking menu 0 item 0 is expected to write the settings file that Start deleted.
            Screen.Click(form, 0, 0);
            Assert.True(File.Exists(Screen.Settings));
        }

        [Fact]
        public void InventoryListsEachTagOnceAndCountsItAgain()
        {
            FrmMain form = Screen.Start(Screen.Tag1, Screen.Tag2);
            Screen.Click(form, 1, 0);
            Screen.WaitFor(() => Screen.Rows(form).Length == 2);
            // Each tag is listed once with count 1, and its data column holds the same value as
            // its UID.
            Assert.Equal(new[] { "1|" + Screen.Tag1 + "|" + Screen.Tag1, "1|" + Screen.Tag2 + "|" + Screen.Tag2 }, Screen.Rows(form));
            Assert.Contains("送信: 02 00 10 00 03 15 0D", Screen.Log(form));
            // A second inventory of the same tags raises the counts instead of adding rows, so the
            // wait checks that every row starts with "2|".
            Screen.Click(form, 1, 0);
            Screen.WaitFor(() => Screen.Rows(form).All(r => r.StartsWith("2|")));
            form.Close();
        }

        [Fact]
        public void InventoryWithNoTagSaysNoTagAnswered()
        {
            FrmMain form = Screen.Start();
            Screen.Click(form, 1, 0);
            // With an empty tags file, the log must show RFﾀｸﾞが応答しません and the result list must
            // stay empty.
            Screen.WaitFor(() => Screen.Log(form).Contains("RFﾀｸﾞが応答しません"));
            Assert.Empty(Screen.Rows(form));
            form.Close();
        }
    }
}
