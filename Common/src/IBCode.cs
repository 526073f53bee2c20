/*
 * Defines the one-byte attribute codes, grouped by name prefix into numeric blocks: Phy from 0x01,
 * Mac from 0x10, Nwk from 0xb0 and a single Mesh code at 0x40. Each member carries an IB attribute
 * with three arguments: a bitwise-OR of IBSupportedFlag values, an integer, and a Japanese display
 * text. The flag sets mix Node, Gw, RamWrite, FlashReadWrite and Hidden, and no entry here uses
 * Unique. The block order in the source does not follow numeric order, since Mesh at 0x40 is
 * listed after the Nwk codes.
 */
namespace Common
{
    /// <summary>
    /// Byte backing keeps every code within 0x00 to 0xFF. Casting a byte that no member names still
    /// yields an IBCode, just an unnamed one, so Enum.IsDefined is what separates listed codes from
    /// gaps.
    /// </summary>
    public enum IBCode : byte {
        
        /** PHY レイヤID */
        [IB(IBSupportedFlag.Node|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"チャネル")] PhyChannel                       = 0x01,
        /// <summary>
        /// The flags here are Node|RamWrite|FlashReadWrite = 1+4+8 = 13. PhyChannel above is
        /// Node|FlashReadWrite|Hidden = 1+8+1024 = 1033, so unlike PhyChannel this entry sets
        /// RamWrite and leaves Hidden clear.
        /// </summary>
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite,1,"送信出力")] PhyTxPower                      = 0x02,
        /// <summary>
        /// Node|RamWrite|FlashReadWrite|Hidden = 1+4+8+1024 = 1037 is the commonest combination in
        /// this enum, on 21 of its 53 codes.
        /// </summary>
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"CCA閾値")] PhyCcaThreshold                  = 0x03,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"スニフ閾値")] PhySniffThreshhold               = 0x04,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"アンテナモード")] PhyAnntenaMode       = 0x05,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,2,"プリアンブル設定")] PhyPreambleConfig       = 0x06,

        /** MAC レイヤID */
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Gw,2,"PANId")] MacPanId                        = 0x10,
        /// <summary>
        /// MacPanId above and this entry both use Node|Gw = 3, with neither RamWrite nor
        /// FlashReadWrite set.
        /// </summary>
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Gw,2,"ショートアドレス")] MacShortAddress                 = 0x11,
        /// <summary>
        /// Only the Node bit is set (value 1), so the Gw bit is clear for this code.
        /// </summary>
        [IB(IBSupportedFlag.Node,8,"IEEEアドレス")] MacIeeeAddress                = 0x12,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"Ackタイムアウト")] MacAckTimeout                   = 0x13,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.Hidden,2,"MAC動作モード")] MacPowerMode                   = 0x14,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"CCAモード")] MacCcaMode                     = 0x15,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"スニフ時間")] MacSniffTime                   = 0x16,
        /// <summary>
        /// Node|Hidden = 1025 sets no RamWrite or FlashReadWrite bit.
        /// </summary>
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Hidden,6,"Dutyサイクル")] MacDuty                        = 0x17,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"プロミスキャスモード")] MacPromiscuous                = 0x18,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,7,"TURTLE設定")] MacTurtle                      = 0x19,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,2,"CCA設定")] MacCcaTime                     = 0x1a,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,3,"マルチチャネルモード")] MacMultiChannelMode          = 0x1b,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,4,"Duty制御モード")] MacDutyCicleMode             = 0x1c,
        /// <summary>
        /// The value jumps from 0x1c to 0x1e, and no member is defined for 0x1d.
        /// </summary>
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,8,"送信制御設定")] MacTxControl                 = 0x1e,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"MAC Disable")] MacDisable                   = 0x1f,

        /** NWK レイヤID */
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Gw,1,"プロトコルバージョン")] NwkProtocolVersion            = 0xb0,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Gw,1,"ノードタイプ")] NwkNodeType                   = 0xb1,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Gw,4, "Nwkアドレス")] NwkAddress                    = 0xb2,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Gw|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite,3,"Hello設定")] NwkHelloConfig               = 0xb3,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite,4,"Rrec設定")] NwkRrecConfig                = 0xb4,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite,3,"上り再送設定")] NwkUpRetransmitConfig         = 0xb5,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite,3,"下り再送設定")] NwkDownRetransmitConfig       = 0xb6,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite,1,"リンクメトリック")] NwkLinkMetricConfig          = 0xb7,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite,1,"ブロードキャストジッタ")] NwkBroadCastJitter            = 0xb8,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Gw,2,"パスコスト")] NwkPathCost                  = 0xb9,
        /// <summary>
        /// The integer argument is 0 here, as it is for NwkChannelPage and NwkRoutingTable. The
        /// flags are Node|Gw|Hidden = 1+2+1024 = 1027.
        /// </summary>
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Gw|IBSupportedFlag.Hidden,0,"ネイバテーブル")] NwkNeighborTable             = 0xba,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"スリープサイクル")] NwkSleepCycle                 = 0xbb,
        /// <summary>
        /// The four statistics codes 0xbc to 0xbf all use Node|RamWrite|Hidden = 1029 and the
        /// integer 20, the largest integer argument in the enum.
        /// </summary>
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.Hidden,20,"上りデータ統計")] NwkUpDataStat                = 0xbc,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.Hidden,20,"下りデータ統計")] NwkDownDataStat              = 0xbd,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.Hidden,20,"Rrec統計")] NwkRrecStat                   = 0xbe,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.Hidden,20,"Hello統計")] NwkHelloStat                  = 0xbf,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.Hidden,3,"Turtle設定")] NwkTurtleConfig                = 0xc0,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,6,"固定親設定")] NwkFixParent                    = 0xc1,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"ネイバ削除設定")] NwkNeighborRemoveWhenFail     = 0xc2,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,2,"Rrecアグリゲート時間")] NwkRrecAggreageTime           = 0xc3,
        /// <summary>
        /// UnSopported is 0, so no bit is set and any mask test for Node, Gw or another flag on
        /// this entry comes out false. HasFlag(IBSupportedFlag.UnSopported) is true for every
        /// value, so only comparing the whole flag value with zero singles this entry out.
        /// </summary>
        [IB(IBSupportedFlag.UnSopported,2,"マルチチャネル設定")] NwkMultiChannel                 = 0xc4,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.FlashReadWrite,0,"Nwkチャネルサポート")] NwkChannelPage                  = 0xc5,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Gw|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,2,"SSID")] NwkSsid                         = 0xc6,
        /// <summary>
        /// Node|Gw|FlashReadWrite = 11 has no RamWrite bit, and the integer is 16.
        /// </summary>
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Gw|IBSupportedFlag.FlashReadWrite,16,"Nwkマスタ鍵")] NwkMasterKey                   = 0xc7,
        /// <summary>
        /// This entry is the reverse of NwkMasterKey: Node|Gw|RamWrite = 7 sets RamWrite but not
        /// FlashReadWrite.
        /// </summary>
        [IB(IBSupportedFlag.Node|IBSupportedFlag.Gw|IBSupportedFlag.RamWrite,1,"KeySN")] NwkKeySN                        = 0xc8,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,4,"Hello Request送信設定")] NwkHelloReqConfig              = 0xc9,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,5,"GW切り替え設定")] NwkGwSwithConfig                 = 0xca,
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"セキュリティ強制")] NwkForceSecurity                = 0xcb,
        /// <summary>
        /// The value jumps from 0xcb to 0xcf, and no member is defined for 0xcc to 0xce.
        /// </summary>
        [IB(IBSupportedFlag.Node|IBSupportedFlag.RamWrite|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,1,"Nwk Disable")] NwkDisable                      = 0xcf,
        /// <summary>
        /// This code and the next are the only ones without the Node bit. Here the flags are Gw
        /// alone = 2, and the next entry uses Gw|RamWrite = 6.
        /// </summary>
        [IB(IBSupportedFlag.Gw,0,"ルーティングテーブル")] NwkRoutingTable                       = 0xd0,
        [IB(IBSupportedFlag.Gw|IBSupportedFlag.RamWrite,4,"Rrecキャッシュタイム")] NwkRrecCacheTime                     = 0xd1,

        /** MESH レイヤID  */
        [IB(IBSupportedFlag.Node|IBSupportedFlag.FlashReadWrite|IBSupportedFlag.Hidden,2,"APL応答ジッタ" )] MeshAplResponseJitter          = 0x40
    }
}
