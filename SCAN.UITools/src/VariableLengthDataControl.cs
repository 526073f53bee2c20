/*
 * Wraps a label and a variable-length hex box, passing Value and Text straight through and taking
 * Length from the box. SetValue and VerifyValue treat everything from offset to the end of the
 * buffer as this field, so when they accept, offset ends at buffer.Length. Value edits in the box
 * are forwarded as the control's value changes, and length changes first redo the layout and then
 * raise LengthChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SCAN.UITools
{
    /// <summary>
    /// DataControl の可変長版です。バイト数は VariableLengthHexTextBox の範囲で変わります。
    /// </summary>
    public class VariableLengthDataControl : ControlBase
    {
        System.Windows.Forms.Label labelText;
        VariableLengthHexTextBox hexTextBox1;

        /// <summary>
        /// Length変更時に発生します。
        /// </summary>
        public event EventHandler LengthChanged;

        private void InitializeComponent()
        {
            this.labelText = new System.Windows.Forms.Label();
            this.hexTextBox1 = new VariableLengthHexTextBox();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.AutoSize = true;
            this.labelText.Location = new System.Drawing.Point(3, 4);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(32, 12);
            this.labelText.TabIndex = 2;
            this.labelText.Text = "Label";
            this.labelText.SizeChanged += new System.EventHandler(this.labelText_SizeChanged);
            // 
            // hexTextBox1
            // 
            this.hexTextBox1.Location = new System.Drawing.Point(41, 1);
            this.hexTextBox1.Name = "hexTextBox1";
            this.hexTextBox1.TabIndex = 3;
            this.hexTextBox1.ValueChanged += new System.EventHandler(this.OnHexTextValueChanged);
            this.hexTextBox1.LengthChanged += new System.EventHandler(this.OnHexTextLengthChanged);
            // 
            // VariableLengthDataControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.hexTextBox1);
            this.Controls.Add(this.labelText);
            this.Name = "VariableLengthDataControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 総合データをバイト配列ビューで取得/設定します。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override byte[] Value
        {
            get { return hexTextBox1.Value; }
            set { hexTextBox1.Value = value; }
        }

        /// <summary>
        /// データ長を取得します。
        /// </summary>
        [Browsable(false)]
        public override int Length
        {
            get { return hexTextBox1.Length; }
            // Length follows the box, so setting it here has no effect.
            set { }
        }

        /// <summary>
        /// データを１バイトごとの２桁HEXで区切られた文字列ビューで取得/設定します。
        /// </summary>
        [Browsable(false)]
        public override string Text
        {
            get { return hexTextBox1.Text; }
            set { hexTextBox1.Text = value; }
        }

        protected override Control LabelControl { get { return labelText; } }

        protected override Control ValueControl { get { return hexTextBox1; } }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public VariableLengthDataControl()
        {
            InitializeComponent();
            SetControls();
        }

        /// <summary>
        /// offset からバッファの終わりまでのすべてのバイトを値として設定します。
        /// </summary>
        public override void SetValue(byte[] buffer, ref int offset)
        {
            // With a 10-byte buffer and offset 4, the last 6 bytes become the value and offset
            // ends at 10.
            byte[] value = new byte[buffer.Length - offset];
            Array.Copy(buffer, offset, value, 0, value.Length);
            hexTextBox1.Value = value;
            offset = buffer.Length;
        }

        /// <summary>
        /// 残りのバイト数が MinimumLength～MaximumLength にある場合だけ offset を進めます。
        /// </summary>
        public override bool VerifyValue(byte[] buffer, ref int offset)
        {
            int rest = buffer.Length - offset;
            // The remaining byte count is checked against the box's length limits; nothing is read
            // or shown.
            if (rest < hexTextBox1.MinimumLength || rest > hexTextBox1.MaximumLength) return false;
            offset = buffer.Length;
            return true;
        }

        private void OnHexTextValueChanged(object o, EventArgs e)
        {
            OnValueChanged(e);
        }

        /// <summary>
        /// 長さが変わるとボックスの幅が変わるため、レイアウトをやり直してから通知します。
        /// </summary>
        private void OnHexTextLengthChanged(object o, EventArgs e)
        {
            SetControls();
            if (LengthChanged != null)
                LengthChanged(this, e);
        }

        private void labelText_SizeChanged(object sender, EventArgs e)
        {
            // A label size change reruns SetControls, as the constructor does once after the child
            // controls exist.
            SetControls();
        }
    }
}
