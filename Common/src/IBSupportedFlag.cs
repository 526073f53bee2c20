using System;

namespace Common
{
    /// <summary>
    /// レジスタIBの対応を表すフラグ
    /// </summary>
    [Flags]
    public enum IBSupportedFlag
    {
        /// <summary>
        /// Zero has no bits set, so a test such as (flags &amp; UnSopported) != 0 is always false;
        /// compare with == instead.
        /// </summary>
        UnSopported = 0,                   // サポートしていません
        Node = 1,                          // 子機で有効
        Gw = 2,                            // 親機で有効
        RamWrite = 4,                      // RAM書き込み可
        FlashReadWrite = 8,                // FlashROM 読み出し/書き込み可
        /// <summary>
        /// Bit 1024 leaves room between Unique and Hidden, so new flags can take 32 up to 512
        /// without clashing.
        /// </summary>
        Unique = 16,                       // 固有設定
        Hidden = 1024,                     // 非表示設定(デバッグ機能)
    }
}
