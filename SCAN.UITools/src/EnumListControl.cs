using System;
using System.Collections.Generic;

namespace SCAN.UITools
{
    /// <summary>
    /// 목록에서 바이트 값을 선택하기 위한 컨트롤입니다.
    /// </summary>
    public class EnumListControl : ControlBase
    {
        #region 디폴트 컨트롤 멤버
        System.ComponentModel.IContainer components;
        System.Windows.Forms.Label labelText;
        System.Windows.Forms.ComboBox comboBox1;
        #endregion

        /// <summary>
        /// Maps each display name to its byte. Names are unique because they are keys, but two
        /// names may share a byte. Lookups by byte take the first match in enumeration order.
        /// </summary>
        Dictionary<string, byte> Items;
        /// <summary>
        /// Byte of the current selection. It keeps its last value when nothing is selected, so
        /// callers check SelectedIndex before trusting it.
        /// </summary>
        byte val;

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
            this.labelText = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.AutoSize = true;
            this.labelText.Location = new System.Drawing.Point(3, 3);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(32, 12);
            this.labelText.TabIndex = 1;
            this.labelText.Text = "Label";
            this.labelText.SizeChanged += new System.EventHandler(this.labelText_SizeChanged);
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(41, 0);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(85, 20);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // EnumListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelText);
            this.Controls.Add(this.comboBox1);
            this.Name = "EnumListControl";
            this.Size = new System.Drawing.Size(129, 23);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 바이트 배열 버퍼에 현재 인스턴스가 관리하는 변수를 조회하거나 값이 바이트 배열 버퍼의 바이트 수에 해당하는 값으로 설정합니다.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override byte[] Value
        {
            get
            {
                int index = -1;
                if (this.comboBox1.InvokeRequired)
                {
                    // Reads the selection on the UI thread. The delegate writes the captured local
                    // index, and Invoke waits for it to finish.
                    this.comboBox1.Invoke((Action)delegate
                    {
                        index = comboBox1.SelectedIndex;
                    });
                }
                else
                {
                    index = comboBox1.SelectedIndex;
                }
                // With nothing selected this returns null rather than a one-byte array.
                if (index == -1) return null;
                return new byte[] { this.val };
            }
            set
            {
                if (value == null) return;
                if (value.Length != 1) return;

                //value 값이 있는 항목 구함.
                string name = null;
                foreach (KeyValuePair<string, byte> pair in this.Items)
                {
                    if (pair.Value == value[0])
                    {
                        name = pair.Key;
                        break;
                    }
                }

                // A byte that matches no item is ignored, leaving both val and the selection
                // unchanged.
                if (name != null)
                {
                    // val is set before the selection changes. The SelectedIndexChanged handler
                    // then finds no difference and stays silent, so the explicit call below raises
                    // ValueChanged exactly once.
                    val = value[0];
                    this.comboBox1.SelectedItem = name;
                    OnValueChanged(null);
                }
            }
        }

        /// <summary>
        /// 파라미터 바이트배열 길이를 조회하거나 설정합니다.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override int Length
        {
            get { return 1; }
            set { /*원래부터 1바이트여서 그거 변경하는 행위는 의미없다*/ }
        }

        /// <summary>
        /// 변수명을 표시하는 컨트롤을 조회합니다.
        /// </summary>
        protected override System.Windows.Forms.Control LabelControl { get { return labelText; } }

        /// <summary>
        /// 변수 값을 표시, 변경시키고 유효성을 검사하는 컨트롤을 조회합니다.
        /// </summary>
        protected override System.Windows.Forms.Control ValueControl { get { return comboBox1; } }

        /// <summary>
        /// 컨트롤을 초기화합니다.
        /// </summary>
        public EnumListControl()
        {
            InitializeComponent();
            this.Items = new Dictionary<string, byte>();
            this.labelText.AutoSize = true;
            this.val = 0;
        }

        /// <summary>
        /// 바이트 배열 버퍼에 현재 인스턴스가 관리하는 변수를 복사합니다.
        /// </summary>
        /// <param name="buffer">현재 인스턴스가 관리하는 변수가 저장될 버퍼</param>
        /// <param name="offset">바이트 배열 버퍼의 오프셋; 버퍼 복사가 성공했다면 해당 변수 길이만큼 증가된 값으로 설정됩니다.</param>
        /// <returns>버퍼 복사가 성공했다면 <b>true</b>를 반환합니다.</returns>
        public override bool GetValue(byte[] buffer, ref int offset)
        {
            int index = -1;
            // Marshals the read to the UI thread when called from another thread.
            if (this.InvokeRequired)
            {
                this.Invoke((Action)delegate
                {
                    index = comboBox1.SelectedIndex;
                });
            }
            else
            {
                index = comboBox1.SelectedIndex;
            }
            if (buffer == null) return false;
            if (buffer.Length - offset < 1) return false; //길이 모자람
            // With no selection this returns false, writes nothing and leaves the offset
            // unchanged.
            if (index == -1) return false; //선택한 항목 없음.
            buffer[offset++] = this.val;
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
            string name = null;
            foreach (KeyValuePair<string, byte> pair in this.Items)
            {
                // There is no length check, so an offset outside the buffer throws.
                if (pair.Value == buffer[offset])
                {
                    name = pair.Key;
                    break;
                }
            }

            // An unknown byte leaves val, the selection and the offset all unchanged. A caller
            // that sees no advance can detect the miss.
            if (name != null)
            {
                // Assigned before the selection so the change handler finds val already equal and
                // does not raise ValueChanged. SetValue therefore raises no change event.
                this.val = buffer[offset];
                if (this.InvokeRequired)
                {
                    this.Invoke((Action)delegate
                    {
                        comboBox1.SelectedItem = name;
                    });
                }
                else
                {
                    comboBox1.SelectedItem = name;
                }

                offset += this.Length;
            }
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
            // Unlike the range check in IntervalControl, validity here means the byte belongs to a
            // listed item.
            if (buffer.Length - offset < this.Length) return false; //길이 모자람

            string name = null; //해당 항목이 없다면
            foreach (KeyValuePair<string, byte> pair in this.Items)
            {
                if (pair.Value == buffer[offset])
                {
                    name = pair.Key;
                    break;
                }
            }
            // The offset advances only when the byte matches an item.
            if (name == null) return false;

            offset += this.Length;
            return true;
        }

