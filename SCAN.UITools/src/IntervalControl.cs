using System;
using System.ComponentModel;

namespace SCAN.UITools
{
    /// <summary>
    /// 소거 간격을 입력 받기 위한 컨트롤입니다.
    /// </summary>
    public class IntervalControl : ControlBase
    {
        /// <summary>
        /// 소거 간격의 최소값을 나타냅니다.(msec)
        /// </summary>
        public static readonly int MinimumInterval = 1;

        /// <summary>
        /// 소거 간격의 최대값을 나타냅니다.(msec)
        /// </summary>
        public static readonly int MaximumInterval = 1081343;

        /// <summary>
        /// 소거 값 최소값을 나타냅니다.
        /// </summary>
        public static readonly byte MinimumValue = 0;

        /// <summary>
        /// 소거 값 최대값을 나타냅니다.
        /// </summary>
        public static readonly byte MaximumValue = 127;

        #region 디폴트 컨트롤 멤버
        System.ComponentModel.IContainer components;

        /// <summary>단위를 나타내는 레이블</summary>
        System.Windows.Forms.Label labelUnit;

        /// <summary>
        /// 레이블을 표시하는 컨트롤
        /// </summary>
        System.Windows.Forms.Label labelText;

        /// <summary>
        /// 값을 표시하는 컨트롤
        /// </summary>
        IntervalUpDown intervalUpDown1;
        #endregion

        /// <summary>
        /// 디폴트 컨트롤 리소스를 해제합니다.
        /// </summary>
        /// <param name="disposing">
        /// 관리되는 리소스를 제거해야 하면 true이고, 그렇지 않으면 false입니다.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                this.labelText.SizeChanged -= new System.EventHandler(this.labelText_SizeChanged);
                this.labelUnit.SizeChanged -= new System.EventHandler(this.labelUnit_SizeChanged);
                this.intervalUpDown1.ValueChanged -= new System.EventHandler(this.intervalUpDown1_ValueChanged);
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelUnit = new System.Windows.Forms.Label();
            this.labelText = new System.Windows.Forms.Label();
            this.intervalUpDown1 = new IntervalUpDown();
            this.SuspendLayout();
            // 
            // labelUnit
            // 
            this.labelUnit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelUnit.AutoSize = true;
            this.labelUnit.Location = new System.Drawing.Point(147, 3);
            this.labelUnit.Name = "labelUnit";
            this.labelUnit.Size = new System.Drawing.Size(26, 12);
            this.labelUnit.TabIndex = 3;
            this.labelUnit.Text = "Unit";
            this.labelUnit.SizeChanged += new System.EventHandler(this.labelUnit_SizeChanged);
            // 
            // labelText
            // 
            this.labelText.AutoSize = true;
            this.labelText.Location = new System.Drawing.Point(3, 3);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(28, 12);
            this.labelText.TabIndex = 2;
            this.labelText.Text = "Text";
            this.labelText.SizeChanged += new System.EventHandler(this.labelText_SizeChanged);
            // 
            // intervalUpDown1
            // 
            this.intervalUpDown1.Interval = 1;
            this.intervalUpDown1.Location = new System.Drawing.Point(37, 0);
            this.intervalUpDown1.Maximum = 127;
            this.intervalUpDown1.MaximumInterval = 1081343;
            this.intervalUpDown1.Minimum = 0;
            this.intervalUpDown1.MinimumInterval = 1;
            this.intervalUpDown1.Name = "intervalUpDown1";
            this.intervalUpDown1.Size = new System.Drawing.Size(104, 19);
            this.intervalUpDown1.TabIndex = 4;
            this.intervalUpDown1.Text = "1";
            this.intervalUpDown1.Value = ((byte)(0));
            this.intervalUpDown1.ValueChanged += new System.EventHandler(this.intervalUpDown1_ValueChanged);
            // 
            // IntervalControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = false;
            this.Controls.Add(this.intervalUpDown1);
            this.Controls.Add(this.labelUnit);
            this.Controls.Add(this.labelText);
            this.Name = "IntervalControl";
            this.Size = new System.Drawing.Size(176, 19);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// 소거 간격을 msec 단위로 조회하거나 설정합니다.
        /// ([<see cref="MinimumInterval"/>, <see cref="MaximumInterval"/>] 범위 이내)
        /// </summary>
        [DefaultValue(1)]
        [Browsable(true)]
        public int Interval
        {
            // Reads and writes the interval in msec. The range and clamping are handled by
            // IntervalUpDown, not by this control.
            get { return intervalUpDown1.Interval; }
            set { intervalUpDown1.Interval = value; }
        }

        /// <summary>
        /// 소거 값을 조회하거나 설정합니다.
        /// ([<see cref="MinimumValue"/>, <see cref="MaximumValue"/>] 범위 이내)
        /// </summary>
        [Browsable(false)]
        public override byte[] Value
        {
            // Returns a fresh one-element array on every read, so a caller that changes the array
            // does not change the control.
            get { return new byte[] { intervalUpDown1.Value }; }
            set
            {
                // A null array, or one whose length is not exactly 1, is ignored without an
                // exception and leaves the current value unchanged.
                if (value == null) return;
                if (value.Length != 1) return;
                intervalUpDown1.Value = value[0];
            }
        }

