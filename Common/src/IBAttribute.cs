/*
 * Keeps per-code metadata for IBCode values and turns raw byte values of those codes into readable
 * text. The static constructor reflects over IBCode once and stores each field's IBAttribute in
 * AttributeList, which GetAttribute and ValueToString then read. ValueToString checks the byte
 * count against the attribute's Length, decodes the bytes in a case per code, and falls back to
 * space-separated hex when a code has no case or its bytes match no known form. Values of codes
 * with no attribute, or with a byte count that does not fit, come back as hex followed by an
 * unknown marker. ConvertToInterval decodes the packed one-byte interval that the hello and route
 * record config cases use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Common
{
    /// <summary>
    /// Only one IBAttribute is allowed per field, so the single GetCustomAttribute lookup in the
    /// static constructor never meets two candidates on one enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class IBAttribute : System.Attribute
    {
        public IBSupportedFlag Supported { get; protected set; }
        /// <summary>
        /// The expected byte count of a value for this code; ValueToString treats 0 as any size.
        /// </summary>
        public uint Length { get; protected set; }
        /// <summary>
        /// Defaults to an empty string when the enum member's attribute gives no text.
        /// </summary>
        public string Description { get; protected set; }

        public IBAttribute(IBSupportedFlag flag, uint length, string description = "")
        {
            this.Supported = flag;
            this.Length = length;
            this.Description = description;
        }

        /// <summary>
        /// The static constructor fills this table before GetAttribute or ValueToString can read
        /// it.
        /// </summary>
        public static readonly Dictionary<IBCode, IBAttribute> AttributeList;
        static IBAttribute()
        {
            AttributeList = new Dictionary<IBCode, IBAttribute>();

            // The table is filled once, from each IBCode member that carries an IBAttribute; a
            // member without one stays out and its values fall through to the unknown hex output.
            foreach (FieldInfo fi in typeof(IBCode).GetFields())
            {
                // Each field is handled in its own try, so a failure is swallowed and the
                // remaining fields still load; if two member names share one value, Add throws on
                // the second and the first one's attribute stays.
                try
                {
                    IBAttribute att = System.Attribute.GetCustomAttribute(fi, typeof(IBAttribute)) as IBAttribute;
                    if (att != null)
                    {
                        // The code is taken by parsing the field name, so it gives the enum value
                        // as it stands.
                        IBCode c = (IBCode)Enum.Parse(typeof(IBCode), fi.Name);
                        AttributeList.Add(c, att);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns null for a code with no table entry, because TryGetValue leaves the out value at
        /// its default.
        /// </summary>
        public static IBAttribute GetAttribute(IBCode ib)
        {
            IBAttribute ret;
            IBAttribute.AttributeList.TryGetValue(ib, out ret);
            return ret;
        }

        public static string ValueToString(IBCode ib, IList<byte> value)
        {
            // A null value yields null rather than text, and this check comes before any table
            // lookup.
            if (value == null)
            {
                return null;
            }

            StringBuilder str = new StringBuilder();
            IBAttribute attr = null;
            // attr stays null for a code that has no entry, which sends the value straight to the
            // unknown output.
            IBAttribute.AttributeList.TryGetValue(ib, out attr);

            if (attr != null)
            {
                // A Length of 0 lets a value of any size through, while any other Length must
                // match the byte count exactly, or the value is shown as unknown hex; the
                // fixed-offset reads below rely on this check.
                if ((attr.Length == 0) || ((uint)value.Count == attr.Length))
                {
                    //個別処理
                    switch (ib)
                    {
                        //PHYプリアンブル設定
                        case IBCode.PhyPreambleConfig:
                            // Both fields are stored in units of 4 bits, e.g. bytes 0x08 and 0x02
                            // give "Length: 32 bit, Detection 8 bit".
                            str.Append(string.Format("Length: {0:d} bit, Detection {1:d} bit", value[0] * 4, value[1] * 4));
                            break;

                        //MAC自分のパンID
                        case IBCode.MacPanId:
                            // The PAN id is shown as four lowercase hex digits, e.g. 0x12ab gives
                            // "12ab".
                            str.Append(ByteSerializable.MtoH16(value, 0).ToString("x4"));
                            break;

                        // The short address uses the same four-digit hex form as the PAN id.
                        case IBCode.MacShortAddress:
                            str.Append(ByteSerializable.MtoH16(value, 0).ToString("x4"));
                            break;


                        // Every byte becomes two hex digits and the bytes are joined with colons,
                        // e.g. "00:1a:2b:...".
                        case IBCode.MacIeeeAddress:
                            str.Append(value[0].ToString("x2"));
                            for (int i = 1; i < value.Count; i++)
                            {
                                str.Append(":");
                                str.Append(value[i].ToString("x2"));
                            }
                            break;

                        case IBCode.NwkNodeType:

                            // A node type byte other than 0, 1 or 2 appends nothing, and the empty
                            // result then falls to the plain hex output below.
                            switch (value[0])
                            {
                                case 0:
                                    str.Append("Gw");
                                    break;

                                case 1:
                                    str.Append("Bs");
                                    break;

                                case 2:
                                    str.Append("Router");
                                    break;
                            }
                            break;

                        // Two 16-bit values are read, at offsets 0 and 2, and there is no space
                        // after "PAN", e.g. "Addr 0001, PAN12ab".
                        case IBCode.NwkAddress:
                            str.Append("Addr ");
                            str.Append(ByteSerializable.MtoH16(value, 0).ToString("x4"));
                            str.Append(", PAN");
                            str.Append(ByteSerializable.MtoH16(value, 2).ToString("x4"));
                            break;

                        // Byte 0 is a packed interval, byte 1 a spread out of 256, and byte 2
                        // holds flag bits, e.g. {0x21, 64, 0x03} gives "Interval 95 [s], Random
                        // sread 64/256, Proactive Reactive".
                        case IBCode.NwkHelloConfig:
                            str.Append("Interval ");
                            str.Append(ConvertToInterval(value[0]));
                            str.Append(" [s], Random sread ");
                            str.Append(value[1]);
                            str.Append("/256,");

                            if ((value[2] & 0x01) != 0)
                            {
                                str.Append(" Proactive");
                            }
                            if ((value[2] & 0x02) != 0)
                            {
                                str.Append(" Reactive");
                            }
                            break;

                        // The layout is the same as the hello config, with two more flag bits in
                        // byte 2 and a fourth byte appended as a plain decimal after "NOR".
                        case IBCode.NwkRrecConfig:
                            str.Append("Interval ");
                            str.Append(ConvertToInterval(value[0]));
                            str.Append(" [s], Random sread ");
                            str.Append(value[1]);
                            str.Append("/256,");

                            if ((value[2] & 0x01) != 0)
                            {
                                str.Append(" Proactive");
                            }
                            if ((value[2] & 0x02) != 0)
                            {
                                str.Append(" Reactive");
                            }
                            if ((value[2] & 0x04) != 0)
                            {
                                str.Append(" Optimize");
                            }
                            if ((value[2] & 0x08) != 0)
                            {
                                str.Append(" Aggregate");
                            }

                            str.Append(", NOR ");
                            str.Append(value[3]);
                            break;

                        // Both retransmit codes share one layout: byte 0 is zero for Off and any
                        // other value for On, then a retransmit count and a backoff in
                        // milliseconds.
                        case IBCode.NwkUpRetransmitConfig:
                        case IBCode.NwkDownRetransmitConfig:
                            if (value[0] == 0)
                            {
                                str.Append("Off, Link retransmit ");
                            }
                            else
                            {
                                str.Append("On, Link retransmit ");
                            }
                            str.Append(value[1]);
                            str.Append(", Backoff ");
                            str.Append(value[2]);
                            str.Append(" [ms]");
                            break;

                        // A metric byte above 2 leaves the text empty, so the value falls to the
                        // plain hex output.
                        case IBCode.NwkLinkMetricConfig:
                            switch (value[0])
                            {
                                case 0:
                                    str.Append("Packet error rate");
                                    break;

                                case 1:
                                    str.Append("Rssi");
                                    break;

                                case 2:
                                    str.Append("Hop conut");
                                    break;
                            }
                            break;

                        case IBCode.NwkBroadCastJitter:
                            str.Append(value[0]);
                            str.Append(" [ms]");
                            break;

                        // Path cost is appended in decimal, not hex, with no unit.
                        case IBCode.NwkPathCost:
                            str.Append(ByteSerializable.MtoH16(value, 0));
                            break;

                        case IBCode.NwkSleepCycle:
                            // Sleep cycle is kept in 20 ms steps, e.g. 5 shows as "100 [ms]".
                            str.Append(value[0] * 20);
                            str.Append(" [ms]");
                            break;

                        case IBCode.NwkUpDataStat:
                        case IBCode.NwkDownDataStat:
                        case IBCode.NwkRrecStat:
                        case IBCode.NwkHelloStat:
                            // The five counters are 32-bit values at byte offsets 0, 4, 8, 12 and
                            // 16, so this code needs a value of at least 20 bytes.
                            str.Append("送信・中継成功 ");
                            str.Append(ByteSerializable.MtoH32(value, 0));
                            str.Append(", 受信 ");
                            str.Append(ByteSerializable.MtoH32(value, 4));
                            str.Append(", 送信要求 ");
                            str.Append(ByteSerializable.MtoH32(value, 8));

                            str.Append(", 受信通知 ");
                            str.Append(ByteSerializable.MtoH32(value, 12));

                            str.Append(", 送信・中継失敗 ");
                            str.Append(ByteSerializable.MtoH32(value, 16));
                            break;

                        // The delay is read as a 16-bit value starting at offset 1, right after
                        // the on/off byte.
                        case IBCode.NwkTurtleConfig:
                            if (value[0] == 0)
                            {
                                str.Append("Off, Delay ");
                            }
                            else
                            {
                                str.Append("On, Delay ");
                            }
                            str.Append(ByteSerializable.MtoH16(value, 1));
                            break;

                        // Unlike NwkNodeType, an unknown parent type here is shown inline as two
                        // hex digits, so the rest of the text is kept.
                        case IBCode.NwkFixParent:
                            {
                                if (value[0] == 0)
                                {
                                    str.Append("Off, Parent ");
                                }
                                else
                                {
                                    str.Append("On, Parent ");
                                }

                                str.Append(ByteSerializable.MtoH16(value, 1).ToString("x4"));
                                str.Append(", Parent node Type ");

                                switch (value[3])
                                {
                                    case 0:
                                        str.Append("Gw");
                                        break;

                                    case 1:
                                        str.Append("Bs");
                                        break;

                                    case 2:
                                        str.Append("Router");
                                        break;

                                    default:
                                        str.Append(value[3].ToString("x2"));
                                        break;
                                }
                            }
                            break;

                        // Zero shows as Off and any other byte as On.
                        case IBCode.NwkNeighborRemoveWhenFail:
                            if (value[0] == 0)
                            {
                                str.Append("Off");
                            }
                            else
                            {
                                str.Append("On");
                            }
                            break;

                        // The aggregate time is a 16-bit decimal in seconds.
                        case IBCode.NwkRrecAggreageTime:
                            str.Append(ByteSerializable.MtoH16(value, 0));
                            str.Append(" [s]");
                            break;

                        case IBCode.NwkChannelPage:
                            // The first byte is the channel count and must equal the number of
                            // bytes after it, e.g. {2, 29, 30} lists two channels.
                            if ((value.Count >= 1) && (value[0] + 1 == value.Count))
                            {
                                // Channel labels count from 1 by position, e.g. {2, 29, 30} gives
                                // "チャネル1:29(927.3 MHz),チャネル2:30(927.7 MHz)"; a count byte that
                                // does not match leaves the text empty for the hex fallback.
                                for (int i = 1; i < value.Count; i++)
                                {
                                    if (i > 1)
                                    {
                                        str.Append(",");
                                    }

                                    str.Append(string.Format("チャネル{0:d}:", i));

                                    if (value[i] == 29)
                                    {
                                        str.Append("29(927.3 MHz)");
                                    }
                                    else if (value[i] == 30)
                                    {
                                        str.Append("30(927.7 MHz)");
                                    }
                                    else
                                    {
                                        // A channel other than 29 or 30 clears the whole text, so
                                        // the value is shown as plain hex with no unknown suffix.
                                        str.Clear();
                                        // This break leaves only the for loop, and the case's own
                                        // break after the loop then ends the switch.
                                        break;
                                    }
                                }
                            }
                            break;

                        // The SSID is shown in the same four-digit hex form as the PAN id.
                        case IBCode.NwkSsid:
                            str.Append(ByteSerializable.MtoH16(value, 0).ToString("x4"));
                            break;

                        // Unlike the hello config, the interval here is a plain 16-bit number of
                        // seconds and is not passed through ConvertToInterval.
                        case IBCode.NwkHelloReqConfig:
                            str.Append("Interval ");
                            str.Append(ByteSerializable.MtoH16(value, 0));
                            str.Append(" [s], Spread ");
                            str.Append(ByteSerializable.MtoH16(value, 2));
                            break;

                        // The layout is five bytes: two 16-bit decimal values at offsets 0 and 2,
                        // then a one-byte hop count.
                        case IBCode.NwkGwSwithConfig:
                            str.Append("Time to switch GW ");
                            str.Append(ByteSerializable.MtoH16(value, 0));
                            str.Append(", Path cost threshold ");
                            str.Append(ByteSerializable.MtoH16(value, 2));
                            str.Append(", Hop count threshold ");
                            str.Append(value[4]);
                            break;

                        // The cache time is one 32-bit value printed in decimal with no unit.
                        case IBCode.NwkRrecCacheTime:
                            str.Append(ByteSerializable.MtoH32(value, 0));
                            break;

                        // The unit is appended with no space before it, e.g. "5[s]".
                        case IBCode.MeshAplResponseJitter:
                            str.Append(ByteSerializable.MtoH16(value, 0));
                            str.Append("[s]");
                            break;
                    }

                    // Codes whose text came out empty, whether from having no case here or an
                    // unmatched byte, fall back to bytes separated by spaces, e.g. "01 0a ff".
                    if (str.Length == 0)
                    {
                        //変換出来なかった場合のデフォルト
                        if (value.Count > 0)
                        {
                            str.Append(value[0].ToString("x2"));
                        }

                        for (int i = 1; i < value.Count; i++)
                        {
                            str.Append(" ");
                            str.Append(value[i].ToString("x2"));
                        }
                    }

                    //正しく変換できた場合
                    return str.ToString();
                }
            }

            //属性が判らない場合
            if (value.Count > 0)
            {
                // Reached when the code has no attribute or its byte count does not match Length;
                // the bytes are spaced hex as in the fallback above, plus a suffix, e.g. {0x01,
                // 0x02} gives "01 02: unknown value", and an empty list gives just ": unknown
                // value".
                str.Append(value[0].ToString("x2"));
            }

            for (int i = 1; i < value.Count; i++)
            {
                str.Append(" ");
                str.Append(value[i].ToString("x2"));
            }

            //不明な値として返す
            str.Append(": unknown value");
            return str.ToString();
        }

        /// <summary>
        /// Any byte decodes, from 0x00, giving (0 + 2) * 1 - 1 = 1, up to 0xFF, giving (31 + 2) *
        /// 2^35 - 1 = 1133871366143.
        /// </summary>
        public static long ConvertToInterval(byte value)
        {
            // The low 5 bits are a mantissa and the top 3 bits choose a scale of 32 to the power
            // grade, so the result is (m + 2) * 32^g - 1, e.g. 0x21 gives m = 1, g = 1 and (1 + 2)
            // * 32 - 1 = 95.
            int exponential = value & 0x1F;
            // After the mask, grade runs from 0 to 7, so the shift below runs from 0 to 35 bits in
            // steps of 5.
            int grade = (value >> 5) & 0x07;
            // A long holds grades 6 and 7, whose scales of 2^30 and 2^35 overflow an int.
            return ((exponential + 2) * (1L << (grade * 5))) - 1;
        }
    }
}
