/*
 * Pairs a label with a HexTextBox to edit a fixed-length byte field. The value, length, text,
 * endianness, separator, letter case and selection are all forwarded straight to the hex box.
 * LabelControl and ValueControl hand both child controls to ControlBase, and SetControls runs
 * again whenever the length changes or the label resizes. SetValue and VerifyValue read the field
 * from a shared byte buffer at a running offset, so a container can chain several fields through
 * one buffer. Edits in the hex box are raised again as this control's ValueChanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Common;

namespace SCAN.UITools
{
    public partial class DataControl : ControlBase
    {
        #region カスタム プロパティ

        /// <summary>
        /// 総合データをバイト配列ビューで取得/設定します。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override byte[] Value
        {
            get
            {
                return hexTextBox1.Value;
            }
            set
            {
                hexTextBox1.Value = value;
            }
        }

        /// <summary>
        /// データ長を取得/設定します。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(1)]
        public override int Length
        {
            get
            {
                return hexTextBox1.Length;
            }
            set
            {
                // Relayout runs only on a real change, so assigning the current length again
                // leaves the layout alone.
                if(hexTextBox1.Length != value)
                {
                    hexTextBox1.Length = value;
                    SetControls();
                }
            }
        }

        /// <summary>
        /// データを１バイトごとの２桁HEXで区切られた文字列ビューで取得/設定します。
        /// </summary>
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return hexTextBox1.Text;
            }
            set
            {
                hexTextBox1.Text = value;
            }
        }


        /// <summary>
        /// リトルエンディアンの場合はtrue、ビッグエンディアンの場合はfalseになります。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        public bool LittleEndian
        {
            get
            {
                return hexTextBox1.LittleEndian;
            }
            set
            {
                hexTextBox1.LittleEndian = value;
            }
        }

        /// <summary>
        /// 各バイトを区切るデフォルトのキャラクターを設定/取得します。
        /// デフォルトは、空白です。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(' ')]
        public char SplitChar
        {
            get
            {
                return hexTextBox1.SplitChar;
            }
            set
            {
                hexTextBox1.SplitChar = value;
            }
        }

        /// <summary>
        /// アルファベットの大文字小文字を指定できます。
        /// デフォルトはfalseです。
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        public bool Upper
        {
            get
            {
                return hexTextBox1.Upper;
            }
            set
            {
                hexTextBox1.Upper = value;
            }
        }

        /// <summary>
        /// 選択されているバイトオフセットを取得します。
        /// </summary>
        public int SelectedOffset
        {
            get
            {
                return hexTextBox1.SelectedOffset;
            }
        }

        protected override Control LabelControl
        {
            get
            {
                return labelText;
            }
        }

        protected override Control ValueControl
        {
            get
            {
                return hexTextBox1;
            }
        }

        #endregion カスタム プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public DataControl()
        {
            InitializeComponent();
            labelText.AutoSize = true;

            // Lays out the label and hex box once after the designer has created them; later
            // relayouts come from Length and labelText_SizeChanged.
            SetControls();
        }

        #endregion コンストラクタ

        /// <summary>
        /// バイト配列から値を設定します。
        /// </summary>
        /// <param name="buffer">バイト配列を指定します。</param>
        /// <param name="offset">バイト配列の指定開始オフセットを指定します。呼び出し後にオフセットは移動します。</param>
        public override void SetValue(byte[] buffer, ref int offset)
        {
            // Takes exactly Length bytes starting at offset and does no length check of its own,
            // so VerifyValue is the step that runs first in IbInputPanel. For Length 8, offset 2
            // and a 10-byte buffer, bytes 2 to 9 are copied and offset becomes 10.
            byte[] value = new byte[Length];
            Array.Copy(buffer, offset, value, 0, Length);
            hexTextBox1.Value = value;
            offset += Length;
        }

        /// <summary>
        /// バリデーション メソッドでは、指定バッファの必要アクセスサイズを計算し、
        /// 指定バッファが要求されるサイズ以上あることを確認します。
        /// </summary>
        /// <param name="buffer">バリデートするバイトバッファを指定します。</param>
        /// <param name="offset">バイトバッファの開始オフセット指定します。</param>
        /// <returns>すべての要素がバリデートに成功した場合に true、それ以外の場合は、false を返します。</returns>
        public override bool VerifyValue(byte[] buffer, ref int offset)
        {
            // Only counts the remaining bytes without reading them. With a 10-byte buffer, offset
            // 4 and Length 8, 6 < 8 gives false and offset stays 4. On success offset moves past
            // the field exactly as SetValue would.
            bool ok = (buffer.Length - offset) >= Length;
            if (ok)
            {
                offset += Length;
            }
            return ok;
        }

        #region 非公開イベント ハンドラ

        private void OnHexTextValueChanged(object o, EventArgs e)
        {
            // Relays hex box edits so that listeners on this control see them.
            OnValueChanged(e);
        }

        private void labelText_SizeChanged(object sender, EventArgs e)
        {
            SetControls();
        }

        #endregion 非公開イベント ハンドラ
    }
}