        /// <summary>
        /// 파라미터 바이트배열 길이를 조회하거나 설정합니다.
        /// 소거간격의 경우 1 bytes 이며 설정하려 든다면 아무 일도 일어나지 않습니다.
        /// </summary>
        [Browsable(false)]
        public override int Length
        {
            // The parameter is always one byte. The setter accepts any value and ignores it.
            get { return 1; }
            set { /*원래부터 1바이트여서 그거 변경하는 행위는 의미없다*/ }
        }

        /// <summary>
        /// 입력 필드에 16진수 형태로만 표시할지를 나타냅니다.
        /// 단, 소거간격 표시에는 영향을 주지 않습니다.
        /// </summary>
        public bool Hexadecimal
        {
            get { return intervalUpDown1.Hexadecimal; }
            set { intervalUpDown1.Hexadecimal = value; }
        }

        /// <summary>
        /// 변수명을 표시하는 컨트롤을 조회합니다.
        /// </summary>
        protected override System.Windows.Forms.Control LabelControl { get { return labelText; } }

        /// <summary>
        /// 변수 값을 표시, 변경시키고 유효성을 검사하는 컨트롤을 조회합니다.
        /// </summary>
        protected override System.Windows.Forms.Control ValueControl { get { return intervalUpDown1; } }

        /// <summary>
        /// 변수 단위를 표시하는 컨트롤을 조회합니다.
        /// </summary>
        protected override System.Windows.Forms.Control UnitControl { get { return labelUnit; } }

        /// <summary>
        /// 컨트롤을 초기화합니다.
        /// </summary>
        public IntervalControl()
        {
            InitializeComponent();
            this.labelText.AutoSize = true;
            this.labelUnit.AutoSize = true;
            // Runs after AutoSize is set on both labels so the layout uses their measured widths.
            SetControls();
        }

        /// <summary>
        /// 바이트 배열 버퍼에 현재 인스턴스가 관리하는 변수를 복사합니다.
        /// </summary>
        /// <param name="buffer">현재 인스턴스가 관리하는 변수가 저장될 버퍼</param>
        /// <param name="offset">바이트 배열 버퍼의 오프셋; 버퍼 복사가 성공했다면 해당 변수 길이만큼 증가된 값으로 설정됩니다.</param>
        /// <returns>버퍼 복사가 성공했다면 <b>true</b>를 반환합니다.</returns>
        public override bool GetValue(byte[] buffer, ref int offset)
        {
            if (buffer == null) return false;
            // At least one byte must remain from offset onward. For example, with length 4, offset
            // 3 succeeds and offset 4 fails. On failure the offset is left unchanged.
            if (buffer.Length - offset < 1) return false; //길이 모자람
            buffer[offset++] = intervalUpDown1.Value;
            return true;
        }

        /// <summary>
        /// 오프셋이 가리키는 바이트배열로부터 변수에 해당하는 바이트들을 복사하여 현재 컨트롤에서 관리하는 값으로 설정합니다.
        /// 오류발생을 감지하지 않습니다. 즉, 설정하고자 하는 값이 유효 범위 이내임이 보장되어야 합니다.
        /// </summary>
        /// <param name="buffer">값을 조회할 버퍼</param>
        /// <param name="offset">버퍼의 오프셋; 본 메서드가 성공적으로 수행되면 파라미터가 차지하는 바이트 수만큼 증가된 값으로 설정됩니다.</param>
        public override void SetValue(byte[] buffer, ref int offset)
        {
            // Nothing is checked here. A null buffer or an offset outside it throws, and the
            // caller must pass a value in range.
            intervalUpDown1.Value = buffer[offset];
            offset += 1;
        }

        /// <summary>
        /// 바이트 배열의 값이 정상 값인지를 검사합니다.
        /// 값의 정상 범위는 인스턴스가 파악하는 것이며 검사에 무조건 성공함을 보장할 수는 없습니다.
        /// </summary>
        /// <param name="buffer">정상 값 여부를 조회하고자 하는 변수 바이트 배열</param>
        /// <param name="offset">변수 바이트 배열의 오프셋;검사가 성공적으로 수행되면 변수 길이만큼 증가된 값으로 설정됩니다.</param>
        /// <returns>값이 무결하다면 true, 그렇지 않으면 false</returns>
        public override bool VerifyValue(byte[] buffer, ref int offset)
        {
            // A null buffer throws here. A short buffer returns false with the offset unchanged.
            if (buffer.Length - offset < this.Length) return false; //길이 모자람
            
            // Only 0 to 127 passes. For example, 0x7F (127) is accepted and 0x80 (128) is
            // rejected. The offset advances only when the check succeeds.
            bool ok = buffer[offset] >= MinimumValue && buffer[offset] <= MaximumValue;
            if (ok) offset += this.Length;
            return ok;
        }

        #region 이 컨트롤이 레이블이나 단위의 크기가 변했을 때의 레이아웃 재배치포함
        /// <summary>
        /// 변수명 레이블의 크기가 변했을 때, 이 IntervalControl의 레이아웃을 재배치
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void labelText_SizeChanged(object sender, EventArgs e)
        {
            // Re-lays out the children so the value field and unit label follow the new caption
            // width.
            SetControls();
        }

        /// <summary>
        /// 변수단위 레이블의 크기가 변했을 때, 이 IntervalControl의 레이아웃을 재배치
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void labelUnit_SizeChanged(object sender, EventArgs e)
        {
            SetControls();
        }
        #endregion

        private void intervalUpDown1_ValueChanged(object sender, EventArgs e)
        {
            // Forwards the change through the base class, so subscribers see edits from the user
            // and from the Value setter alike.
            OnValueChanged(e);
        }
    }
}
