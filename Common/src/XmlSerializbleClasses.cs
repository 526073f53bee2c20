/*
 * Wraps IPAddress, an address with a port, Color, Font and a ushort shown in hexadecimal so that
 * XmlSerializer can store each as the text of one element. Each wrapper keeps the underlying
 * value, converts to and from it implicitly and implements IXmlSerializable: WriteXml writes only
 * text, and ReadXml normally reads the start tag, the text and the end tag so the reader ends
 * after the element. XmlSerializer builds the object with the parameterless constructor before
 * ReadXml, so when address, colour or font text cannot be converted, that constructor's value
 * remains. The endpoint wrapper reuses SerializableIPAddress.Parse and formats through IPEndPoint.
 */
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using System;
using System.Collections.Generic;
using System.Drawing;

namespace Common
{
    /// <summary>
    /// XMLシリアル化可能なIPアドレス
    /// </summary>
    public class SerializableIPAddress : IXmlSerializable
    {
        /// <summary>
        /// IPアドレス
        /// </summary>
        private IPAddress ipAddress;

        /// <summary>
        /// このアドレスのアドレスファミリーを取得
        /// </summary>
        public AddressFamily AddressFamily
        {
            get
            {
                // Reads straight from ipAddress, as the IsIPv6 properties below do; for an IPv4
                // address those return false.
                return ipAddress.AddressFamily;
            }
        }

        /// <summary>
        /// IPアドレスがリンクローカルであるかどうかを示す値を取得
        /// </summary>
        public bool IsIPv6LinkLocal
        {
            get
            {
                return ipAddress.IsIPv6LinkLocal;
            }
        }

        /// <summary>
        /// IPアドレスがマルチキャストのアドレスであるかどうかを示す値を取得
        /// </summary>
        public bool IsIPv6Multicast
        {
            get
            {
                return ipAddress.IsIPv6Multicast;
            }
        }

        /// <summary>
        /// IPアドレスがサイトローカルであるかどうかを示す値を取得
        /// </summary>
        public bool IsIPv6SiteLocal
        {
            get
            {
                return ipAddress.IsIPv6SiteLocal;
            }
        }

        /// <summary>
        /// IPアドレスがTeredoトンネルローカルであるかどうかを示す値を取得
        /// </summary>
        public bool IsIPv6Teredo
        {
            get
            {
                return ipAddress.IsIPv6Teredo;
            }
        }

        /// <summary>
        /// IPアドレスのインターフェースに関連付けられたIPスコープ識別子および
        /// スコープレベルを取得/設定
        /// </summary>
        public long ScopeId
        {
            get
            {
                return ipAddress.ScopeId;
            }
            set
            {
                // IPAddress throws SocketException when a scope id is set on an IPv4 address. The
                // inner IPAddress can be the same object the caller passed in, so the new scope id
                // is seen there too.
                ipAddress.ScopeId = value;
            }
        }

        /// <summary>
        /// SerializableIPAddressクラスのインスタンスを初期化
        /// SerializableAddressクラス。パブリックコンストラクタ
        /// PublicなIPv6コンストラクタ
        /// </summary>
        public SerializableIPAddress()
        {
            // The parameterless constructor is required by XmlSerializer; a copy of IPv6None is
            // the placeholder until ReadXml replaces it, so setting ScopeId leaves the shared one.
            ipAddress = new IPAddress(IPAddress.IPv6None.GetAddressBytes());
        }

        /// <summary>
        /// SerializableIPAddressクラスのインスタンスを初期化
        /// Byte配列を使用してSerializableIPAddressのインスタンスを初期化
        /// </summary>
        /// <param name="address">IPアドレスの値</param>
        public SerializableIPAddress(byte[] address)
        {
            // IPAddress takes 4 bytes as IPv4 and 16 as IPv6; any other length throws
            // ArgumentException, and null throws ArgumentNullException.
            ipAddress = new IPAddress(address);
        }

