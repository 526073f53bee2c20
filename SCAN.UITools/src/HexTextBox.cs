using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace SCAN.UITools {
	/// <summary>
	/// Hex byte editor: Length bytes shown as two hex digits each, separated by SplitChar.
	/// </summary>
	public class HexTextBox : TextBox {
		protected int length = 1;
		/// <summary>
		/// Bytes in display order; Value reverses them when littleEndian is set.
		/// </summary>
		protected byte[] val = new byte[1];
		protected bool littleEndian;
		protected bool upper;
		protected char splitChar = ' ';

		public virtual byte[] Value {
			get {
				byte[] b = (byte[])val.Clone();
				if (littleEndian)
					Array.Reverse(b);
				return b;
			}
			set {
				// Only exactly Length bytes are taken; anything else is ignored.
				if (value == null || value.Length != length)
					return;
				byte[] b = (byte[])value.Clone();
				if (littleEndian)
					Array.Reverse(b);
				Text = Format(b);
			}
		}

		[DefaultValue(1)]
		[Browsable(true)]
		public int Length {
			get { return length; }
			set {
				// Keeps the leading bytes and pads zeros, as VariableLengthHexTextBox.SetLength does.
				if (value > 0 && value != length) {
					byte[] b = new byte[value];
					Array.Copy(val, b, Math.Min(value, val.Length));
					length = value;
					val = b;
					base.Text = Format(val);
					SetWidth();
				}
			}
		}

		[DefaultValue(false)]
		[Browsable(true)]
		public bool LittleEndian {
			get { return littleEndian; }
			set {
				// Value stays the same, so the shown bytes turn round.
				if (littleEndian != value) {
					littleEndian = value;
					Array.Reverse(val);
					base.Text = Format(val);
				}
			}
		}

		[DefaultValue(' ')]
		[Browsable(true)]
		public char SplitChar {
			get { return splitChar; }
			set {
				splitChar = value;
				base.Text = Format(val);
			}
		}

		[DefaultValue(false)]
		[Browsable(true)]
		public bool Upper {
			get { return upper; }
			set {
				upper = value;
				base.Text = Format(val);
			}
		}

		/// <summary>
		/// The byte under the caret.
		/// </summary>
		public int SelectedOffset {
			get { return GetByteIndex(SelectionStart); }
		}

		/// <summary>
		/// Text that is not Length hex bytes split by SplitChar is refused and the box keeps its
		/// text.
		/// </summary>
		public override string Text {
			get { return base.Text; }
			set {
				string s = SetValue(value);
				if (s != null)
					base.Text = s;
			}
		}

		public event EventHandler ValueChanged;

		public HexTextBox()
			: base() {
			base.Text = Format(val);
			SetWidth();
		}

		protected virtual void OnValueChanged(EventArgs e) {
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		/// <summary>
		/// Stores the bytes of s and raises ValueChanged. Returns the text to show, or null when s
		/// is not exactly Length hex bytes split by SplitChar.
		/// </summary>
		protected virtual string SetValue(string s) {
			if (s == null)
				return null;
			string[] sv = s.Split(splitChar);
			if (sv.Length != length)
				return null;
			byte[] bs = new byte[sv.Length];
			try {
				for (int i = 0; i < sv.Length; i++) {
					bs[i] = Convert.ToByte(sv[i], 16);
				}
			} catch {
				return null;
			}
			val = bs;
			OnValueChanged(new EventArgs());
			return Format(val);
		}

		/// <summary>
		/// Fits the width to the text.
		/// </summary>
		protected void SetWidth() {
			Width = TextRenderer.MeasureText(base.Text + "0", Font).Width + 8;
		}

		/// <summary>
		/// Two digits and a separator make one byte's three characters.
		/// </summary>
		protected int GetTextIndex(int byteIndex) {
			return byteIndex * 3;
		}

		protected int GetByteIndex(int textIndex) {
			return textIndex / 3;
		}

		/// <summary>
		/// A hex digit overwrites the digit at the caret, which then moves on past separators;
		/// other characters change nothing.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e) {
			base.OnKeyPress(e);
			if (e.Handled)
				return;
			e.Handled = true;
			if (!Uri.IsHexDigit(e.KeyChar))
				return;
			int pos = SelectionStart;
			if (pos % 3 == 2)
				pos++;
			if (pos >= base.Text.Length)
				return;
			StringBuilder sb = new StringBuilder(base.Text);
			sb[pos] = e.KeyChar;
			Text = sb.ToString();
			pos++;
			if (pos % 3 == 2)
				pos++;
			SelectionStart = Math.Min(pos, base.Text.Length);
			SelectionLength = 0;
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete) {
				e.SuppressKeyPress = true;
				e.Handled = true;
			}
			base.OnKeyDown(e);
		}

		private string Format(byte[] b) {
			string format = upper ? "X2" : "x2";
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < b.Length; i++) {
				if (i > 0)
					sb.Append(splitChar);
				sb.Append(b[i].ToString(format));
			}
			return sb.ToString();
		}
	}
}
