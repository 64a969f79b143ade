using System.Linq;
using System.Windows.Forms;
using TR3CFManager;
using Xunit;

namespace TR3CFManager.Tests
{
    /// <summary>The 拡張Cmd and 通信設定 menus and the action-mode buttons.</summary>
    public class ExtenCmdTests
    {
        [Fact]
        public void WrittenSettingIsReadBack()
        {
            FrmMain form = Screen.Start();
            form.WriteSetting(2, "01");
            Screen.Click(form, 3, 2);
            Screen.WaitFor(() => Screen.Log(form).Contains("ｱﾝﾁｺﾘｼﾞｮﾝﾓｰﾄﾞ: 01"));
            Screen.Click(form, 2, 1);
            // One ROM-version line is already logged by start-up, so a count of two shows that the
            // clicked command's reply arrived.
            Screen.WaitFor(() => Screen.Log(form).Split('\n').Count(l => l.Contains("ROMﾊﾞｰｼﾞｮﾝ")) == 2);
            form.Close();
        }

        [Fact]
        public void RestartBringsBackOnlyWhatSimpleConfStored()
        {
            FrmMain form = Screen.Start();
            // The second value, 02, lands in the RF tag mode slot. SimpleConfStore(true) stores
            // it; SimpleConfStore(false) leaves the later 03 and the direct 05 unstored.
            Assert.True(form.SimpleConfWrite(new[] { "00", "02", "00" }));
            form.SimpleConfStore(true);
            form.WriteSetting(1, "05");
            Assert.True(form.SimpleConfWrite(new[] { "00", "03", "00" }));
            form.SimpleConfStore(false);
            Screen.Click(form, 2, 0);
            Screen.Click(form, 3, 1);
            Screen.WaitFor(() => Screen.Log(form).Contains("EEPROM簡易設定: OKNoUpdate"));
            string log = Screen.Log(form);
            Assert.Contains("EEPROM簡易設定: OKUpdate", log);
            Assert.EndsWith("RFﾀｸﾞ動作ﾓｰﾄﾞ: 02", log.TrimEnd());
            form.Close();
        }

        [Fact]
        public void CarrierOffMakesTagCommandsFailUntilOn()
        {
            FrmMain form = Screen.Start(Screen.Tag1);
            Screen.Click(form, 2, 2, 0);
            Screen.Click(form, 1, 0);
            form.ReadSingleBlock("0");
            // Both the inventory and the read get status 2 while the carrier is off, which gives
            // two such lines.
            Screen.WaitFor(() => Screen.Log(form).Split('\n').Count(l => l.Contains("RF送信信号がOFFです")) == 2);
            Screen.Click(form, 2, 2, 1);
            Screen.Click(form, 1, 0);
            Screen.WaitFor(() => Screen.Rows(form).Length == 1);
            form.Close();
        }

        [Fact]
        public void ModeButtonsMakeTheReaderOrTheProgramReportTagsUnasked()
        {
            FrmMain form = Screen.Start(Screen.Tag1);
            TextBox mode = Screen.Find<TextBox>(form, "txt_mode");
            Screen.Find<Button>(form, "bt_SetActionMode_InvContinue").PerformClick();
            Assert.Equal("ｲﾝﾍﾞﾝﾄﾘﾓｰﾄﾞ", mode.Text);
            // The first field of a row counts how often that UID arrived, so "2|" means at least
            // two unasked inventory pushes.
            Screen.WaitFor(() => Screen.Rows(form).Length == 1 && Screen.Rows(form)[0].StartsWith("2|"));
            Screen.Find<Button>(form, "bt_SetActionMode_Cmd").PerformClick();
            Assert.Equal("ｺﾏﾝﾄﾞﾓｰﾄﾞ", mode.Text);
            // Pumping once first lets replies already in flight arrive, so only later growth would
            // break the equality.
            Screen.Pump(1);
            string[] rows = Screen.Rows(form);
            Screen.Pump(2);
            Assert.Equal(rows, Screen.Rows(form));

            form.WriteBytes("4", "RD");
            form.RDLOOPCmd("1", "1");
            Screen.Find<Button>(form, "bt_SetActionMode_RD").PerformClick();
            Assert.Equal("RDLOOPﾓｰﾄﾞ", mode.Text);
            // RDLOOPCmd("1","1") asks for one 4-byte block from block 1, which covers bytes 4 to
            // 7: "RD" written at byte 4 followed by two zero bytes.
            Screen.WaitFor(() => Screen.Rows(form).Contains("1|" + Screen.Tag1 + "|01: RD\0\0"));

            Screen.Find<Button>(form, "bt_SetActionMode_Auto").PerformClick();
            Assert.Equal("ｵｰﾄﾓｰﾄﾞ", mode.Text);
            Screen.WaitFor(() => Screen.Rows(form)[0].StartsWith("5|"));
            Screen.Find<Button>(form, "bt_SetActionMode_Cmd").PerformClick();
            Assert.Equal("ｺﾏﾝﾄﾞﾓｰﾄﾞ", mode.Text);
            Screen.Pump(1);
            rows = Screen.Rows(form);
            Screen.Pump(1);
            Assert.Equal(rows, Screen.Rows(form));
            form.Close();
        }
    }
}