        /// <summary>
        /// SerializableIPAddressクラスのインスタンスを初期化
        /// 指定アドレスを使用して、SerializableIPAddressの新しいIPアドレスを
        /// 初期化するパブリックコンストラクタ
        /// </summary>
        /// <param name="newAddress">IPアドレスのlong値</param>
        public SerializableIPAddress(long newAddress)
        {
            // IPAddress accepts only 0 to 0xFFFFFFFF here, always as an IPv4 address; other values
            // throw ArgumentOutOfRangeException.
            ipAddress = new IPAddress(newAddress);
        }

        /// <summary>
        /// SerializableIPAddressクラスのインスタンスを初期化
        /// IPアドレスクラスを使用してSerializableIPAddressの
        /// 新しいインスタンスを初期化します
        /// </summary>
        /// <param name="address">IPアドレス</param>
        public SerializableIPAddress(IPAddress address)
        {
            // Keeps the caller's reference rather than a copy, and accepts null, after which
            // ToString returns null and Equals matches only null.
            ipAddress = address;
        }

        /// <summary>
        /// SerializableIPAddressクラスのインスタンスを初期化
        /// IPアドレスを表す文字列を使用して、SerializableIPAddressクラス
        /// の新しいインスタンスを初期化するパブリックコンストラクタ
        /// </summary>
        /// <param name="ipString">IPアドレスを表す文字列</param>
        /// <exception cref="FormatException">ipStringはIPアドレスでは
        /// ありません</exception>
        public SerializableIPAddress(string ipString)
        {
            // Throws FormatException for text that is not an address and ArgumentNullException for
            // null.
            ipAddress = IPAddress.Parse(ipString);
        }

        /// <summary>
        /// 指定されたオブジェクトが現在ののIPアドレスのインスタンスと等しいかどうか
        /// を所得する
        /// </summary>
        /// <param name="obj">現在のインスタンスと比較するオブジェクト</param>
        /// <returns>objパラメータがIPアドレスのインスタンスと等しい場合はtrue、
        /// それ以外の場合はfalse</returns>
        public override bool Equals(object obj)
        {
            // Three cases: with no address the result is true only for null; another wrapper is
            // compared by its inner address; any other object, such as a plain IPAddress, goes to
            // IPAddress.Equals, which is false for objects that are not IPAddress. So
            // wrapper.Equals(ip) can be true while ip.Equals(wrapper) is false.
            if (ipAddress == null)
            {
                return obj == null;
            }
            else if (obj is SerializableIPAddress)
            {
                IPAddress adr = (obj as SerializableIPAddress).ipAddress;
                return ipAddress.Equals(adr);
            }
            return ipAddress.Equals(obj);
        }

        /// <summary>
        /// IPアドレスを表す文字列からSerializableIPAddressクラスのインスタンス
        /// を生成
        /// </summary>
        /// <param name="ipString">IPアドレスを表す文字列</param>
        /// <returns>ipStringに含まれるIPアドレスを表すSerializableIPAddressインスタンス</returns>
        /// <exception cref="FormatException">ipStringはIPアドレスではありません
        /// </exception>
        public static SerializableIPAddress Parse(string ipString)
        {
            return new SerializableIPAddress(IPAddress.Parse(ipString));
        }

        /// <summary>
        /// IPアドレスを表す、ユーザーが読める形式の文字列を返す
        /// </summary>
        /// <returns>
        /// IPv4で、アドレスをドット区切り形式で表す文字列</returns>
        public override string ToString()
        {
            if (ipAddress == null)
            {
                // Reached only when a null IPAddress was wrapped.
                return null;
            }
            return ipAddress.ToString();
        }

        /// <summary>
        /// Addressクラスに暗黙の変換を行う
        /// </summary>
        /// <param name="address">変換元のSerializableIPAddress</param>
        /// <returns>暗黙の変換先のIPアドレス</returns>
        public static implicit operator IPAddress(SerializableIPAddress address)
        {
            // Hands out the inner instance itself, so a ScopeId change made through either side
            // shows in both.
            return address.ipAddress;
        }

