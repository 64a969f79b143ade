/*
 * Builds a form in code with one label and one text box per entry of labels, each box filled in
 * from the value at the same index, and returns the edited strings through Values. Both buttons
 * carry a DialogResult, so ShowDialog closes with OK or Cancel without click handlers, and Enter
 * and Esc press them through AcceptButton and CancelButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TR3CFManager
{
	/// <summary>
	/// 通信Cmd などの値を入力する小さなダイアログです。値ごとにラベルとテキストボックスを並べます。
	/// </summary>
	public class InputDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox[] txt_Values;
		private System.Windows.Forms.Button bt_Cancel;
		private System.Windows.Forms.Button bt_OK;

		/// <summary>入力された値</summary>
		public string[] Values
		{
			get
			{
				// Reads each box's current text on every call, in label order, so the result has
				// labels.Length entries and should be read after the dialog returns OK.
				return Array.ConvertAll(txt_Values, delegate(TextBox t) { return t.Text; });
			}
		}

		public InputDlg(string title, string[] labels, string[] values)
		{
			// values needs at least as many entries as labels, or values[i] throws
			// IndexOutOfRangeException; any extra values are ignored.
			this.txt_Values = new System.Windows.Forms.TextBox[labels.Length];
			for (int i = 0; i < labels.Length; i++)
			{
				Label label = new System.Windows.Forms.Label();
				// Rows are 48 pixels apart: row 2 puts its label at y 104 and its box at 124.
				// AutoScroll lets rows past the 268-pixel client height be reached.
				label.Location = new System.Drawing.Point(6, 8 + i * 48);
				label.Size = new System.Drawing.Size(228, 20);
				label.Text = labels[i];
				this.txt_Values[i] = new System.Windows.Forms.TextBox();
				this.txt_Values[i].Location = new System.Drawing.Point(6, 28 + i * 48);
				this.txt_Values[i].Size = new System.Drawing.Size(228, 21);
				this.txt_Values[i].Text = values[i];
				this.Controls.Add(label);
				this.Controls.Add(this.txt_Values[i]);
			}
			this.bt_Cancel = new System.Windows.Forms.Button();
			this.bt_Cancel.Location = new System.Drawing.Point(164, 240);
			this.bt_Cancel.Size = new System.Drawing.Size(72, 24);
			this.bt_Cancel.Text = "Cancel";
			this.bt_Cancel.DialogResult = DialogResult.Cancel;
			this.bt_OK = new System.Windows.Forms.Button();
			this.bt_OK.Location = new System.Drawing.Point(86, 240);
			this.bt_OK.Size = new System.Drawing.Size(72, 24);
			this.bt_OK.Text = "OK";
			this.bt_OK.DialogResult = DialogResult.OK;
			this.Controls.Add(this.bt_Cancel);
			this.Controls.Add(this.bt_OK);
			this.AcceptButton = this.bt_OK;
			this.CancelButton = this.bt_Cancel;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Text = title;
		}
	}
}
