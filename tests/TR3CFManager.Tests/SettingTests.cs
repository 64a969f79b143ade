/*
 * Drives the settings side of FrmMain through Screen. Most tests build an ApplicationInfo, hand it
 * to ApplySettings, click menu 2 item 1, and then check the frames in the screen log, the values
 * kept across a restart, or the files in a log folder. One test checks ApplicationInfoDlg's
 * validation on its own. Each test begins with Screen.Start, which deletes the settings file, so
 * no test sees values another one saved.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TR3CFManager;
using TR3SDNET2008Lib;
using Xunit;

namespace TR3CFManager.Tests
{
    /// <summary>The 各種設定 tab: interface settings, serial speed, application settings and the log file.</summary>
    public class SettingTests
    {
        [Fact]
        public void RWIDTakesEffectAtOnceAndAfterARestart()
        {
            FrmMain form = Screen.Start();
            ApplicationInfo info = new ApplicationInfo();
            info.SendRWID = APL_SendRWID.Enable;
            info.RWID = 0x05;
            form.ApplySettings(info);
            Screen.Click(form, 2, 1);
            Screen.WaitFor(() => Screen.Log(form).Contains("送信: 02 05 01 00 03 0B 0D"));
            form.Close();
            // Restart leaves the settings file in place, so the same frame appearing again has to
            // come from the RWID loaded at start, with no second ApplySettings call.
            form = Screen.Restart();
            Assert.Contains("送信: 02 05 01 00 03 0B 0D", Screen.Log(form));
            form.Close();
        }

        [Fact]
        public void ChoosingASpeedSendsSetBaudRate()
        {
            FrmMain form = Screen.Start();
            // Checked before the change, so the later wait proves that selecting index 1 caused
            // the send rather than startup.
            Assert.DoesNotContain("送信: 02 00 23", Screen.Log(form));
            Screen.Find<ComboBox>(form, "cmb_SerialSpd").SelectedIndex = 1;
            Screen.WaitFor(() => Screen.Log(form).Contains("送信: 02 00 23 01 01 03 2A 0D"));
            // Waiting for the reply frame as well makes the test cover the round trip, not just
            // the send.
            Screen.WaitFor(() => Screen.Log(form).Contains("受信: 02 00 23 01 00 03 29 0D"));
            form.Close();
        }

        [Fact]
        public void ApplicationInfoDlgKeepsAnEnabledLogWithNoFolderOpen()
        {
            // Built directly rather than through FrmMain, so only the dialog's own checks on OK
            // are exercised.
            ApplicationInfoDlg dlg = new ApplicationInfoDlg(new TR3RWController(), APL_RWType.FixationOrModule, 135, TR3_RWSerise.TRF7960);
            ApplicationInfo info = new ApplicationInfo();
            info.ActiveLog = APL_ActiveLog.Enable;
            info.LogFolder = "";
            dlg.ctrlDATA = info;
            dlg.Show();
            Button ok = Screen.Find<Button>(dlg, "bt_OK");
            // With logging enabled and an empty folder, OK must raise a message box captioned
            // 不正な入力値 and leave DialogResult at None, which keeps the dialog open.
            Assert.Equal("不正な入力値", Screen.Dismiss(() => ok.PerformClick()));
            Assert.Equal(DialogResult.None, dlg.DialogResult);
            // Once a folder is given, the same click passes and writes the values back into
            // ctrlDATA.
            Screen.Find<TextBox>(dlg, "txt_LogFolder").Text = "/tmp";
            ok.PerformClick();
            Assert.Equal(DialogResult.OK, dlg.DialogResult);
            Assert.Equal("/tmp", dlg.ctrlDATA.LogFolder);
            Assert.Equal(APL_ActiveLog.Enable, dlg.ctrlDATA.ActiveLog);
            dlg.Close();
        }

        [Fact]
        public void LogFileIsWrittenOnlyWhileEnabled()
        {
            // A fresh GUID-named folder, so the check for exactly one file sees only what this run
            // wrote.
            string folder = Path.Combine(Path.GetTempPath(), "tr3log_" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            FrmMain form = Screen.Start();
            ApplicationInfo info = new ApplicationInfo();
            info.ActiveLog = APL_ActiveLog.Enable;
            info.LogFolder = folder;
            form.ApplySettings(info);
            Screen.Click(form, 2, 1);
            // Waits for the file to exist and for its text to hold the ROM version line, since the
            // write may land after the click returns.
            Screen.WaitFor(() => Directory.GetFiles(folder).Length == 1 && File.ReadAllText(Directory.GetFiles(folder)[0]).Contains("ROMﾊﾞｰｼﾞｮﾝ: 135"));
            string file = Directory.GetFiles(folder)[0];
            // The file name must end in TR3CFManager_, eight digits, then .log.
            Assert.Matches(@"TR3CFManager_\d{8}\.log$", file);
            info.ActiveLog = APL_ActiveLog.Disable;
            Screen.Click(form, 2, 1);
            string text = File.ReadAllText(file);
            // Three ROM version lines are expected in the screen log: one from start and one per
            // click. Waiting for the third ensures the second click was handled before the file is
            // compared.
            Screen.WaitFor(() => Screen.Log(form).Split('\n').Count(l => l.Contains("ROMﾊﾞｰｼﾞｮﾝ")) == 3);
            // An unchanged file shows that the second click's output reached the screen but not
            // the log file.
            Assert.Equal(text, File.ReadAllText(file));
            form.Close();
        }
    }
}