        /// <summary>
        /// SerializableIPAddressクラスに暗黙の変換を行う
        /// </summary>
        /// <param name="address">変換元のIPアドレス</param>
        /// <returns>暗黙の変換先のSerializableIPAddress</returns>
        public static implicit operator SerializableIPAddress(IPAddress address)
        {
            // A null IPAddress gives a wrapper holding null, so the result is never null.
            return new SerializableIPAddress(address);
        }

        /// <summary>
        /// IPアドレスがIPv6で使用されるグローバルユニキャストかどうかを
        /// 判定する
        /// </summary>
        /// <param name="address">テストするIPアドレス</param>
        /// <returns>グローバルユニキャストならばtrueを返す</returns>
        public static bool IsIPv6Global(IPAddress address)
        {
            // IPv6 global unicast is 2000::/3, the first three bits being 001. Masking the first
            // byte with 0xe0 keeps those bits: 0x2a & 0xe0 = 0x20 gives true, while fe80:: gives
            // 0xe0 and false. Every IPv4 address returns false.
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                byte[] adr = address.GetAddressBytes();
                return (adr[0] & 0xe0) == 0x20;
            }
            return false;
        }

        #region IXmlSerializableメンバ
        /// <summary>
        /// スキーマは提供しないため、nullを返す
        /// </summary>
        /// <returns>null</returns>
        XmlSchema IXmlSerializable.GetSchema()
        {
            // XmlSerializer needs no schema from an IXmlSerializable type, so null is returned.
            return null;
        }

