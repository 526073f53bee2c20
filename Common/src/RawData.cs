/*
 * Wraps a byte array so it can be copied into and out of a shared byte buffer, shown as hex text,
 * handled as a fixed-size byte list and stored in XML. Deserialize copies a slice out of a buffer
 * and advances the caller's index, and Serialize copies Data back in at the index and advances it
 * by the data's length, so calls in sequence walk through one buffer. Data is a public field that
 * may be null; Length(), Count, the enumerators and the string forms then act as if it were empty,
 * while Serialize returns false. The XML form is comma-separated lowercase hex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;

namespace Common
{
	/// <summary>
	/// データを保持し、ByteSerializableで定義されているインタフェースを実装するだけの汎用クラス
	/// </summary>
	public class RawData : ByteSerializable, IList<byte>, IXmlSerializable
	{
		/// <summary>
		/// 値用変数
		/// </summary>
		public byte[] Data;

		/// <summary>
		/// 空のRawDataオブジェクトを作成します
		/// </summary>
		public RawData()
		{
			// Null Data means no content: Length() and Count report 0 and Serialize writes
			// nothing.
			this.Data = null;
		}
		/// <summary>
		/// byte[]用配列からRawDataオブジェクトを作成します
		/// </summary>
		/// <param name="data">使用するバイト配列</param>
		public RawData(byte[] data)
			: this(data, 0, data.Length)
		{
		}
		/// <summary>
		/// byte[]用配列からRawDataオブジェクトを作成します
		/// </summary>
		/// <param name="data">使用するバイト配列</param>
		/// <param name="offset">バイト配列のオフセット</param>
		/// <param name="length">サイズ</param>
		public RawData(byte[] data, int offset, int length)
		{
			try
			{
				// The bytes are copied, so later changes to the source array do not reach this
				// object; data of 10 bytes with offset 2 and length 3 gives Data holding data[2],
				// data[3] and data[4].
				this.Data = new byte[length];
				Array.Copy(data, offset, this.Data, 0, length);
			}
			catch (Exception e)
			{
				// A failed copy is printed and thrown on, so the caller never gets an object of
				// zeros or null Data in place of the source's bytes.
				Console.WriteLine(e);
				throw;
			}
		}
		/// <summary>
		/// 指定したサイズのデータを作成します
		/// </summary>
		/// <param name="length">サイズ</param>
		public RawData(int length)
		{
			// Allocates length bytes, all zero.
			this.Data = new byte[length];
		}

		/// <summary>
		/// byte配列から新しくRawData型の配列を作りデータを格納して返す
		/// </summary>
		/// <param name="data">byteデータ配列</param>
		/// <param name="index">dataのインデックスへのポインタ</param>
		/// <returns>新しいインスタンス</returns>
		public static RawData Deserialize(byte[] data, ref int index)
		{
			// Takes everything from index to the end of the buffer: with a 10-byte buffer and
			// index 4 it reads 6 bytes and leaves index at 10.
			return Deserialize(data, ref index, data.Length - index);
		}

		/// <summary>
		/// byte配列から新しくRawData型の配列を作りデータを格納して返す
		/// </summary>
		/// <param name="data">byteデータ配列</param>
		/// <param name="index">dataのインデックスへのポインタ</param>
		/// <param name="length">長さ</param>
		/// <returns>新しいインスタンス</returns>
		public static RawData Deserialize(byte[] data, ref int index, int length)
		{
			// Bad ranges return null and leave index unchanged, so the caller can detect the
			// failure and still knows its position.
			if (index < 0 || length < 0)
				return null;

			if (data.Length < index + length)
				return null;

			RawData rawData = new RawData(data, index, length);

			// Moving index only after the copy lets the next Deserialize call continue right after
			// this slice.
			index = index + length;

			return rawData;
		}

		public override bool Serialize(byte[] data, ref int index)
		{
			if (Data == null)
				return false;

			// Needs room for all of Data at index: 5 bytes at index 8 need a buffer of at least
			// 13, otherwise nothing is written and index stays where it was.
			if (data.Length < index + Data.Length)
				return false;

			Data.CopyTo(data, index);

			index = index + Data.Length;

			return true;
		}

		/// <summary>
		/// 保持するデータのサイズ(Byte単位)を返すオーバーライドメソッド
		/// </summary>
		/// <returns>データのサイズ</returns>
		public override int Length()
		{
			// Null counts as zero bytes, matching Count.
			if (Data == null) return 0;
			return Data.Length;
		}

		/// <summary>
		/// ToStringのオーバーライドメソッド
		/// </summary>
		/// <returns>16進数でスペース区切りされたデータ</returns>
		public override string ToString()
		{
			return ToString(' ');
		}
		/// <summary>
		/// 区切りを指定できるToStringオーバーライドメソッド
		/// </summary>
		/// <param name="split">区切り</param>
		/// <returns>16進数で区切りされたデータ</returns>
		public string ToString(char split)
		{
			StringBuilder str = new StringBuilder();

			// Separators go only between bytes: {0x0A, 0xFF} with ' ' gives "0A FF", and null or
			// empty Data gives an empty string.
			if (Data != null && Data.Length > 0)
			{
				str.Append(Data[0].ToString("X2"));
				for (int i = 1; i < Data.Length; i++)
				{
					str.Append(split);
					str.Append(Data[i].ToString("X2"));
				}
			}

			return str.ToString();
		}

		/// <summary>
		/// byte列を区切り文字で並べたStringを作る
		/// </summary>
		/// <param name="data">byte配列</param>
		/// <param name="index">開始位置</param>
		/// <param name="length">長さ</param>
		/// <param name="separator">各バイトの後に付ける区切り文字</param>
		/// <returns>16進数で区切りされたデータ</returns>
		public static string BytesToString(byte[] data, int index, int length, string separator = " ")
		{
			if (data == null)
				throw new ArgumentNullException();
			if (separator == null)
				throw new ArgumentException();
			if (index < 0 || length < 0)
				throw new ArgumentOutOfRangeException("Index, Lengthが配列の範囲外です");
			if (data.Length < index + length)
				throw new ArgumentOutOfRangeException("Index, Lengthが配列の範囲外です");

			// Unlike ToString(char), the separator follows every byte, the last one included:
			// bytes 0x01 and 0x02 with " " give "01 02 ".
			int len = index + length;
			StringBuilder dst = new StringBuilder();
			for (int i = index; i < len; i++)
			{
				dst.Append(String.Format("{0:X2}", data[i]));
                dst.Append(separator);
			}

			return dst.ToString();
		}

		#region IList<byte> メンバ

        /// <summary>
        /// The list has a fixed size: Add, Clear, Remove, Insert and RemoveAt throw, while the
        /// indexer can still overwrite single bytes.
        /// </summary>
        public void Add(byte item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(byte item)
        {
            return Data != null && Data.Contains(item);
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool Remove(byte item)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(byte[] array, int arrayIndex)
        {
            // Null Data copies nothing, as Count is zero.
            if (Data != null)
            {
                Array.Copy(Data, 0, array, arrayIndex, Data.Length);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Iteration is bounded by Count, so null Data yields no items rather than throwing.
            for (int i = 0; i < Count; i++)
            {
                yield return Data[i];
            }
        }

        IEnumerator<byte> IEnumerable<byte>.GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return Data[i];
            }
        }

        public int Count
        {
            get 
            {
                if (Data == null)
                    return 0;
                return Data.Length;
            }
        }

        public bool IsFixedSize
        {
            get
            {
                return true;
            }
        }

        public byte this[int index]
        {
            get
            {
                // Reads Data directly with no null check, so index must lie within 0 to Count - 1.
                return Data[index];
            }
            set
            {
                Data[index] = value;
            }
        }

        public int IndexOf(byte item)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Data[i] == item)
                    return i;
            }

            return -1;
        }

        public void Insert(int index, byte item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IXmlSerializable メンバ

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // An empty element such as <x /> means null Data; the reader is moved past it so the
            // caller's next read starts at the following node.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                Data = null;
                return;
            }

            reader.ReadStartElement();

            // Expects comma-separated hex bytes as WriteXml writes them: "0a,ff" gives {0x0A,
            // 0xFF}, and Convert.ToByte with base 16 also accepts uppercase digits.
            string s = reader.ReadString();
            // Empty text is an empty array; Split would make it one token that fails to parse.
            string[] strs = (s.Length == 0) ? new string[0] : s.Split(',');
            byte[] data = new byte[strs.Length];
            try
            {
                for (int i = 0; i < strs.Length; i++)
                {
                    data[i] = Convert.ToByte(strs[i], 16);
                }
            }
            catch
            {
                // Any token that is not valid hex turns the whole value into null Data rather than
                // a partial array, and the end tag is still consumed below.
                data = null;
            }
            Data = data;

            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Null Data and empty Data both produce no text content.
            if (Data != null)
            {
                StringBuilder sb = new StringBuilder();

                if (Data.Length > 0)
                {
                    // Lowercase two-digit hex joined by commas, so {0x0A, 0xFF} becomes "0a,ff",
                    // which ReadXml parses back to the same bytes.
                    sb.Append(Data[0].ToString("x2"));
                }
                for (int i = 1; i < Data.Length; i++)
                {
                    sb.Append(",");
                    sb.Append(Data[i].ToString("x2"));
                }

                writer.WriteString(sb.ToString());
            }
        }

        #endregion
    }
}
