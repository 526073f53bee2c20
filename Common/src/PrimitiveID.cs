/*
 * Names the one-byte primitive codes, grouped by high nibble: 0x7x for NWK, 0x8x for flash ROM,
 * 0xAx for APS, plus 0xFE and 0xFF. Every Confirm value sits exactly one above its Request, for
 * example NlmeSetRequest 0x73 and NlmeSetConfirm 0x74.
 */
namespace Common
{
    /// <summary>
    /// プリミティブID
    /// </summary>
    public enum PrimitiveID : byte {
        /** NWK レイヤプリミティブ */
        NldeDataRequest                = 0x70 ,		/** データ送信要求                 */
        NldeDataConfirm                = 0x71 ,		/** データ送信完了                 */
        /// <summary>
        /// Indications have no Request partner, so the NWK Set pair starts at the odd value 0x73.
        /// </summary>
        NldeDataIndication             = 0x72 ,		/** データ受信通知                 */
        NlmeSetRequest                 = 0x73 ,		/** 設定変更要求                   */
        NlmeSetConfirm                 = 0x74 ,		/** 設定変更完了                   */
        NlmeGetRequest                 = 0x75 ,		/** 設定値取得要求                 */
        NlmeGetConfirm                 = 0x76 ,		/** 設定値取得完了                 */

        /** フラッシュROM プリミティブ */
        FlashGetRequest                = 0x80 ,		/** フラッシュアクセス要求         */
        /// <summary>
        /// In the flash block every Request is even and its Confirm odd: 0x80/0x81, 0x82/0x83,
        /// 0x84/0x85, 0x86/0x87.
        /// </summary>
        FlashGetConfirm                = 0x81 ,		/** フラッシュアクセス完了         */
        FlashSetRequest                = 0x82 ,		/** フラッシュ設定要求             */
        FlashSetConfirm                = 0x83 ,		/** フラッシュ設定完了             */
        FlashSyncRequest               = 0x84 ,		/** フラッシュ同期要求             */
        FlashSyncConfirm               = 0x85 ,		/** フラッシュ同期完了             */
        FlashEraseRequest              = 0x86 ,		/** フラッシュ消去要求             */
        FlashEraseConfirm              = 0x87 ,		/** フラッシュ消去完了             */

        /** APS レイヤプリミティブ */
        ApsDataRequest                 = 0xa0 ,		/** データ送信要求                 */
        ApsDataConfirm                 = 0xa1 ,		/** データ送信完了                 */
        ApsDataIndication              = 0xa2 ,		/** データ受信通知                 */
        ApsSetRequest                  = 0xa3 ,		/** 設定変更要求                   */
        ApsSetConfirm                  = 0xa4 ,		/** 設定変更完了                   */
        ApsGetRequest                  = 0xa5 ,		/** 設定値取得要求                 */
        ApsGetConfirm                  = 0xa6 ,		/** 設定値取得完了                 */
        ApsCmdRequest                  = 0xa7 ,		/** コマンド要求                   */
        /// <summary>
        /// 0xa8 is the highest APS code, and no member is defined for 0xa9 to 0xaf.
        /// </summary>
        ApsCmdConfirm                  = 0xa8,		/** コマンド完了                   */
        /** デバッグメッセージプリミティブ */
        DebugMsg                       = 0xfe ,		/** デバッグメッセージ             */
        /// <summary>
        /// 0xff is the top of the byte range, and the comment on this member marks it as an invalid
        /// primitive.
        /// </summary>
        InvalidPrimitive               = 0xff		/** 無効プリミティブ               */
    }
}
