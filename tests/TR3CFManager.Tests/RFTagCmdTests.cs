using System.Linq;
using TR3CFManager;
using Xunit;

namespace TR3CFManager.Tests
{
    /// <summary>The 通信Cmd menu, through the methods that its items run after their dialogs.</summary>
    public class RFTagCmdTests
    {
        /// <summary>
        /// Tag1 and Tag2 each give one row with a count of 1.
        /// </summary>
        private static FrmMain StartWithInventory()
        {
            FrmMain form = Screen.Start(Screen.Tag1, Screen.Tag2);
            Screen.Click(form, 1, 0);
            Screen.WaitFor(() => Screen.Rows(form).Length == 2);
            return form;
        }

        [Fact]
        public void WriteSingleBlockThenReadSingleBlockReachOnlyTheChosenTag()
        {
            FrmMain form = StartWithInventory();
            Screen.Find<System.Windows.Forms.ListBox>(form, "listb_Data").SelectedIndex = 0;
            // Row 0 is Tag1, so only Tag1's bytes 4 to 7 (block 1 at 4 bytes per block) become
            // "ABCD".
            form.WriteSingleBlock("1", "ABCD");
            form.ReadSingleBlock("1");
            Screen.WaitFor(() => Screen.Rows(form).Contains("1|" + Screen.Tag1 + "|01: ABCD"));
            Screen.Find<System.Windows.Forms.ListBox>(form, "listb_DataCount").SelectedIndex = 1;
            form.ReadSingleBlock("1");
            // Tag2 was never written, so its block 1 reads back as four zero bytes.
            Screen.WaitFor(() => Screen.Rows(form).Contains("1|" + Screen.Tag2 + "|01: \0\0\0\0"));
            form.Close();
        }

        [Fact]
        public void BytesMultipleBlocksAndSimpleWrite()
        {
            FrmMain form = StartWithInventory();
            // SimpleWrite writes to every ready tag in file order, so Tag2's reply is the last
            // one.
            form.SimpleWrite("0", "WXYZ");
            Screen.WaitFor(() => Screen.Log(form).Contains("書込み UID: " + Screen.Tag2));
            // With no row selected this goes to Tag1, the first ready tag, and puts "Q" at byte 5.
            form.WriteBytes("5", "Q");
            form.ReadBytes("4", "2");
            form.ReadMultiBlock("0", "2");
            Screen.WaitFor(() => Screen.Rows(form).Length == 5);
            // Replies to ReadBytes and ReadMultipleBlocks carry no UID, so the UID field stays
            // empty. Bytes 4 and 5 give "\0Q". Blocks 0 and 1 come back as two rows, "WXYZ" and
            // "\0Q\0\0".
            Assert.Equal(new[] { "1||04: \0Q", "1||00: WXYZ", "1||01: \0Q\0\0" }, Screen.Rows(form).Skip(2));
            Screen.Click(form, 1, 6);
            Screen.WaitFor(() => Screen.Log(form).Contains("UID: " + Screen.Tag1 + " DSFID: 00 AFI: 00 ﾌﾞﾛｯｸ数: 64 ﾌﾞﾛｯｸｻｲｽﾞ: 4 ICﾘﾌｧﾚﾝｽ: 01"));
            form.Close();
        }

        [Fact]
        public void StayQuietDropsTheChosenTagUntilResetToReady()
        {
            FrmMain form = StartWithInventory();
            // With no row selected, a message box appears instead of a quieted tag; Dismiss
            // returns its caption.
            Assert.Equal("StayQuiet", Screen.Dismiss(() => Screen.Click(form, 1, 1)));
            Screen.Find<System.Windows.Forms.ListBox>(form, "listb_Data").SelectedIndex = 0;
            Screen.Click(form, 1, 1);
            Screen.Click(form, 1, 0);
            // Only Tag2 answers now, so its row (index 1) reaches 2 while Tag1's row stays at 1.
            Screen.WaitFor(() => Screen.Rows(form)[1].StartsWith("2|"));
            Assert.StartsWith("1|", Screen.Rows(form)[0]);
            Screen.Click(form, 1, 5);
            Screen.Click(form, 1, 0);
            Screen.WaitFor(() => Screen.Rows(form)[0].StartsWith("2|"));
            form.Close();
        }

        [Fact]
        public void Inventory2GivesTheCountInBothOrders()
        {
            FrmMain form = Screen.Start(Screen.Tag1, Screen.Tag2);
            // Without the UID-list flag the reply holds only the count, so no rows appear.
            Screen.Click(form, 1, 7, 0);
            Screen.WaitFor(() => Screen.Log(form).Contains("RFﾀｸﾞ枚数: 2"));
            Assert.Empty(Screen.Rows(form));
            ApplicationInfo info = new ApplicationInfo();
            info.Inventory2RespSeq = APL_Inventory2RespSeq.UID_Count;
            form.ApplySettings(info);
            // Clearing the log makes sure the count found next comes from the second request,
            // which puts the UIDs before the count.
            Screen.Find<System.Windows.Forms.TextBox>(form, "txt_Log").Clear();
            Screen.Click(form, 1, 7, 1);
            Screen.WaitFor(() => Screen.Rows(form).Length == 2);
            Assert.Contains("RFﾀｸﾞ枚数: 2", Screen.Log(form));
            form.Close();
        }

        [Fact]
        public void ExecContinueRepeatsTheLastCommandUntilUnchecked()
        {
            FrmMain form = StartWithInventory();
            Screen.Click(form, 1, 12);
            Assert.True(form.Menu.MenuItems[1].MenuItems[12].Checked);
            // The repeated inventory raises Tag1's count from 1 to 4.
            Screen.WaitFor(() => Screen.Rows(form)[0].StartsWith("4|"));
            Screen.Click(form, 1, 12);
            string[] rows = Screen.Rows(form);
            Screen.Pump(1);
            Assert.Equal(rows, Screen.Rows(form));
            form.Close();
        }

        [Fact]
        public void DirectInputSendsTheTypedCommand()
        {
            FrmMain form = Screen.Start();
            form.DirectInput("01", "");
            form.DirectInput("7F", "0102");
            // The address is 00 and the checksum is the low byte of 02+00+7F+02+01+02+03 = 0x89.
            Screen.WaitFor(() => Screen.Log(form).Contains("送信: 02 00 7F 02 01 02 03 89 0D"));
            Screen.WaitFor(() => Screen.Log(form).Contains("ﾊﾟﾗﾒｰﾀｴﾗｰ"));
            Assert.Equal(2, Screen.Log(form).Split('\n').Count(l => l.Contains("ROMﾊﾞｰｼﾞｮﾝ")));
            form.Close();
        }

        [Fact]
        public void ReadsFailWithNoTagOrBadHex()
        {
            FrmMain form = Screen.Start();
            form.ReadSingleBlock("1");
            // With no tag in the field, the unaddressed read finds no target and gets status 1.
            Screen.WaitFor(() => Screen.Log(form).Contains("RFﾀｸﾞが応答しません"));
            string log = Screen.Log(form);
            Assert.Equal("不正な入力値", Screen.Dismiss(() => form.WriteBytes("5G", "")));
            // "5G" is not hex, so the dialog stops the command before anything is sent and the log
            // stays unchanged.
            Assert.Equal(log, Screen.Log(form));
            form.Close();
        }
    }
}
