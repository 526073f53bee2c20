/*
 * xUnit tests that pin down what the Common library does: bit counts, byte-order conversion, the
 * RawData byte container, IB code metadata and the text shown for each IB value, file logging with
 * daily rotation and zipping, XML settings files, and XML-friendly wrappers for addresses,
 * endpoints, colors, fonts and hex numbers. Each test builds its inputs and asserts on return
 * values, on files left on disk or on XML text, so the expected bytes and strings here serve as
 * the format specification. The log and settings classes create a temporary file or directory in a
 * field and remove it in Dispose. xUnit builds a new instance for every test and disposes it
 * afterwards, so no test sees another's files.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Common;
using Xunit;

namespace Tests
{
    public class BitOperationTests
    {
        [Fact]
        public void CountsSetBitsAndLeadingAndTrailingZeros()
        {
            // 0xff has its eight low bits set; -1 has all 32 bits set in two's complement.
            Assert.Equal(8, BitOperation.GetSetBits(0xff));
            Assert.Equal(32, BitOperation.GetSetBits(-1));
            Assert.Equal(0, BitOperation.GetSetBits(0));

            Assert.Equal(2, BitOperation.GetNtz(12));
            // Zero has no set bit, so both the trailing and the leading zero count give the full
            // width, 32.
            Assert.Equal(32, BitOperation.GetNtz(0));
            // int.MinValue has only bit 31 set, so 31 zeros lie below it.
            Assert.Equal(31, BitOperation.GetNtz(int.MinValue));

            Assert.Equal(31, BitOperation.GetNlz(1));
            // 0x10000 sets bit 16, which leaves bits 17 to 31, 15 zeros, above it; -1 has no
            // leading zero at all.
            Assert.Equal(15, BitOperation.GetNlz(0x10000));
            Assert.Equal(32, BitOperation.GetNlz(0));
            Assert.Equal(0, BitOperation.GetNlz(-1));
        }
    }

    public class ByteSerializableTests
    {
        [Fact]
        public void NetworkOrderIsBigEndianAndMaximOrderIsLittleEndian()
        {
            // The N forms put the most significant byte first and the M forms put the least
            // significant byte first.
            Assert.Equal(new byte[] { 0x12, 0x34 }, ByteSerializable.HtoN16(0x1234));
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, ByteSerializable.HtoN32(0x12345678));
            Assert.Equal(new byte[] { 0x34, 0x12 }, ByteSerializable.HtoM16(0x1234));
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, ByteSerializable.HtoM32(0x12345678));

            // Writing at offsets 1 and 3 of a six-byte buffer shows that the offset overloads
            // touch only their own two bytes and leave both ends zero.
            byte[] buf = new byte[6];
            ByteSerializable.HtoN16(buf, 1, 0xabcd);
            ByteSerializable.HtoM16(buf, 3, 0xabcd);
            Assert.Equal(new byte[] { 0, 0xab, 0xcd, 0xcd, 0xab, 0 }, buf);
            Assert.Equal(0xabcd, ByteSerializable.NtoH16(buf, 1));
            Assert.Equal(0xabcd, ByteSerializable.MtoH16(buf, 3));

            byte[] word = { 0x12, 0x34, 0x56, 0x78 };
            // The same four bytes read in the two orders give mirror-image values.
            Assert.Equal(0x12345678u, ByteSerializable.NtoH32(word, 0));
            Assert.Equal(0x78563412u, ByteSerializable.MtoH32(word, 0));
        }

        [Fact]
        public void SerializeGivesLengthBytesOrNull()
        {
            // Serialize returns the held bytes; an empty RawData gives null, not an empty array.
            Assert.Equal(new byte[] { 1, 2 }, new RawData(new byte[] { 1, 2 }).Serialize());
            Assert.Null(new RawData().Serialize());
        }

        [Fact]
        public void IsFlagDefinedNeedsEveryBitInTheEnum()
        {
            // IBSupportedFlag defines every bit of 5, but 0x25 adds bit 0x20, which it does not
            // define, so one stray bit makes the whole value undefined.
            Assert.True(ByteSerializable.IsFlagDefined(typeof(IBSupportedFlag), 5));
            Assert.False(ByteSerializable.IsFlagDefined(typeof(IBSupportedFlag), 0x25));
            // A non-enum type raises an argument error and a null type raises a null-argument
            // error.
            Assert.Throws<ArgumentException>(() => ByteSerializable.IsFlagDefined(typeof(int), 1));
            Assert.Throws<ArgumentNullException>(() => ByteSerializable.IsFlagDefined(null, 1));
        }
    }

    public class RawDataTests
    {
        [Fact]
        public void DeserializeAdvancesTheIndexOnlyOnSuccess()
        {
            // With index 1 and count 2, bytes 2 and 3 are taken and index moves past them to 3.
            byte[] data = { 1, 2, 3, 4, 5 };
            int index = 1;
            Assert.Equal(new byte[] { 2, 3 }, RawData.Deserialize(data, ref index, 2).Data);
            Assert.Equal(3, index);

            // From index 3 only two bytes remain, so asking for three fails, and so does a
            // negative count; both return null and leave index where it was.
            Assert.Null(RawData.Deserialize(data, ref index, 3));
            Assert.Null(RawData.Deserialize(data, ref index, -1));
            Assert.Equal(3, index);

            // Without a count, the rest of the array, bytes 4 and 5, is taken and index reaches
            // the end, 5.
            Assert.Equal(new byte[] { 4, 5 }, RawData.Deserialize(data, ref index).Data);
            Assert.Equal(5, index);
        }

        [Fact]
        public void SerializeRefusesAShortBuffer()
        {
            var raw = new RawData(new byte[] { 1, 2, 3 });
            int index = 1;
            // From index 1, a three-byte buffer has only two free places for three bytes, so
            // nothing is written and index stays 1.
            Assert.False(raw.Serialize(new byte[3], ref index));
            Assert.Equal(1, index);

            byte[] buffer = new byte[4];
            // A four-byte buffer fits exactly: the bytes land at 1 to 3 and index advances by the
            // count to 4.
            Assert.True(raw.Serialize(buffer, ref index));
            Assert.Equal(new byte[] { 0, 1, 2, 3 }, buffer);
            Assert.Equal(4, index);
        }

        [Fact]
        public void TextFormsAndListView()
        {
            var raw = new RawData(new byte[] { 0x01, 0xab, 0x01 });
            // Each byte prints as two upper-case hex digits, with the separator (a space by
            // default) only between bytes; an empty RawData prints as an empty string.
            Assert.Equal("01 AB 01", raw.ToString());
            Assert.Equal("01,AB,01", raw.ToString(','));
            Assert.Equal("", new RawData().ToString());
            // BytesToString takes a start and a count and puts a space after every byte, the last
            // one included; two bytes from index 2 of a three-byte array is out of range.
            Assert.Equal("AB 01 ", RawData.BytesToString(raw.Data, 1, 2));
            Assert.Throws<ArgumentOutOfRangeException>(() => RawData.BytesToString(raw.Data, 2, 2));

            // RawData also acts as a fixed-length byte list: items can be read, searched and
            // changed in place, but Add throws NotSupportedException.
            Assert.Equal(3, raw.Count);
            Assert.Equal(1, raw.IndexOf(0xab));
            Assert.Equal(-1, raw.IndexOf(0xcc));
            Assert.Contains((byte)0x01, raw);
            raw[2] = 0xcc;
            Assert.Equal(new byte[] { 0x01, 0xab, 0xcc }, raw);
            Assert.Throws<NotSupportedException>(() => raw.Add(0));

            // An empty RawData behaves as a zero-length list: it enumerates nothing, lookups fail
            // without throwing and CopyTo does not throw.
            var empty = new RawData();
            Assert.Equal(new byte[0], empty);
            Assert.Empty((System.Collections.IEnumerable)empty);
            bool contains = empty.Contains(0);
            Assert.False(contains);
            Assert.Equal(-1, empty.IndexOf(0));
            empty.CopyTo(new byte[1], 0);
        }

        [Fact]
        public void XmlIsCommaSeparatedLowerHex()
        {
            var xs = new XmlSerializer(typeof(RawData));
            var sw = new StringWriter();
            // The XML form is the bytes as lower-case two-digit hex joined by commas, unlike the
            // upper-case ToString form, and it reads back to the same bytes.
            xs.Serialize(sw, new RawData(new byte[] { 0x0a, 0xff }));
            Assert.Contains(">0a,ff<", sw.ToString());
            Assert.Equal(new byte[] { 0x0a, 0xff }, ((RawData)xs.Deserialize(new StringReader(sw.ToString()))).Data);

            // A token that is not hex, or an empty element, deserializes to a RawData whose Data
            // is null instead of throwing.
            Assert.Null(((RawData)xs.Deserialize(new StringReader("<RawData>0a,zz</RawData>"))).Data);
            Assert.Null(((RawData)xs.Deserialize(new StringReader("<RawData />"))).Data);
        }
    }

    public class IBAttributeTests
    {
        [Fact]
        public void AttributeGivesLengthAndLabel()
        {
            // GetAttribute gives the value length in bytes and a label for an IBCode; a code
            // without an entry gives null.
            IBAttribute attr = IBAttribute.GetAttribute(IBCode.NwkHelloConfig);
            Assert.Equal(3u, attr.Length);
            Assert.Equal("Hello設定", attr.Description);
            Assert.Null(IBAttribute.GetAttribute((IBCode)0x99));
        }

        [Theory]
        [InlineData(IBCode.PhyPreambleConfig, "08 02", "Length: 32 bit, Detection 8 bit")]
        [InlineData(IBCode.MacIeeeAddress, "00 80 77 00 00 00 00 01", "00:80:77:00:00:00:00:01")]
        [InlineData(IBCode.NwkNodeType, "02", "Router")]
        [InlineData(IBCode.NwkNodeType, "05", "05")]
        [InlineData(IBCode.NwkAddress, "34 12 78 56", "Addr 1234, PAN5678")]
        [InlineData(IBCode.NwkHelloConfig, "21 0a 03", "Interval 95 [s], Random sread 10/256, Proactive Reactive")]
        [InlineData(IBCode.NwkRrecConfig, "00 01 0c 07", "Interval 1 [s], Random sread 1/256, Optimize Aggregate, NOR 7")]
        [InlineData(IBCode.NwkUpRetransmitConfig, "01 03 32", "On, Link retransmit 3, Backoff 50 [ms]")]
        [InlineData(IBCode.NwkSleepCycle, "05", "100 [ms]")]
        [InlineData(IBCode.NwkHelloStat, "01 00 00 00 02 00 00 00 03 00 00 00 04 00 00 00 05 00 00 00",
            "送信・中継成功 1, 受信 2, 送信要求 3, 受信通知 4, 送信・中継失敗 5")]
        [InlineData(IBCode.NwkFixParent, "01 34 12 07 00 00", "On, Parent 1234, Parent node Type 07")]
        [InlineData(IBCode.NwkChannelPage, "02 1d 1e", "チャネル1:29(927.3 MHz),チャネル2:30(927.7 MHz)")]
        [InlineData(IBCode.NwkChannelPage, "02 1d 1f", "02 1d 1f")]
        [InlineData(IBCode.NwkGwSwithConfig, "3c 00 10 00 05", "Time to switch GW 60, Path cost threshold 16, Hop count threshold 5")]
        [InlineData(IBCode.NwkMasterKey, "00 01 02 03 04 05 06 07 08 09 0a 0b 0c 0d 0e 0f", "00 01 02 03 04 05 06 07 08 09 0a 0b 0c 0d 0e 0f")]
        [InlineData(IBCode.NwkAddress, "01 02", "01 02: unknown value")]
        [InlineData((IBCode)0x99, "ab", "ab: unknown value")]
        public void ValueToStringByCode(IBCode code, string hex, string text)
        {
            // The hex text is split on spaces and each token is parsed in base 16, so '21 0a 03'
            // becomes the bytes 0x21, 0x0a and 0x03.
            byte[] value = Array.ConvertAll(hex.Split(' '), b => Convert.ToByte(b, 16));
            Assert.Equal(text, IBAttribute.ValueToString(code, value));
        }

        [Fact]
        public void ConvertToIntervalScalesTheMantissaByTheGrade()
        {
            // 0x21 is also the first NwkHelloConfig byte in the rows above, which prints as
            // Interval 95 [s]; 0 gives 1 and 0x7f gives 1081343.
            Assert.Equal(1, IBAttribute.ConvertToInterval(0));
            Assert.Equal(95, IBAttribute.ConvertToInterval(0x21));
            Assert.Equal(1081343, IBAttribute.ConvertToInterval(0x7f));
            // A null value gives null text, not an exception.
            Assert.Null(IBAttribute.ValueToString(IBCode.PhyChannel, null));
        }
    }

    public class LogTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file for each test instance; the log writes into it and
        /// Dispose deletes it.
        /// </summary>
        readonly string path = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void WritesShiftJisLinesAndParsesTheirTime()
        {
            // Only the write marked for File output reaches the file, so after Close the file
            // holds exactly one line.
            var log = new Log(path);
            var time = new DateTime(2026, 12, 14, 10, 20, 30, 456);
            log.Write(time, "label", "受信メッセージ", Log.LogOutput.File);
            log.Write(time, "console only", Log.LogOutput.Console);
            log.Close();

            // The file is read back with code page 932, so the Japanese text survives only if Log
            // wrote it in that same encoding.
            string text = File.ReadAllText(path, Encoding.GetEncoding(932));
            // A line is the time as yyyy/MM/dd HH:mm:ss.fff, then the label and the text, joined
            // by commas and ended by the platform newline.
            Assert.Equal("2026/12/14 10:20:30.456,label,受信メッセージ" + Environment.NewLine, text);

            DateTime parsed;
            // The time stamp is 23 characters long, so the first 23 characters parse back to the
            // exact time, milliseconds included; text that is not a time gives false.
            Assert.True(Log.TryParseLogTime(text.Substring(0, 23), out parsed));
            Assert.Equal(time, parsed);
            Assert.False(Log.TryParseLogTime("label", out parsed));
        }
    }

    public class RotateLogTests : IDisposable
    {
        /// <summary>RotateFile is protected; a caller rotates through a subclass.</summary>
        class TestRotateLog : RotateLog
        {
            /// <summary>
            /// In TopOfDay mode files are named by date as yyyy-MM-dd, and a maximumFiles of 0
            /// leaves old zips in place.
            /// </summary>
            public TestRotateLog(string directory, int maximumFiles) : base(directory, RotateMode.TopOfDay, maximumFiles) { }
            public void Rotate(DateTime time) { RotateFile(time); }
        }

        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Both are computed once, when the class loads, and name the files the log opens for today
        /// and for the next day.
        /// </summary>
        static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");
        static readonly string Tomorrow = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");

        string InDir(string name)
        {
            return Path.Combine(dir, name);
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 50 ms, about 5 s, because the zip appears some time after
            // the rotation returns; the last assert fails the test if the condition never came
            // true.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        static string[] ZipEntries(string zip)
        {
            using (var z = Ionic.Zip.ZipFile.Read(zip))
            {
                // The entry names are copied out before the using block disposes the archive.
                return new System.Collections.Generic.List<string>(z.EntryFileNames).ToArray();
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        [Fact]
        public void RotationOpensTheNextFileAndZipsTheOldOne()
        {
            using (var log = new TestRotateLog(dir, 0))
            {
                int changed = 0;
                // Across the first write, the rotation and the second write, LogChanged must be
                // raised exactly once.
                log.LogChanged += (s, e) => changed++;
                log.Write(DateTime.Now, "label", "first");
                Assert.EndsWith(",label,first" + Environment.NewLine, File.ReadAllText(InDir(Today + ".txt")));

                // Later writes still carry today's clock time but land in tomorrow's file, so the
                // file follows the rotation, not each line's time stamp.
                log.Rotate(DateTime.Now.AddDays(1));
                log.Write(DateTime.Now, "label", "second");
                Assert.Equal(1, changed);
                Assert.Contains(",label,second", File.ReadAllText(InDir(Tomorrow + ".txt")));

                // After the switch, today's .txt is replaced by a .zip that holds one entry with
                // the same file name.
                WaitFor(() => !File.Exists(InDir(Today + ".txt")) && File.Exists(InDir(Today + ".zip")));
                Assert.Equal(new[] { Today + ".txt" }, ZipEntries(InDir(Today + ".zip")));
            }
        }

        [Fact]
        public void StartZipsLeftoverFilesAndKeepsOnlyTheNewestZips()
        {
            // Setup: a leftover text file from an old day and an empty file with a .zip name for
            // yesterday.
            Directory.CreateDirectory(dir);
            File.WriteAllText(InDir("2000-01-01.txt"), "old");
            File.WriteAllText(InDir(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + ".zip"), "");
            // Constructing and disposing is enough: at start the log zips the leftover text file,
            // and with a limit of 0 both zips remain.
            new TestRotateLog(dir, 0).Dispose();
            Assert.Equal(new[] { "2000-01-01.txt" }, ZipEntries(InDir("2000-01-01.zip")));

            // With a limit of 2 the older of the two zips is removed and yesterday's stays, even
            // though it is an empty file rather than an archive.
            new TestRotateLog(dir, 2).Dispose();
            Assert.False(File.Exists(InDir("2000-01-01.zip")));
            Assert.True(File.Exists(InDir(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + ".zip")));
        }

        [Fact]
        public void AFileThatCannotBeZippedIsKept()
        {
            // A directory holds the zip's name, so the archive cannot be created and the text file
            // must survive with its content.
            Directory.CreateDirectory(InDir("2000-01-02.zip"));
            File.WriteAllText(InDir("2000-01-02.txt"), "old");
            new TestRotateLog(dir, 0).Dispose();
            Assert.Equal("old", File.ReadAllText(InDir("2000-01-02.txt")));
        }

        [Fact]
        public void AFileThatCannotOpenRaisesLogError()
        {
            // A directory with the name of tomorrow's log file makes opening that file fail.
            Directory.CreateDirectory(InDir(Tomorrow + ".txt"));
            using (var log = new TestRotateLog(dir, 0))
            {
                var errors = new System.Collections.Generic.List<string>();
                log.LogError += errors.Add;
                // The rotation and the two writes raise two LogError messages in all: the first
                // names the file that could not open, and the second carries text that was lost.
                log.Rotate(DateTime.Now.AddDays(1));
                log.Write(DateTime.Now, "label", "lost");
                log.Write(DateTime.Now, "label", "lost again");
                Assert.Equal(2, errors.Count);
                Assert.Contains(Tomorrow + ".txt", errors[0]);
                Assert.Contains("lost", errors[1]);

                // The next rotation opens its file although the last one failed.
                string dayAfter = DateTime.Now.AddDays(2).ToString("yyyy-MM-dd");
                log.Rotate(DateTime.Now.AddDays(2));
                log.Write(DateTime.Now, "label", "found");
                Assert.Contains(",label,found", File.ReadAllText(InDir(dayAfter + ".txt")));
            }
        }
    }

    public class XmlSerializableTests : IDisposable
    {
        public class Item
        {
            public string Name { get; set; }
        }

        public class NamedItem : Item
        {
            public int Number { get; set; }
        }

        public class Settings : XmlSerializable
        {
            public string Title { get; set; }
            public int Count { get; set; }
            public Item[] Items { get; set; }

            /// <summary>
            /// Title is filled only while still null, so a title read from the file is kept and a
            /// fresh instance gets 'default'.
            /// </summary>
            protected override void SetDefaultValue()
            {
                if (Title == null) Title = "default";
            }
        }

        readonly string path = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void SettingsAreWrittenAndReadBack()
        {
            // Items holds a subclass instance and a null entry, so reading it back needs NamedItem
            // passed as an extra known type; only the first element is checked.
            var settings = new Settings { Title = "t", Count = 3, Items = new Item[] { new NamedItem { Name = "n", Number = 7 }, null } };
            Assert.True(settings.Serialize(path));

            var read = (Settings)XmlSerializable.Deserialize(path, typeof(Settings), new[] { typeof(NamedItem) });
            Assert.Equal("t", read.Title);
            Assert.Equal(3, read.Count);
            Assert.Equal(7, ((NamedItem)read.Items[0]).Number);

            // The same path is overwritten by settings without Items, which read back with Items
            // null, not an empty array.
            Assert.True(new Settings { Title = "no items" }.Serialize(path));
            read = (Settings)XmlSerializable.Deserialize(path, typeof(Settings));
            Assert.Equal("no items", read.Title);
            Assert.Null(read.Items);
        }

        [Fact]
        public void AMissingFileGivesANewInstanceWithDefaults()
        {
            // With no file, each form returns a new Settings with its defaults applied; the out
            // form also returns false to show that nothing was read.
            File.Delete(path);
            Assert.Equal("default", ((Settings)XmlSerializable.Deserialize(path, typeof(Settings))).Title);
            Assert.Equal("default", ((Settings)XmlSerializable.Deserialize(path, typeof(Settings), new Type[0])).Title);

            object val;
            Assert.False(XmlSerializable.Deserialize(path, typeof(Settings), out val));
            Assert.IsType<Settings>(val);
        }

        [Fact]
        public void PlainSettingsReadBackThroughEveryForm()
        {
            Assert.True(new Settings { Title = "plain", Count = 2, Items = new Item[0] }.Serialize(path));
            // Another reader that lets others only read does not keep the settings from loading.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Every Deserialize form must open the file for reading only and let others read;
                // otherwise it would fail against the handle already open.
                Assert.Equal("plain", ((Settings)XmlSerializable.Deserialize(path, typeof(Settings))).Title);
                Assert.Equal("plain", ((Settings)XmlSerializable.Deserialize(path, typeof(Settings), new Type[0])).Title);

                object val;
                Assert.True(XmlSerializable.Deserialize(path, typeof(Settings), out val));
                Assert.Equal(2, ((Settings)val).Count);
            }
        }
    }

    public class XmlValueTypeTests
    {
        /// <summary>
        /// Each field holds one wrapper type written as a single text node; the plain Color, Font
        /// and ushort values assigned below show that the wrappers convert implicitly from them.
        /// </summary>
        public class Holder
        {
            public SerializableIPAddress Address;
            public SerializableEndPoint EndPoint;
            public SerializableColor Color;
            public SerializableFont Font;
            public HexdecimalUshort Hex;
        }

        /// <summary>
        /// Serializes h, hands back the XML text for string checks and returns the object read back
        /// from that text.
        /// </summary>
        static Holder RoundTrip(Holder h, out string xml)
        {
            var xs = new XmlSerializer(typeof(Holder));
            var sw = new StringWriter();
            xs.Serialize(sw, h);
            xml = sw.ToString();
            return (Holder)xs.Deserialize(new StringReader(xml));
        }

        [Fact]
        public void ValuesRoundTripThroughXml()
        {
            var font = new Font(FontFamily.GenericSansSerif, 10);
            string xml;
            Holder read = RoundTrip(new Holder
            {
                Address = SerializableIPAddress.Parse("192.168.0.1"),
                EndPoint = SerializableEndPoint.Parse("[::1]:80"),
                Color = System.Drawing.Color.Red,
                Font = font,
                Hex = (ushort)10,
            }, out xml);

            // An IPv6 endpoint is written with its address in brackets before the port, a color by
            // its name and the ushort as four lower-case hex digits.
            Assert.Contains("<Address>192.168.0.1</Address>", xml);
            Assert.Contains("<EndPoint>[::1]:80</EndPoint>", xml);
            Assert.Contains("<Color>Red</Color>", xml);
            Assert.Contains("<Hex>000a</Hex>", xml);
            Assert.Equal(SerializableIPAddress.Parse("192.168.0.1"), read.Address);
            Assert.Equal(SerializableEndPoint.Parse("[::1]:80"), read.EndPoint);
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), ((Color)read.Color).ToArgb());
            Assert.Equal(new SerializableFont(font).ToString(), read.Font.ToString());
            Assert.Equal(10, (ushort)read.Hex);
        }

        [Fact]
        public void BadXmlValuesKeepOrEmptyTheValueButBadHexThrows()
        {
            var xs = new XmlSerializer(typeof(Holder));
            // Unparsable values do not throw: the address becomes IPv6None, an endpoint without a
            // port becomes the empty endpoint whose text is null, and an unknown color name
            // becomes White. A bad hex number, by contrast, makes the serializer throw
            // InvalidOperationException.
            var read = (Holder)xs.Deserialize(new StringReader(
                "<Holder><Address>nonsense</Address><EndPoint>1.2.3.4</EndPoint><Color>nocolor</Color></Holder>"));
            Assert.Equal(System.Net.IPAddress.IPv6None, (System.Net.IPAddress)read.Address);
            Assert.Equal(new SerializableEndPoint(), read.EndPoint);
            Assert.Null(read.EndPoint.ToString());
            Assert.Equal("White", read.Color.ToString());

            Assert.Throws<InvalidOperationException>(() => xs.Deserialize(new StringReader("<Holder><Hex>zz</Hex></Holder>")));
        }

        [Fact]
        public void AnEmptyEndPointReadsBackAndSoDoTheFieldsAfterIt()
        {
            string xml;
            // An empty endpoint is written as a self-closing element, and reading it must still
            // consume that element so that the Hex field after it reads as 9.
            Holder read = RoundTrip(new Holder { EndPoint = new SerializableEndPoint(), Hex = (ushort)9 }, out xml);
            Assert.Contains("<EndPoint />", xml);
            Assert.Equal(new SerializableEndPoint(), read.EndPoint);
            Assert.Equal(9, (ushort)read.Hex);
        }

        [Fact]
        public void EndPointParseTakesTheLastColonAsThePort()
        {
            // The last colon splits the address from the port, so '::1:80' gives port 80; a
            // non-numeric port is a FormatException.
            SerializableEndPoint ep = SerializableEndPoint.Parse("1.2.3.4:5");
            Assert.Equal("1.2.3.4", ep.Address.ToString());
            Assert.Equal(5, ep.Port);
            Assert.Equal("1.2.3.4:5", ep.ToString());
            Assert.Equal(80, SerializableEndPoint.Parse("::1:80").Port);
            Assert.Throws<FormatException>(() => SerializableEndPoint.Parse("1.2.3.4:x"));
            Assert.Throws<ArgumentNullException>(() => SerializableEndPoint.Parse(null));
            Assert.Null(new SerializableEndPoint().ToString());

            // 2a00::1 counts as global, while the link-local fe80::1 does not.
            Assert.True(SerializableIPAddress.IsIPv6Global(System.Net.IPAddress.Parse("2a00::1")));
            Assert.False(SerializableIPAddress.IsIPv6Global(System.Net.IPAddress.Parse("fe80::1")));
            // HexdecimalUshort accepts a 0x prefix and compares equal to its four-digit lower-case
            // text, 00ff for 255.
            Assert.Equal("00ff", new HexdecimalUshort("0xff"));
        }
    }
}
