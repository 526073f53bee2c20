/*
 * Hex byte editor whose byte count may vary between MinimumLength and MaximumLength. Text shows
 * each byte as two hex digits joined by splitChar, and the byte array val and count length are
 * kept in step with it by the Value setter, SetValue, SetLength, InsertAt and RemoveAt. Right at
 * the end grows the value, Space inserts a zero byte, and Back or Delete remove one, each within
 * the limits and raising ValueChanged and LengthChanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace SCAN.UITools {
	public class VariableLengthHexTextBox : HexTextBox {
		protected int maximumLength;
		protected int minimumLength;

		[DefaultValue(8)]
		[Browsable(true)]
		public int MaximumLength {
			get { return maximumLength; }
			set {
				// A maximum below the minimum pulls the minimum down; longer content is cut to its
				// leading bytes.
				if (value > 0 && value != maximumLength) {
					if (value < minimumLength)
						minimumLength = value;
					if (length > value) {
						SetLength(value);
						OnLengthChanged(null);
					}
					maximumLength = value;
				}
			}
		}
		[DefaultValue(1)]
		[Browsable(true)]
		public int MinimumLength {
			get { return minimumLength; }
			set {
				// A minimum above the maximum pushes the maximum up; shorter content is padded
				// with zero bytes.
				if (value > 0 && value != minimumLength) {
					if (value > maximumLength)
						maximumLength = value;
					if (length < value) {
						SetLength(value);
						OnLengthChanged(null);
					}
					minimumLength = value;
				}
			}
		}
		public override byte[] Value {
			get { return base.Value; }
			set {
				if (value == null)
					return;
				// Arrays outside the limits are ignored and Text is unchanged.
				if (value.Length >= minimumLength && value.Length <= maximumLength) {
					byte[] b = new byte[value.Length];
					value.CopyTo(b, 0);
					string format;

					// With littleEndian set, val and Text hold the bytes reversed: {12,34} shows
					// as 34 then 12.
					if (littleEndian)
						Array.Reverse(b);
					if (upper)
						format = "X2";
					else
						format = "x2";

					StringBuilder sb = new StringBuilder();
					val = b;
					sb.Append(val[0].ToString(format));
					for (int i = 1; i < value.Length; i++) {
						sb.Append(splitChar);
						sb.Append(val[i].ToString(format));
					}
					Text = sb.ToString();
					if (length != value.Length) {
						length = value.Length;
						OnLengthChanged(new EventArgs());
					}
				}
			}
		}

		[Description("Length変更時に発生します")]
		public event System.EventHandler LengthChanged;

		public VariableLengthHexTextBox()
			: base() {
			maximumLength = 8;
			minimumLength = 1;
		}
		/// <summary>
		/// Normalises case, splits on splitChar and parses each piece as hex; a wrong piece count
		/// or unparsable piece (such as "1FF", which overflows a byte) returns null.
		/// </summary>
		protected override string SetValue(string s) {
			if (upper)
				s = s.ToUpper();
			else
				s = s.ToLower();
			string[] sv = s.Split(splitChar);
			if (sv.Length < minimumLength || sv.Length > maximumLength)
				s = null;
			else {
				byte[] bs = new byte[sv.Length];
				try {
					for (int i = 0; i < sv.Length; i++) {
						bs[i] = Convert.ToByte(sv[i], 16);
					}
					val = bs;
					// Compared before Length is assigned so LengthChanged fires only on a real
					// change, after ValueChanged.
					bool changeLength = (Length != sv.Length);
					Length = sv.Length;
					OnValueChanged(new EventArgs());
					if (changeLength)
						OnLengthChanged(new EventArgs());
				} catch {
					s = null;
				}
			}
			return s;
		}
		/// <summary>
		/// Copies the leading min(l, val.Length) bytes into a zero-filled array: {AA,BB,CC} becomes
		/// {AA,BB} for l=2, {AA,BB,CC,00,00} for l=5. Raises no events; callers do.
		/// </summary>
		protected virtual void SetLength(int l) {
			byte[] b = new byte[l];
			int length = val.Length;
			if (l < length)
				length = l;
			Array.Copy(val, 0, b, 0, length);
			StringBuilder sb = new StringBuilder();
			string format;
			if (upper)
				format = "X2";
			else
				format = "x2";
			sb.Append(b[0].ToString(format));
			for (int i = 1; i < l; i++) {
				sb.Append(splitChar);
				sb.Append(b[i].ToString(format));
			}
			this.length = l;
			val = b;
			Text = sb.ToString();
			SetWidth();
		}
		/// <summary>
		/// Shifts bytes from byteIndex right: {AA,BB} with InsertAt(00,1) gives {AA,00,BB}. The
		/// loop's bound uses the old length, which is the new last index.
		/// </summary>
		protected virtual void InsertAt(byte b, int byteIndex) {
			byte[] nv = new byte[Length + 1];
			Array.Copy(val, 0, nv, 0, byteIndex);
			Array.Copy(val, byteIndex, nv, byteIndex + 1, Length - byteIndex);
			nv[byteIndex] = b;
			StringBuilder sb = new StringBuilder();
			string format;
			if (upper)
				format = "X2";
			else
				format = "x2";
			sb.Append(nv[0].ToString(format));
			for (int i = 1; i <= this.length; i++) {
				sb.Append(splitChar);
				sb.Append(nv[i].ToString(format));
			}
			this.length++;
			val = nv;
			Text = sb.ToString();
			SetWidth();
			this.OnValidated(new EventArgs());
		}
		/// <summary>
		/// Removes one byte: {AA,BB,CC} with RemoveAt(0) gives {BB,CC}; an out-of-range index
		/// changes nothing.
		/// </summary>
		protected virtual void RemoveAt(int byteIndex) {
			byte[] nv = new byte[Length - 1];
			if (byteIndex < 0 || byteIndex >= val.Length)
				return;
			Array.Copy(val, 0, nv, 0, byteIndex);
			Array.Copy(val, byteIndex + 1, nv, byteIndex, Length - byteIndex - 1);
			StringBuilder sb = new StringBuilder();
			string format;
			if (upper)
				format = "X2";
			else
				format = "x2";
			sb.Append(nv[0].ToString(format));
			for (int i = 1; i < this.length - 1; i++) {
				sb.Append(splitChar);
				sb.Append(nv[i].ToString(format));
			}
			this.length--;
			val = nv;
			Text = sb.ToString();
			SetWidth();
			this.OnValidated(new EventArgs());
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			if (e.Handled == false) {
				if (e.KeyCode == Keys.Right) {
					// The key is swallowed even at the maximum, so the caret cannot leave the last
					// byte.
					if (SelectionStart == Text.Length - 1) {
						if (Length < maximumLength) {
							Length++;
							SelectionStart = GetTextIndex(Length - 1);
							OnValueChanged(null);
							OnLengthChanged(null);
						}
						e.SuppressKeyPress = true;
						e.Handled = true;
					}
				} else if (e.KeyCode == Keys.Space) {
					if (Length < maximumLength) {
						int now = SelectionStart;
						int index = GetByteIndex(SelectionStart);
						InsertAt(0, index);
						SelectionStart = now;
						OnValueChanged(null);
						OnLengthChanged(null);
					}
					e.SuppressKeyPress = true;
					e.Handled = true;
				} else if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete) {
					if (Length > minimumLength) {
						int now = SelectionStart;
						int index = GetByteIndex(SelectionStart);
						// Deleting the last byte moves the caret back three characters, two digits
						// plus one separator, onto the new last byte.
						if (index == Length - 1)
							now -= 3;
						RemoveAt(index);
						SelectionStart = now;
						OnValueChanged(null);
						OnLengthChanged(null);
						e.SuppressKeyPress = true;
						e.Handled = true;
					}
				}
			}
			// Runs for every key; keys marked handled above arrive with Handled set.
			base.OnKeyDown(e);
		}
		protected virtual void OnLengthChanged(EventArgs e) {
			if (LengthChanged != null)
				LengthChanged(this, e);
		}
	}
}
