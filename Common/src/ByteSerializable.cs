using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// バイト用のシリアライザブルクラス
    /// </summary>
    public abstract class ByteSerializable
    {
        /// <summary>
        /// データを可変長配列に配置する
        /// </summary>
        /// <param name="data">オフセットから配置するビッグエンディアンの可変長配列</param>
        /// <param name="offset">書き込みを開始するオフセット</param>
        /// <returns>データの配置に成功した場合はtrue、それ以外の場合はfalse</returns>
        public abstract bool Serialize(byte[] data, ref int offset);

        /// <summary>
        /// このオブジェクトのサイズを返す
        /// </summary>
        /// <returns>バイト数</returns>
        public abstract int Length();

        /// <summary>
        /// データを可変長配列にして返す
        /// </summary>
        /// <returns>シリアル化した配列（失敗時はnull）</returns>
        public byte[] Serialize()
        {
            // The buffer is sized by Length(), so the overriding Serialize must write no more than
            // that many bytes starting at offset 0.
            byte[] data = new byte[Length()];
            int offset = 0;
            if (Serialize(data, ref offset))
            {
                return data;
            }
            return null;
        }

        /// <summary>
        /// ホストからネットワークへ変換（index + 2 つのindexにビッグエンディアンでそれぞれ配置）
        /// ネットワークは常にビッグエンディアンで動作する
        /// ホストバイオーダーがリトルエンディアンなら反転する
        /// </summary>
        /// <param name="data">配列</param>
        /// <param name="index">配置する場所</param>
        /// <param name="value">配置する値</param>
        public static void HtoN16(byte[] data, int index, ushort value)
        {
            Array.Copy(HtoN16(value), 0, data, index, 2);
        }

        /// <summary>
        /// ホスト to ネットワーク変換
        /// </summary>
        /// <param name="data">配列</param>
        /// <param name="index">配置する場所</param>
        /// <param name="value">配置する値</param>
        public static void HtoN16(IList<byte> data, int index, ushort value)
        {
            //ビットの反転が必要
            byte[] b = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                // Network order is big-endian: 0x1234 on a little-endian host becomes bytes 12 34.
                Array.Reverse(b);
            }
            foreach (var d in b)
            {
                // Always writes two bytes starting at index; the caller must provide room.
                data[index++] = d;
            }
        }

        /// <summary>
        /// ホストからネットワークへ変換（16ビット）
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>変換した値（配列）</returns>
        public static byte[] HtoN16(ushort value)
        {
            byte[] b = BitConverter.GetBytes(value);
            //ホストバイオーダーがリトル...は逆にする
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(b);
            }
            return b;
        }

        /// <summary>
        /// ホストからネットワークへ変換（32ビット）
        /// </summary>
        /// <param name="data">変換して書き出す配列</param>
        /// <param name="index">データを書き出す位置</param>
        /// <param name="value">ホストエンディアンの整数</param>
        public static void HtoN32(IList<byte> data, int index, uint value)
        {
            //ホストリトル
            if (BitConverter.IsLittleEndian)
            {
                //ビッグエンディアン
                data[index] = (byte)(value >> 24);
                data[index + 1] = (byte)(value >> 16);
                data[index + 2] = (byte)(value >> 8);
                data[index + 3] = (byte)(value);
            }
            else//ホストビッグ
            {
                // Shifts do not depend on the host order, so network order is written the same way.
                data[index] = (byte)(value >> 24);
                data[index + 1] = (byte)(value >> 16);
                data[index + 2] = (byte)(value >> 8);
                data[index + 3] = (byte)(value);
            }
        }

        /// <summary>
        /// ホストからネットワークへ変換（32ビット）
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>変換した値</returns>
        public static byte[] HtoN32(uint value)
        {
            byte[] b = BitConverter.GetBytes(value);
            //ホストバイオーダーがリトルなら反転
            //リトルエンディアン→ネットワークに変換
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(b);
            }
            return b;
        }

        /// <summary>
        /// ホストからマキシムへ変換（16ビット）
        /// </summary>
        /// <param name="data">配列</param>
        /// <param name="index">格納するインデックス</param>
        /// <param name="value">値</param>
        public static void HtoM16(byte[] data, int index, ushort value)
        {
            Array.Copy(HtoM16(value), 0, data, index, 2);
        }

        /// <summary>
        /// ホストからマキシムへ変換（16ビット）
        /// </summary>
        /// <param name="data">配列</param>
        /// <param name="index">格納するインデックス</param>
        /// <param name="value">値</param>
        public static void HtoM16(IList<byte> data, int index, ushort value)
        {
            byte[] b = BitConverter.GetBytes(value);
            // The "Maxim" order is little-endian: 0x1234 becomes bytes 34 12 on any host.
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(b);
            }
            foreach (var d in b)
            {
                data[index++] = d;
            }
        }

        /// <summary>
        /// ホストからマキシムへ変換（16ビット）
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>変換した値（配列）</returns>
        public static byte[] HtoM16(ushort value)
        {
            byte[] b = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(b);
            }
            return b;
        }

        /// <summary>
        /// ホストからマキシムへ変換
        /// </summary>
        /// <param name="value">ホストエンディアンの値</param>
        /// <returns>マキシムエンディアンに変換された値</returns>
        public static byte[] HtoM32(uint value)
        {
            byte[] b = new byte[4];
            HtoM32(b, 0, value);
            return b;
        }

        /// <summary>
        /// ホストからマキシムへ変換
        /// </summary>
        /// <param name="data">オフセットから配置する可変長配列/セットされる値</param>
        /// <param name="index">インデックス</param>
        /// <param name="value">ホストエンディアンの値</param>
        public static void HtoM32(IList<byte> data, int index, uint value)
        {
            // Max little
            // Host little
            if (BitConverter.IsLittleEndian)
            {
                data[index] = (byte)(value);
                data[index + 1] = (byte)(value >> 8);
                data[index + 2] = (byte)(value >> 16);
                data[index + 3] = (byte)(value >> 24);
            }
            else//Max little
            {
                // Shifts do not depend on the host order, so little-endian is written the same way.
                data[index] = (byte)(value);
                data[index + 1] = (byte)(value >> 8);
                data[index + 2] = (byte)(value >> 16);
                data[index + 3] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// ネットワークからホストへ変換
        /// </summary>
        /// <param name="data">可変長配列</param>
        /// <param name="index">オフセット先</param>
        /// <returns>ホストバイトオーダーの値</returns>
        public static UInt16 NtoH16(byte[] data, int index)
        {
            //0バイト目　0xAB
            //1バイト目　0xCD
            //0xABCDを取り戻すらしい
            return (ushort)((data[index] << 8) + data[index + 1]);
        }

        /// <summary>
        /// ネットワークからホストへ変換
        /// </summary>
        /// <param name="data">可変長配列</param>
        /// <param name="index">オフセット先</param>
        /// <returns>ホストバイトオーダーの値</returns>
        public static UInt16 NtoH16(IList<byte> data, int index)
        {
            //0バイト目　0xAB
            //1バイト目　0xCD
            //0xABCDを取り戻すらしい
            return (ushort)((data[index] << 8) + data[index + 1]);
        }

        /// <summary>
        /// ネットワークからホストへ変換
        /// </summary>
        /// <param name="data">データ（ビッグエンディアンの配列）</param>
        /// <param name="index">オフセット（読み込む開始先）</param>
        /// <returns>ホスト用データ</returns>
        public static UInt32 NtoH32(IList<byte> data, int index)
        {
            // Reads four bytes as big-endian regardless of host order, for example 12 34 56 78
            // becomes 0x12345678.
            return ((UInt32)data[index] << 24) + ((UInt32)data[index + 1] << 16) + ((UInt32)data[index + 2] << 8) + data[index + 3];
        }

        /// <summary>
        /// ネットワークからホストへ変換
        /// </summary>
        /// <param name="data">データ（リファレンス番号）</param>
        /// <param name="index">オフセット（読み込む開始先）</param>
        /// <returns>ホスト用データ</returns>
        public static UInt32 NtoH32(byte[] data, int index)
        {
            return ((UInt32)data[index] << 24) + ((UInt32)data[index + 1] << 16) + ((UInt32)data[index + 2] << 8) + data[index + 3];
        }

        /// <summary>
        /// マキシムからホストへ変換（16ビット）
        /// </summary>
        /// <param name="data">配列</param>
        /// <param name="index">取得先</param>
        /// <returns>値</returns>
        public static UInt16 MtoH16(byte[] data, int index)
        {
            //0バイト目　0xAB
            //1バイト目　0xCD
            //0xCDABを取り戻すらしい？
            return (ushort)(data[index] + (data[index + 1] << 8));
        }

        /// <summary>
        /// マキシムからホストへ変換（16ビット）
        /// </summary>
        /// <param name="data">配列</param>
        /// <param name="index">取得先</param>
        /// <returns>値</returns>
        public static UInt16 MtoH16(IList<byte> data, int index)
        {
            //0バイト目　0xAB
            //1バイト目　0xCD
            //0xCDABを取り戻すらしい？
            return (ushort)(data[index] + (data[index + 1] << 8));
        }

        /// <summary>
        /// マキシムからホストへ変換する
        /// </summary>
        /// <param name="data">マキシムエンディアンの配列</param>
        /// <param name="index">変換を開始する配列のポインタ</param>
        /// <returns>ホストエンディアンの値</returns>
        public static UInt32 MtoH32(byte[] data, int index)
        {
            return ((UInt32)data[index]
                                + ((UInt32)data[index + 1] << 8)
                                + ((UInt32)data[index + 2] << 16)
                                + ((UInt32)data[index + 3] << 24));
        }

        /// <summary>
        /// マキシムからホストへ変換する
        /// </summary>
        /// <param name="data">マキシムエンディアンの配列</param>
        /// <param name="index">変換を開始する配列のポインタ</param>
        /// <returns>ホストエンディアンの値</returns>
        public static UInt32 MtoH32(IList<byte> data, int index)
        {
            return ((UInt32)data[index]
                                + ((UInt32)data[index + 1] << 8)
                                + ((UInt32)data[index + 2] << 16)
                                + ((UInt32)data[index + 3] << 24));
        }

        /// <summary>
        /// 列挙型のすべての値のビットをvalueから取り除き、
        /// 残るビットがなければtrueを返す
        /// </summary>
        /// <param name="type">列挙型</param>
        /// <param name="value">特定の値</param>
        /// <returns>すべてのビットが列挙型で定義されている場合はtrue</returns>
        public static bool IsFlagDefined(Type type, byte value)
        {
            if (type == null)
            {
                throw new ArgumentNullException();
            }
            else if (!(type.IsEnum))
            {
                throw new ArgumentException(
                    string.Format("{0}は列挙型ではありません", type));
            }
            // Each enum value is cast to byte, so bits above the lowest 8 in member values are
            // ignored. For an enum with members 1 and 4, value 5 gives true and value 7 gives
            // false.
            foreach (var t in Enum.GetValues(type))
            {
                value &= (byte)~(byte)Convert.ToInt64(t);
            }
            return (value == 0);
        }
    }
}