        /// <summary>
        /// 주어진 열거형 타입의 상수값들을 목록에 추가합니다.
        /// </summary>
        /// <param name="enumType">목록에 추가할 상수값들을 가진 열거형</param>
        /// <returns>타입이 열거형이 아니라면 <b>false</b>가 반환됩니다. 목록에 추가하지 못했다면 <b>false</b>가 반환됩니다.</returns>
        public bool Add(Type enumType)
        {
            // A type that is not an enum returns false and leaves the list untouched.
            if (!enumType.IsEnum)
            {
                return false;
            }

            bool init = (this.comboBox1.Items.Count == 0);
            // Every name and value is checked before any is added, so a single clash or a value
            // beyond a byte rejects the whole enum and the list stays as it was.
            foreach (object each in Enum.GetValues(enumType))
            {
                string name = each.ToString();
                if (this.Items.ContainsKey(name))
                {
                    return false; //목록에 이미 존재
                }
                // A constant that does not fit in a byte cannot be listed either.
                decimal number = Convert.ToDecimal(each);
                if (number < byte.MinValue || number > byte.MaxValue)
                {
                    return false;
                }
            }

            foreach (object each in Enum.GetValues(enumType))
            {
                // Converted, not unboxed, so an enum of any underlying type can be added.
                byte value = Convert.ToByte(each);
                string text = each.ToString();
                // Names that share a value give that value once for each of them, each time under
                // the same name, so that name is added once.
                if (this.Items.ContainsKey(text))
                {
                    continue;
                }
                this.Items.Add(text, value);
                this.comboBox1.Items.Add(text);
            }
            if (this.comboBox1.Items.Count != 0)
            {
                if (init)
                {
                    // The first item is auto-selected only when the list was empty before this
                    // call, so an existing selection is never replaced.
                    this.comboBox1.SelectedIndex = 0;
                    this.val = this.Items[this.comboBox1.Items[0] as string];                    
                }
            }
            return true;
        }

        /// <summary>
        /// 주어진 값과 이름을 갖는 항목을 목록에 추가합니다.
        /// </summary>
        /// <param name="value">추가할 항목의 변수 값</param>
        /// <param name="name">추가할 항목의 이름</param>
        /// <returns>같은 이름의 항목이 이미 목록에 있다면 <b>false</b>, 그렇지 않으면 <b>true</b>가 반환됩니다.</returns>
        public bool Add(byte value, string name)
        {
            if (this.Items.ContainsKey(name))
            {
                return false; //목록에 이미 존재
            }
            bool init = (this.comboBox1.Items.Count == 0);
            this.Items.Add(name, value);
            this.comboBox1.Items.Add(name);
            //list 초기화
            if (this.comboBox1.Items.Count != 0)
            {
                if (init)
                {
                    // As in the enum overload, the first item is auto-selected only when the list
                    // started empty.
                    // val is set first, so the selection raises nothing and ValueChanged comes once.
                    this.val = value;
                    this.comboBox1.SelectedIndex = 0;
                    OnValueChanged(null);
                }
            }
            return true;
        }

        /// <summary>
        /// 리스트에서 value를 값으로 갖는 항목을 제거합니다.
        /// </summary>
        /// <param name="value">제거하고자 하는 항목의 변수 값</param>
        /// <returns>해당 항목이 리스트에서 제거되었다면 <b>true</b>, 그렇지 않으면 <b>false</b>가 반환됩니다.</returns>
        public bool Remove(byte value)
        {
            string name = null;
            foreach (KeyValuePair<string, byte> pair in this.Items)
            {
                // There is no break here, so when several names share the byte the last match is
                // removed. The other lookups use the first match.
                if (pair.Value == value)
                {
                    name = pair.Key;
                }
            }

            if (name == null)
            {
                return false; //해당 항목 없음
            }

            this.Items.Remove(name);
            this.comboBox1.Items.Remove(name);
            //항목이 하나도 없다면
            if (this.Items.Count == 0)
            {
                // Clears the displayed text once the last item is gone. val keeps its last byte.
                this.comboBox1.Text = "";
            }
            return true;
        }

        /// <summary>
        /// 리스트 상의 모든 항목을 제거합니다.
        /// </summary>
        public void RemoveAll()
        {
            this.Items.Clear();
            this.comboBox1.Items.Clear();
            // val is not reset, so the selection index is the only sign that no value exists.
            this.comboBox1.Text = "";
        }

        #region 이 컨트롤이 레이블이나 단위의 크기가 변했을 때의 레이아웃 재배치포함
        /// <summary>
        /// 변수명 레이블의 크기가 변했을 때, 이 EnumListControl의 레이아웃을 재배치
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void labelText_SizeChanged(object sender, EventArgs e)
        {
            SetControls();
        }
        #endregion

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte value = 0;
            string name = this.comboBox1.SelectedItem as string;
            // Names not found in Items are ignored. ValueChanged is raised only when the byte
            // actually differs, so switching between two names with the same byte raises nothing.
            if (name != null && Items.TryGetValue(name, out value))
            {
                if (this.val != value)
                {
                    this.val = value;
                    this.OnValueChanged(null);
                }
            }
        }
    }
}
