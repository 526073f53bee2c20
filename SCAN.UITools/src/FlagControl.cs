/*
 * Packs a row of check boxes into one byte: Add puts a box on the panel with its bit number in
 * Tag, and Value reads or writes the byte by testing each box's bit. Every check change and every
 * panel resize go through handlers, so the owner hears of edits and the layout is redone when the
 * row grows.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SCAN.UITools
{
    /// <summary>
    /// 1バイトの各ビットをチェックボックスで入力するコントロールです。ラベルと単位はありません。
    /// </summary>
    public class FlagControl : ControlBase
    {
        /// <summary>
        /// チェックボックスを1行に並べるパネル
        /// </summary>
        FlowLayoutPanel flowLayoutPanel1;

        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.WrapContents = false;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.TabIndex = 0;
            this.flowLayoutPanel1.SizeChanged += new System.EventHandler(this.flowLayoutPanel1_SizeChanged);
            // 
            // FlagControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "FlagControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// チェックされたビットを立てた1バイトを取得/設定します。
        /// </summary>
        [Browsable(false)]
        public override byte[] Value
        {
            get
            {
                byte v = 0;
                foreach (CheckBox cb in flowLayoutPanel1.Controls)
                {
                    if (cb.Checked)
                    {
                        // Each checked box ORs in its own bit, so with boxes for bits 0 and 3
                        // checked the result is 0x09; bits with no box, or with an unchecked box,
                        // stay 0.
                        v |= (byte)(1 << (int)cb.Tag);
                    }
                }
                return new byte[] { v };
            }
            set
            {
                if (value == null || value.Length != 1) return;
                foreach (CheckBox cb in flowLayoutPanel1.Controls)
                {
                    // Each box follows its own bit, and every box whose state flips raises
                    // CheckedChanged, so one set can report several value changes.
                    cb.Checked = (value[0] & (1 << (int)cb.Tag)) != 0;
                }
            }
        }

        [Browsable(false)]
        public override int Length
        {
            get { return 1; }
            set { }
        }

        protected override Control ValueControl { get { return flowLayoutPanel1; } }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public FlagControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ビット bit のチェックボックスを name で追加します。
        /// </summary>
        public void Add(int bit, string name)
        {
            CheckBox cb = new CheckBox();
            cb.AutoSize = true;
            cb.Text = name;
            cb.Tag = bit;
            cb.CheckedChanged += new EventHandler(checkBox_CheckedChanged);
            flowLayoutPanel1.Controls.Add(cb);
        }

        private void flowLayoutPanel1_SizeChanged(object sender, EventArgs e)
        {
            SetControls();
        }

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            OnValueChanged(e);
        }
    }
}
