namespace Common
{
    /// <summary>
    /// Status一覧
    /// </summary>
    public enum Status : byte {
        /** Phyレイヤ */
        Success         = 0x00,  // 正常
        /// <summary>
        /// The high range of the byte tells which layer raised the code: 0x01 to 0x12 for PHY, 0x20
        /// upward for MAC, 0x40 upward for NWK and 0xa0 upward for APS.
        /// </summary>
        PhyInvalidFrameFormatOrClosed  = 0x01,  // 不正なフレームフォーマット又はフレームクローズ
        PhyInvalidFrameFormat  = 0x02,  // 不正なフレームフォーマットです
        PhyBusyTx       = 0x03,  // パケット送信中です
        PhyUnknownPrimitive  = 0x04,  // 不明なプリミティブです
        PhyUnknownPib   = 0x05,  // 不明な属性です
        PhyInvalidPibValue  = 0x06,  // 属性の値が不正です
        PhyInvalidPibFormat   = 0x07,  // 属性長が不正です
        PhyUnknownState  = 0x08,  // 不明なステートです
        PhyInvalidSetStateFormat  = 0x09,  // RESETステートの長さを間違えています
        PhyInvalidEdCcaFormat   = 0x0a,  // EDCCAの長さを間違えています
        PhyBusyEdCca    = 0x0b,  // EDCCA中のRESETステートです
        PhyNotRxEdCca    = 0x0c,  // EDCCAの対象がRxステートではありません
        PhySLleepTx     = 0x0d,  // スリープ中またはパケット送信中です
        PhyBusyRx       = 0x0e,  // パケット受信中は要求を実行できません
        PhyIvalidSyncFormat    = 0x0f,  // ステート変更パケットに対するステート要求長が不正です
        PhyIvalidRegSetFormat   = 0x10,  // レジスタ設定要求の長さが不正です
        PhyIvalidRegGetFormat  = 0x11,  // レジスタ取得要求の長さが不正です
		PhyBusySetRx			= 0x12,	// 受信設定変更中です。

        /** Macレイヤ */
        MacUnknownPrimitive = 0x20,  // 不明なプリミティブです
        /// <summary>
        /// Several layers each define their own "unknown attribute", "invalid value" and "invalid
        /// length" codes, so the same kind of fault maps to a different byte per layer.
        /// </summary>
        MacWithoutAck   = 0x21,  // ACKパケットの受信に失敗しました
        MacUnknownMib   = 0x22,  // 不明な属性です
        MacInvalidMibValue  = 0x23,  // 属性の値が不正です
        MacInvalidMibFormat = 0x24,  // 属性長が不正です
        MacChannelBusy  = 0x25,  // パケット送信に失敗しました
        MacInvalidFrameFormat   = 0x26,  // 不正なパケットフォーマットを検出しました
        MacCannotTxPeriod   = 0x27,  // 設定に誤りがあります
        MacBusyTx       = 0x28,  // 送信中は実行できません
        MacInvalidTimedActiveValue  = 0x29,  // mac_timedactive_time or mac_sleep_time　が不正です
        MacInvalidTimedActiveRequest  = 0x2a,  // mac_timedactive_timeが不正です
        MacPowermodeIsHp    = 0x2b,  // mac_powermodeが"HP"です
        MacReadOnlyMib  = 0x2c,  // 属性はReadOnlyです
        MacInvalidSyncRequest   = 0x2d,  // 不正なバイト数です
        MacDisableOnlyHpMode = 0x2e,  // Disable要求可能なモードではありません

        /** Nwkレイヤ */
        NwkUnknownPrimitive           = 0x40,    // 不明なプリミティブです
        NwkUnknownIb                  = 0x41,    // 不明な属性です
        NwkInvalidValue               = 0x42,    // 属性の値が不正です
        NwkInvalidFormat              = 0x43,    // 属性長が不正です
        NwkInvalidSyncRequest         = 0x44,    // 不正なバイト数です
        NwkReadOnly                   = 0x45,    // 属性はReadOnlyです
        NwkMsCannotSet                = 0x46,    // 属性は子機で変更はできません
        NwkNoParent                   = 0x47,    // 親(Gw)が見つかりません
        NwkHeaderError                = 0x48,    // Nwkヘッダー部のフォーマット不正です
        NwkInvalidDataRequest         = 0x49,	 // 不正データ要求です
        /// <summary>
        /// This member has no Nwk prefix but still falls in the NWK range.
        /// </summary>
        NoRoute                       = 0x4a,    // ルートがみつかりません
        NwkPayloadTooLong             = 0x4b,    // 下りペイロードが長すぎます。
        NwkResendQueueLost            = 0x4c,    // 再送に失敗しました
        NwkGwDownBusy                 = 0x4d,    // GWの下りデータ処理中はステートを変更できません。
		NwkBusy						  = 0x4e,	 // 送信中(通知中)はステート変更できません
		NwkInvalidStartRequest		  = 0x4f,	 // 不正なStart要求です	
		NwkInvalidStopRequest		  = 0x50,	 // 不正なStop要求です。

        /** Apsレイヤ */
        ApsUnknownCommand = 0xa0,  // 未知のコマンドです
        /// <summary>
        /// The APS codes share the values 0xa0 and 0xa1 with the APS primitive IDs; they are
        /// separate enums, so a cast between them will not raise an error.
        /// </summary>
        ApsPortUsed       = 0xa1,	// 指定したポートは既に使われています

        /** ネットワークレイヤの一意私な初期状態 */
        MasterKeyNULL         = 0xfc,		/* マスタキーが全0です                     */

        /** フラッシュROM ステータス */
        FlashNotFound             = 0xc0 ,		/* FLASHが見つからない                     */
        /// <summary>
        /// The flash codes take 0xc0 to 0xc4, which is a separate range from the 0xfc, 0xfe and
        /// 0xff entries.
        /// </summary>
        FlashBufferTooShort           = 0xc1 ,		/* バッファが短い                          */
        FlashOutOfMemory             = 0xc2 ,		/* メモリオーバー                          */
        FlashAccessError            = 0xc3 ,		/* アクセスエラー                          */
        FlashInvalidLength             = 0xc4 ,		/* 長さ不正                                */

        /** コネクタ終了ステータス */
        Canceled           = 0xfe,          /** コネクタの接続処理がキャンセルされました  */
        Unknown               = 0xff      // 未知

    }
}
