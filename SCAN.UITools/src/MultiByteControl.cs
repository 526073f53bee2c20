/*
 * Edits an unsigned integer of one to four bytes through an up-down that shows the raw value
 * multiplied by Step. Value and VerifyValue decode bytes with ReadRaw in the byte order set by
 * LittleEndian, check them against Minimum and Maximum, and convert between raw and shown numbers;
 * SetRange brings the up-down's limits and increment into line whenever Minimum, Maximum or Step
 * change. Edits in the up-down are passed on as the control's own value changes.
 */
using System;
using System.ComponentModel;

namespace SCAN.UITools
{
    /// <summary>
    /// Length バイト（1～4）の符号なし整数を入力するコントロールです。
    /// </summary>
    public class MultiByteControl : ControlBase
    {
        #region デフォルト コントロール メンバ
        System.Windows.Forms.Label labelUnit;
        System.Windows.Forms.Label labelText;
        NotEmptyNumericUpDown numericUpDown1;
        #endregion

        private int length = 1;
        private bool littleEndian = true;
        private uint minimum = 0;
        private uint maximum = 255;
        private uint step = 1;

        private void InitializeComponent()
        {
            this.labelUnit = new System.Windows.Forms.Label();
            this.labelText = new System.Windows.Forms.Label();
            this.numericUpDown1 = new NotEmptyNumericUpDown();
            this.SuspendLayout();
            // 
            // labelUnit
            // 
            this.labelUnit.AutoSize = true;
            this.labelUnit.Location = new System.Drawing.Point(147, 3);
            this.labelUnit.Name = "labelUnit";
            this.labelUnit.Size = new System.Drawing.Size(26, 12);
            this.labelUnit.TabIndex = 3;
            this.labelUnit.Text = "Unit";
            this.labelUnit.SizeChanged += new System.EventHandler(this.label_SizeChanged);
            // 
            // labelText
            // 
            this.labelText.AutoSize = true;
            this.labelText.Location = new System.Drawing.Point(3, 3);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(32, 12);
            this.labelText.TabIndex = 2;
            this.labelText.Text = "Label";
            this.labelText.SizeChanged += new System.EventHandler(this.label_SizeChanged);
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(37, 0);
            this.numericUpDown1.Maximum = 255;
            this.numericUpDown1.Minimum = 0;
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(104, 19);
            this.numericUpDown1.TabIndex = 4;
            this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
            // 
            // MultiByteControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericUpDown1);
            this.Controls.Add(this.labelUnit);
            this.Controls.Add(this.labelText);
            this.Name = "MultiByteControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 値を Length バイトの配列で取得/設定します。範囲外の値や長さの違う配列は無視されます。
        /// </summary>
        [Browsable(false)]
        public override byte[] Value
        {
            get
            {
                byte[] b = new byte[length];
                // Dividing by Step recovers the raw value: with Step 10 and 250 shown, raw is 25,
                // which with Length 2 gives {25, 0} little-endian or {0, 25} big-endian.
                uint raw = (uint)(numericUpDown1.Value / step);
                for (int i = 0; i < length; i++)
                {
                    b[littleEndian ? i : length - 1 - i] = (byte)(raw >> (8 * i));
                }
                return b;
            }
            set
            {
                if (value == null || value.Length != length) return;
                uint raw = ReadRaw(value, 0);
                if (raw < minimum || raw > maximum) return;
                numericUpDown1.Value = (decimal)raw * step;
            }
        }

        /// <summary>
        /// バイト数（1～4）を取得/設定します。
        /// </summary>
        [DefaultValue(1)]
        public override int Length
        {
            get { return length; }
            set
            {
                // Only 1 to 4 is accepted, so the value always fits the uint that ReadRaw and the
                // getter shift through; any other value leaves the length unchanged.
                if (0 < value && value <= 4)
                {
                    length = value;
                }
            }
        }

        /// <summary>
        /// リトルエンディアンの場合はtrue、ビッグエンディアンの場合はfalseになります。
        /// </summary>
        [DefaultValue(true)]
        public bool LittleEndian
        {
            get { return littleEndian; }
            set { littleEndian = value; }
        }

        /// <summary>
        /// 値（Step を掛ける前）の最小値を取得/設定します。
        /// </summary>
        public uint Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                SetRange();
            }
        }

        /// <summary>
        /// 値（Step を掛ける前）の最大値を取得/設定します。
        /// </summary>
        public uint Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                SetRange();
            }
        }

        /// <summary>
        /// 表示の単位を取得/設定します。表示は値×Step で、Step ずつ増減します。
        /// </summary>
        public uint Step
        {
            get { return step; }
            set
            {
                if (value > 0)
                {
                    // The raw value is taken with the old Step before it changes; it is then
                    // truncated, clamped to Minimum..Maximum and scaled again, so 30 shown at Step
                    // 10 becomes 15 at Step 5.
                    decimal raw = numericUpDown1.Value / step;
                    step = value;
                    SetRange();
                    numericUpDown1.Value = Math.Min(Math.Max(decimal.Truncate(raw), minimum), maximum) * step;
                }
            }
        }

        /// <summary>
        /// 16進数で表示するかどうかを取得/設定します。
        /// </summary>
        [DefaultValue(false)]
        public bool Hexadecimal
        {
            get { return numericUpDown1.Hexadecimal; }
            set { numericUpDown1.Hexadecimal = value; }
        }

        protected override System.Windows.Forms.Control LabelControl { get { return labelText; } }

        protected override System.Windows.Forms.Control ValueControl { get { return numericUpDown1; } }

        protected override System.Windows.Forms.Control UnitControl { get { return labelUnit; } }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public MultiByteControl()
        {
            InitializeComponent();
            SetControls();
        }

        /// <summary>
        /// Length バイトが残り、その値が Minimum～Maximum にある場合だけ offset を進めます。
        /// </summary>
        public override bool VerifyValue(byte[] buffer, ref int offset)
        {
            // Only checks the bytes; the shown value is left untouched, and offset moves by Length
            // only on success.
            if (buffer.Length - offset < length) return false;
            uint raw = ReadRaw(buffer, offset);
            if (raw < minimum || raw > maximum) return false;
            offset += length;
            return true;
        }

        private uint ReadRaw(byte[] buffer, int offset)
        {
            uint raw = 0;
            for (int i = 0; i < length; i++)
            {
                // Builds the number from its most significant byte down, which for little-endian
                // is the last byte: {0x34, 0x12} reads as 0x1234, or 4660.
                raw = (raw << 8) | buffer[offset + (littleEndian ? length - 1 - i : i)];
            }
            return raw;
        }

        /// <summary>
        /// 表示の範囲と増分を Minimum、Maximum、Step に合わせます。
        /// </summary>
        private void SetRange()
        {
            numericUpDown1.Maximum = (decimal)maximum * step;
            numericUpDown1.Minimum = (decimal)minimum * step;
            numericUpDown1.Increment = step;
        }

        private void label_SizeChanged(object sender, EventArgs e)
        {
            // Each label size change runs SetControls again, as the constructor does once after
            // the child controls exist.
            SetControls();
        }

        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            OnValueChanged(e);
        }
    }
}