        /// <summary>
        /// SerializableIPAddressクラスをXMLから読み込んで
        /// IPAddressの内容を復元する
        /// </summary>
        /// <param name="reader">読み込み元</param>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Moves past the start tag so ReadString sees the address text; ReadEndElement then
            // leaves the reader after the element, as XmlSerializer expects from ReadXml.
            reader.ReadStartElement();
            try
            {
                //contentにIPアドレス
                string content = reader.ReadString();
                // When the text is not an address, the empty catch keeps the previous value, which
                // for a freshly built object is the placeholder from the parameterless
                // constructor.
                ipAddress = IPAddress.Parse(content);
            }
            catch
            {
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// SerializableIPAddressクラスをXML化する
        /// </summary>
        /// <param name="writer">書き込み先</param>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            //xmlにipストリングを出力
            writer.WriteString(ipAddress.ToString());
        }
        #endregion
    }

    /// <summary>
    /// XMLシリアル化可能なEndPoint
    /// </summary>
    public class SerializableEndPoint : IXmlSerializable
    {
        /// <summary>
        /// IPアドレス
        /// </summary>
        public SerializableIPAddress Address { get; set; }

        /// <summary>
        /// ポート
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// SerializableEndPointクラスのインスタンスを初期化
        /// </summary>
        public SerializableEndPoint()
        {
            // A null address with port -1 is this class's empty endpoint; ReadXml sets the same
            // pair for an empty element, and ToString returns null for it.
            Address = null;
            Port = -1;
        }

        /// <summary>
        /// SerializableEndPointクラスのインスタンスを初期化
        /// </summary>
        /// <param name="address">IPアドレス</param>
        /// <param name="port">ポート番号</param>
        public SerializableEndPoint(string address, int port)
        {
            // Only the address is parsed; the port is stored as given.
            Address = SerializableIPAddress.Parse(address);
            Port = port;
        }

        /// <summary>
        /// SerializableEndPointクラスのインスタンスを初期化
        /// </summary>
        /// <param name="address">IPアドレス</param>
        /// <param name="port">ポート番号</param>
        public SerializableEndPoint(IPAddress address, int port)
        {
            // Wraps the caller's IPAddress without copying it.
            Address = new SerializableIPAddress(address);
            Port = port;
        }

        /// <summary>
        /// SerializableEndPointクラスのインスタンスを初期化
        /// </summary>
        /// <param name="p">インスタンスをコピーするSerializableEndPoint</param>
        public SerializableEndPoint(SerializableEndPoint p)
        {
            // Shares p's SerializableIPAddress instead of cloning it, so a later ScopeId change
            // through either endpoint reaches both.
            Address = p.Address;
            Port = p.Port;
        }

        /// <summary>
        /// 文字列からIPアドレスとポート番号を抽出してSerializableEndPointで
        /// 返す
        /// </summary>
        /// <param name="str">IPアドレスとポート番号を含む文字列</param>
        /// <returns>文字列から抽出したIPアドレスとポート番号を含む
        /// SerializableEndPointクラスのインスタンス</returns>
        public static SerializableEndPoint Parse(string str)
        {
            // The locals only fill the out parameters; '[::1]:80' comes back as ::1 and 80, and
            // bad text throws from the private Parse.
            IPAddress address = null;
            int port = -1;
            Parse(str, out address, out port);
            return new SerializableEndPoint(address, port);
        }

        /// <summary>
        /// 指定されたオブジェクトが現在のエンドポイントと等しいかどうかを判断
        /// </summary>
        /// <param name="obj">現在のEndPointのインスタンスと比較するオブジェクト</param>
        /// <returns>objパラメータがEndPointのインスタンスと等しい場合はtrue、
        /// それ以外の場合はfalse</returns>
        public override bool Equals(object obj)
        {
            // Two endpoints without an address are equal when their ports match. The XOR rejects a
            // pair where only one side has an address; otherwise the addresses are compared
            // through SerializableIPAddress.Equals before the ports.
            SerializableEndPoint p = obj as SerializableEndPoint;
            if (p == null)
            {
                return false;
            }
            else if ((Address == null) ^ (p.Address == null))
            {
                return false;
            }
            else if ((Address != null) && (!Address.Equals(p.Address)))
            {
                return false;
            }
            return Port.Equals(p.Port);
        }

        /// <summary>
        /// 文字列で表されたIPアドレスとポート番号を
        /// IPAddressとポート番号に分けて返す
        /// </summary>
        /// <param name="str">解析する文字列</param>
        /// <param name="address">文字列から抽出したIPアドレス</param>
        /// <param name="port">文字列から抽出したポート番号</param>
        /// <remarks>「address:port」または「[address]:port」形式の文字列を解析し
        /// それぞれの値がIPAddressとポート番号として返す</remarks>
        private static void Parse(string str, out IPAddress address, out int port)
        {
            // Null text throws before anything is split.
            if (str == null)
            {
                throw new ArgumentNullException();
            }
            address = null;
            port = -1;
            // Splits at every colon and treats only the last piece as the port, so the colons
            // inside an IPv6 address stay in the address part: 'fe80::1:80' still gives port '80'
            // and address 'fe80::1'.
            string[] addresses = str.Split(new char[] { ':' });
            if (addresses.Length < 1)
            {
                throw new FormatException();
            }
            string portString = addresses[addresses.Length - 1];
            string addressString = str.Remove(str.Length - portString.Length - 1);
            // Brackets are stripped only when both are present, so '[::1]' becomes '::1';
            // IPEndPoint writes IPv6 in this bracketed form.
            if ((addressString.StartsWith("[")) && (addressString.EndsWith("]")))
            {
                //IPv6
                addressString = addressString.Substring(1, addressString.Length - 2);
            }
            // The SerializableIPAddress result turns into IPAddress through its implicit operator;
            // a FormatException here leaves port at -1.
            address = SerializableIPAddress.Parse(addressString);
            // int.Parse throws FormatException for non-digits and OverflowException beyond the int
            // range.
            port = int.Parse(portString);
        }

        /// <summary>
        /// 文字列からSerializableEndPointクラスへの暗黙の変換を行う
        /// </summary>
        /// <param name="str">変換元の文字列</param>
        /// <returns>暗黙の変換先のSerializableEndPointクラス</returns>
        public static implicit operator SerializableEndPoint(string str)
        {
            // A null string throws ArgumentNullException instead of giving a null endpoint.
            return Parse(str);
        }

        /// <summary>
        /// このSerializableEndPointの文字列表現を返す
        /// </summary>
        /// <returns>「address:port」形式の文字列。アドレスがない場合はnull</returns>
        public override string ToString()
        {
            if (Address != null)
            {
                IPEndPoint iep = new IPEndPoint(Address, Port);
                return iep.ToString();
            }
            // WriteXml passes this null to WriteString, which writes no text. Read back, either an
            // empty element or one with empty content ends as a null address with port -1.
            return null;
        }

        #region IXmlSerializableメンバ
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // An empty element means an empty endpoint. Read moves past it, because
            // ReadStartElement and ReadEndElement would expect content.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                Address = null;
                Port = -1;
                return;
            }
            reader.ReadStartElement();
            string content = reader.ReadString();
            IPAddress address = null;
            int port = -1;
            try
            {
                // Trim removes whitespace around the text. When Parse throws, port keeps the -1 it
                // was given at the start of Parse.
                Parse(content.Trim(), out address, out port);
            }
            catch
            {
                // The address may already be set when only the port fails.
                address = null;
            }
            // A fresh wrapper is built from the parsed IPAddress; null stays null, so Equals and
            // ToString see an empty endpoint.
            Address = (address != null) ? new SerializableIPAddress(address) : null;
            Port = port;
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Writes 'address:port' text, or nothing when Address is null.
            writer.WriteString(this.ToString());
        }
        #endregion
    }

    /// <summary>
    /// シリアル化可能なColor
    /// </summary>
    public class SerializableColor : IXmlSerializable
    {
        /// <summary>
        /// メンバ
        /// </summary>
        private static readonly ColorConverter cc;
        /// <summary>
        /// cc and DefaultColor are shared by all instances. colorString is the text that ToString
        /// and WriteXml return; it is kept beside color so writing never needs the converter, and
        /// the two change together.
        /// </summary>
        private static readonly Color DefaultColor;
        private Color color;
        private string colorString;

        /// <summary>
        /// SerializableColorクラスが暗黙的な初期化を行う
        /// </summary>
        static SerializableColor()
        {
            cc = new ColorConverter();
            DefaultColor = Color.White;
        }

        /// <summary>
        /// Color型の初期化を行う
        /// </summary>
        public SerializableColor() : this(DefaultColor) { }

        /// <summary>
        /// SerializableColorクラスの色を初期化する
        /// </summary>
        /// <param name="c">色</param>
        public SerializableColor(Color c)
        {
            color = c;
            // ColorConverter gives named colours by name, so the default Color.White is stored as
            // 'White'.
            colorString = cc.ConvertToString(color);
        }
        
        /// <summary>
        /// SerializableColorクラスからプリミティブ型のColorクラスへの暗黙の変換
        /// </summary>
        /// <param name="c">変換させるクラス</param>
        /// <returns>暗黙の変換先のプリミティブ型クラス</returns>
        public static implicit operator Color(SerializableColor c)
        {
            // Color is a struct, so the caller gets a copy.
            return c.color;
        }

        /// <summary>
        /// プリミティブ型のColorクラスからSerializableColorクラスへの暗黙の変換
        /// </summary>
        /// <param name="c">変換させるプリミティブ型のクラス</param>
        /// <returns>暗黙の変換先のSerializableColorクラス</returns>
        public static implicit operator SerializableColor(Color c)
        {
            return new SerializableColor(c);
        }

        /// <summary>
        /// 現在のオブジェクトを表現する文字列を返す
        /// </summary>
        /// <returns>現在のオブジェクトを表現する</returns>
        public override string ToString()
        {
            return colorString;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// XML形式から色を返す
        /// </summary>
        /// <param name="reader">変換元のXML形式</param>
        public void ReadXml(XmlReader reader)
        {
            // Text that ColorConverter cannot read leaves color and colorString unchanged, which
            // for an object XmlSerializer has just built means White.
            reader.ReadStartElement();
            try
            {
                //contentに文字列
                string content = reader.ReadString();
                color = (Color)cc.ConvertFromString(content);
                // Keeps the text exactly as read, so WriteXml writes back the same string and not
                // the converter's form.
                colorString = content;
            }
            catch
            {
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// 色をXML形式に書き込む
        /// </summary>
        /// <param name="writer">書き込み先</param>
        public void WriteXml(XmlWriter writer)
        {
            // WriteValue with a string writes it as element text, as WriteString does in the other
            // wrappers.
            writer.WriteValue(colorString);
        }
    }

    /// <summary>
    /// シリアル化可能なFont
    /// </summary>
    public class SerializableFont : IXmlSerializable
    {
        #region メンバ
        /// <summary>
        /// fc and DefaultFont are shared by all instances; fontString mirrors font and is what
        /// ToString and WriteXml return.
        /// </summary>
        private static readonly FontConverter fc;
        private static readonly Font DefaultFont;
        private Font font;
        private string fontString;
        #endregion

        /// <summary>
        /// SerializableFontクラスの初期化をする
        /// </summary>
        static SerializableFont()
        {
            fc = new FontConverter();
            // Built once; every wrapper made with the parameterless constructor holds this same
            // Font object.
            DefaultFont = new Font("MS UI Gothic", 12, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// デフォルトのフォントで初期化を行う
        /// 引数を入力しない場合はデフォルトでこれが呼ばれる
        /// </summary>
        public SerializableFont() : this(DefaultFont) { }

        /// <summary>
        /// 指定されたフォントで初期化
        /// </summary>
        /// <param name="f">フォント</param>
        public SerializableFont(Font f)
        {
            font = f;
            // The converter text is computed once here, and ToString later returns it without
            // touching font.
            fontString = fc.ConvertToString(font);
        }
        
        /// <summary>
        /// SerializableFontクラスからプリミティブ型のFontクラスに暗黙の変換を行う
        /// </summary>
        /// <param name="f">暗黙の変換を行うSerializableFont</param>
        /// <returns>暗黙の変換先のFont</returns>
        public static implicit operator Font(SerializableFont f)
        {
            // Returns the stored Font instance itself, which can be the shared default.
            return f.font;
        }

        /// <summary>
        /// プリミティブ型のFontクラスからSerializableFontクラスに暗黙の変換を行う
        /// </summary>
        /// <param name="f">暗黙の変換を行うFont</param>
        /// <returns>暗黙の変換先のSerializableFontクラス</returns>
        public static implicit operator SerializableFont(Font f)
        {
            return new SerializableFont(f);
        }

        /// <summary>
        /// SerializableFontクラスで使用したテキストを表す文字列
        /// </summary>
        /// <returns>フォントを表す文字列</returns>
        public override string ToString()
        {
            return fontString;
        }

        /// <summary>
        /// インターフェイスに必要なもの
        /// スキーマは提供しないため、nullを返す
        /// </summary>
        /// <returns>null</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// XMLから逆シリアル化してフォントを返す
        /// </summary>
        /// <param name="reader">XmlReader</param>
        public void ReadXml(XmlReader reader)
        {
            // Follows the colour wrapper: text that cannot be converted keeps the previous font
            // and string, which are the defaults after XmlSerializer builds the object.
            reader.ReadStartElement();

            try
            {
                //contentに文字列
                string content = reader.ReadString();
                //Fontに変換するためのコンバーターが定型文
                font = (Font)fc.ConvertFromString(content);
                // Stores the text as read, so the written form matches the input.
                fontString = content;
            }
            catch
            {
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// フォントをシリアル化し出力する
        /// </summary>
        /// <param name="writer">書き込み先</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteString(fontString);
        }
    }

    /// <summary>
    /// ushortの値を16進数で表記して
    /// XMLシリアル化可能な実装を行う
    /// </summary>
    public class HexdecimalUshort : IXmlSerializable
    {
        /// <summary>
        /// 値
        /// </summary>
        protected ushort Value;

        /// <summary>
        /// XMLクラスをシリアル化可能な実装でもって
        /// ushortクラスのゼロ値を初期化する
        /// </summary>
        public HexdecimalUshort() : this(0) { }

        /// <summary>
        /// XMLクラスをシリアル化可能な実装で値を初期化する
        /// </summary>
        /// <param name="value">XML利用時の初期値</param>
        public HexdecimalUshort(ushort value)
        {
            Value = value;
        }

        /// <summary>
        /// 文字列表現からXMLクラスをシリアル化可能な値に変換し
        /// 値を初期化する
        /// </summary>
        /// <param name="value">変換する値</param>
        public HexdecimalUshort(string value)
        {
            // Base 16 accepts an optional 0x prefix: 'ff' and '0xFF' both give 255. Values over
            // ffff throw OverflowException, and null gives 0.
            Value = Convert.ToUInt16(value, 16);
        }

        /// <summary>
        /// 現在のushortの値に対し実装した暗黙変換
        /// </summary>
        /// <param name="ushortHex">変換対象</param>
        /// <returns>ushortの値を返す</returns>
        public static implicit operator ushort(HexdecimalUshort ushortHex)
        {
            return ushortHex.Value;
        }

        /// <summary>
        /// 文字列表現への現在の値に対し実装した暗黙変換
        /// </summary>
        /// <param name="ushortHex">string表現を持っているクラス</param>
        /// <returns>入力に対するstring表現</returns>
        public static implicit operator string(HexdecimalUshort ushortHex)
        {
            // x4 pads to four lowercase digits: 255 becomes '00ff' and 4096 becomes '1000'.
            return ushortHex.Value.ToString("x4");
        }

        /// <summary>
        /// ushort値から暗黙変換を実施
        /// </summary>
        /// <param name="value">入力値</param>
        /// <returns>XMLクラスを最初だけ持ってコンバートした値</returns>
        public static implicit operator HexdecimalUshort(ushort value)
        {
            return new HexdecimalUshort(value);
        }

        /// <summary>
        /// string値から暗黙変換を実施
        /// </summary>
        /// <param name="value">入力値</param>
        /// <returns>XMLクラスを最初だけ持ってコンバートした値</returns>
        public static implicit operator HexdecimalUshort(string value)
        {
            // Hands the text to the parsing constructor, so bad hex throws at the conversion.
            return new HexdecimalUshort(value);
        }

        /// <summary>
        /// 現在の値を16進数4桁表記で表した文字列
        /// </summary>
        /// <returns>16進数表記文字列</returns>
        public override string ToString()
        {
            return Value.ToString("x4");
        }

        /// <summary>
        /// 表示書式を現在の値に適用するstring
        /// </summary>
        /// <param name="format">string表現に持ちたい変換式</param>
        /// <returns>変換した値</returns>
        public string ToString(string format)
        {
            // Any ushort format applies: 'X' turns 255 into 'FF', and 'D' turns it into '255'.
            return Value.ToString(format);
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// XML形式のデータをHexdecimalUshortクラスに逆シリアル化
        /// </summary>
        /// <param name="reader">文字列のXMLデータを参照する
        /// System.Xml.XmlReader</param>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Unlike the other wrappers, there is no catch here: text that is not hex makes
            // Convert throw, and the exception reaches whoever called XmlSerializer.
            reader.ReadStartElement();
            //contentに16進数の値
            string content = reader.ReadString();
            // Reads '00ff' back as 255, so WriteXml output round-trips.
            Value = Convert.ToUInt16(content, 16);
            reader.ReadEndElement();
        }

        /// <summary>
        /// HexdecimalUshortクラスをXMLのシリアル形式に変換
        /// </summary>
        /// <param name="writer">書き込み先を管理しているXMLライター</param>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            //xmlにushortの16進数（文字列）を出力
            writer.WriteString(Value.ToString("x4"));
        }
    }
}
