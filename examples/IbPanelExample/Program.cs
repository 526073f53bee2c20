/*
 * Demonstrates an IbInputPanel driven by an IB code chosen from a drop-down list, with a
 * MultiLogView logging results. Get reads the panel's bytes and logs them with their meaning, Set
 * parses space-separated hex into bytes and hands them to the panel, and every message goes to a
 * log tab named after the current code.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Common;
using SCAN.UITools;

namespace IbPanelExample
{
    /// <summary>
    /// IbInputPanel と MultiLogView をフォームに置いて使う例です。
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }

    class ExampleForm : Form
    {
        private ComboBox comboBoxCode = new ComboBox();
        private Button buttonGet = new Button();
        private TextBox textBoxValue = new TextBox();
        private Button buttonSet = new Button();
        private Panel panelFields = new Panel();
        private IbInputPanel ibInputPanel1 = new IbInputPanel();
        private MultiLogView multiLogView1 = new MultiLogView();

        public ExampleForm()
        {
            Text = "IbInputPanel example";
            ClientSize = new System.Drawing.Size(640, 420);

            comboBoxCode.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxCode.Width = 200;
            // Every IBCode value is listed; picking one switches the panel to that code.
            comboBoxCode.Items.AddRange(Enum.GetValues(typeof(IBCode)).Cast<object>().ToArray());
            comboBoxCode.SelectedIndexChanged += (s, e) => ibInputPanel1.IbCode = (IBCode)comboBoxCode.SelectedItem;
            buttonGet.Text = "Get";
            buttonGet.Click += buttonGet_Click;
            textBoxValue.Width = 200;
            buttonSet.Text = "Set";
            buttonSet.Click += buttonSet_Click;

            FlowLayoutPanel top = new FlowLayoutPanel();
            top.Dock = DockStyle.Top;
            top.AutoSize = true;
            top.Controls.AddRange(new Control[] { comboBoxCode, buttonGet, textBoxValue, buttonSet });

            panelFields.Dock = DockStyle.Fill;
            panelFields.AutoScroll = true;
            panelFields.Controls.Add(ibInputPanel1);

            multiLogView1.Dock = DockStyle.Bottom;
            multiLogView1.Height = 160;

            // The Fill panel is added first because docking is laid out from the last-added
            // control, so the top row and the log claim their edges before the panel takes what
            // remains.
            Controls.Add(panelFields);
            Controls.Add(multiLogView1);
            Controls.Add(top);
        }

        /// <summary>
        /// 入力値を取得し、バイト列とその意味をログに出します。
        /// </summary>
        private void buttonGet_Click(object sender, EventArgs e)
        {
            byte[] value = ibInputPanel1.GetValue();
            // A null result means the panel's input could not form a value.
            if (value == null)
            {
                AddLog("invalid input");
            }
            else
            {
                AddLog(new RawData(value) + ": " + IBAttribute.ValueToString(ibInputPanel1.IbCode, value));
            }
        }

        /// <summary>
        /// 入力された16進バイト列をパネルに設定します。
        /// </summary>
        private void buttonSet_Click(object sender, EventArgs e)
        {
            byte[] value;
            try
            {
                // Empty entries are dropped, so extra spaces are fine and "1 ff" gives {0x01,
                // 0xFF}; a token that is not hex or exceeds ff throws and is logged instead.
                value = textBoxValue.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => Convert.ToByte(s, 16)).ToArray();
            }
            catch (Exception)
            {
                AddLog("not hex bytes: " + textBoxValue.Text);
                return;
            }
            if (ibInputPanel1.SetValue(value))
            {
                AddLog("set " + new RawData(value));
            }
            else
            {
                AddLog(new RawData(value) + " does not fit " + ibInputPanel1.IbCode);
            }
        }

        /// <summary>
        /// 今の IB コードのタブに1行を加えます。
        /// </summary>
        private void AddLog(string line)
        {
            string key = ibInputPanel1.IbCode.ToString();
            // A tab is created the first time a code logs, and the log then switches to it.
            if (!multiLogView1.ContainKey(key))
            {
                multiLogView1.AddKey(key);
            }
            multiLogView1.AddLog(key, line);
            multiLogView1.SelectedKey = key;
        }
    }
}
