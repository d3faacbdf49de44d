namespace ScanFine.ViewModels;

/// <summary>
/// 1 行の状態。
/// </summary>
internal enum ScanState
{
    /// <summary>
    /// Code may compare or store these by position, so add new members at the end.
    /// </summary>
    Waiting,
    Working,

    /// <summary>保存できた。</summary>
    Saved,

    /// <summary>写し終えたが、まだファイルは書き出していない。設定で自動保存を切っているとき。</summary>
    Unsaved,

    /// <summary>判定できなかった。</summary>
    Failed
}
