/*
 * Holds the user-facing strings as compile-time constants, grouped in nested static classes for
 * the main window, the about box, failures, menus, the open dialog, saving, settings and row
 * states. Some entries are composite format strings whose numbered placeholders the caller must
 * fill in order. The rest are plain labels. Because they are const, each value is copied into the
 * code that uses it when that code is built.
 */
namespace ScanFine;

/// <summary>
/// 画面に出す文言を 1 か所に集めたもの。設定を足すたびに増えていくので、
/// 文言の探し物はここだけを見ればよくしてある。
/// </summary>
public static class AppText
{
    public const string WindowTitle    = "ScanFine";
    public const string DropHint       = "スキャン画像をここにドロップ";
    public const string DropHintSub    = "傾きを自動で直し、余白を切り落とします";
    /// <summary>
    /// The mark is its own constant, and the Failure messages below do not contain it.
    /// </summary>
    public const string FailureMark    = "⚠";

    public const string StatusIdle         = "準備完了";
    public const string StatusWorking      = "解析中...";
    /// <summary>
    /// The three-section angle format prints a sign for positive and negative values and plain zero
    /// otherwise. For example, 1.234 gives "+1.23", -0.5 gives "-0.50", and 0.001 rounds to zero
    /// and falls to the third section as "0.00". {3:F0} rounds the milliseconds to a whole number,
    /// so 12.6 gives "13".
    /// </summary>
    public const string StatusSuccessFormat      = "傾き {0:+0.00;-0.00;0.00}° を検出して補正   {1} x {2} px   {3:F0} ミリ秒";
    /// <summary>
    /// Same layout as the success line without the angle, so the placeholders shift down by one:
    /// {0} and {1} are the sizes and {2} is the milliseconds.
    /// </summary>
    public const string StatusStraightFormat     = "傾きなし (切り出しのみ)   {0} x {1} px   {2:F0} ミリ秒";
    /// <summary>
    /// Three spaces, the same gap used between fields inside the status formats above.
    /// </summary>
    public const string StatusSeparator = "   ";

    public const string SettingsButton = "設定";
    public const string ClearButton    = "クリア";
    public const string SaveButton     = "保存";
    public const string RotateLeftButton  = "左に回す";
    public const string RotateRightButton = "右に回す";
    public const string SettingsFolderOpenFailedFormat = "設定フォルダを開けませんでした: {0}";
    public const string ReadMeOpenFailedFormat         = "ReadMe を開けませんでした: {0}";

    /// <summary>
    /// 使い方・よくある質問をまとめたページ。
    /// </summary>
    public const string ReadMeUrl = "https://software-site.example/software/ScanFine_ReadMe.html";

    public static class About
    {
        public const string Title          = "バージョン情報";
        public const string VersionFormat  = "バージョン {0}";
        /// <summary>作った人が置いているサイト。</summary>
        public const string SiteUrl        = "https://software-site.example/";
        public const string SiteOpenFailedFormat = "配布元を開けませんでした: {0}";
        public const string OkButton       = "OK";
    }

    /// <summary>
    /// The embedded \n line breaks put the {0} detail in its own paragraph between the headline and
    /// the advice to reopen the program.
    /// </summary>
    public const string UnexpectedFailureFormat = "予期しない問題が起きました。\n\n{0}\n\n動作がおかしいときは ScanFine を開き直してください。";

    public static class Failure
    {
        public const string NoForeground       = "画像から何も見つかりませんでした。スキャナーの蓋を閉じて取り込んだ画像か確認してください。";
        public const string TooSmall           = "ジャケットの輪郭を見つけられませんでした。白いジャケットをスキャナーの白い蓋で押さえた場合など、背景と明るさが近すぎると起こります。濃い色の紙を上に載せてスキャンし直すと直ります。";
        public const string NoPlatenInCorners  = "スキャン画像ではないようです。画像の四隅に台紙 (スキャナーの蓋) が写っていないため、傾きを測る手掛かりがありません。ジャケットの周りに余白が入るようにスキャンした画像をお使いください。";
        public const string FillsImage         = "ジャケットが画像の四隅まで届いています。周囲に余白が入るようにスキャンし直してください。";
        public const string OutlineTooSparse   = "輪郭がはっきりしませんでした。背景とジャケットの明るさが近すぎる可能性があります。";
        public const string Degenerate         = "見つかった形が細長すぎます。ジャケット全体が写っているか確認してください。";
        public const string Unknown            = "傾きを判定できませんでした。";

        /// <summary>
        /// LoadFailed and CorrectFailed are format strings even though they lack the Format suffix,
        /// so a value for {0} must be supplied.
        /// </summary>
        public const string LoadFailed         = "この画像を開けませんでした: {0}";
        public const string CorrectFailed      = "この画像を処理できませんでした: {0}";
        public const string FolderHasNoScans   = "このフォルダに画像が見つかりませんでした。";
        public const string Interrupted        = "この画像の処理が予期せず止まりました。";
    }

    public static class Menu
    {
        /// <summary>
        /// The underscore marks the following letter as the access key, so this label shows as
        /// ファイル(F) with F as the mnemonic.
        /// </summary>
        public const string File         = "ファイル(_F)";
        public const string Open         = "画像を開く(_O)...";
        public const string Save         = "保存(_S)";
        public const string Clear        = "一覧をクリア(_C)";
        public const string OpenSettingsFolder = "設定フォルダを開く(_D)";
        public const string Exit         = "終了(_X)";
        /// <summary>
        /// These are display text shown beside the menu items. The strings themselves bind no keys.
        /// </summary>
        public const string OpenKeys     = "Ctrl+O";
        public const string SaveKeys     = "Ctrl+S";

        public const string Tools        = "ツール(_T)";
        public const string Settings     = "設定(_S)...";

        public const string Help         = "ヘルプ(_H)";
        public const string ReadMe       = "ReadMe(_R)";
        public const string About        = "バージョン情報(_A)...";
    }

    public static class OpenDialog
    {
        public const string Title       = "スキャン画像を開く";
        public const string ImagesEntry = "画像ファイル";
        public const string AllFilesEntry = "すべてのファイル";
    }

    /// <summary>
    /// 保存まわりの文言。
    /// </summary>
    public static class Save
    {
        public const string SavedFormat       = "保存しました: {0}";
        public const string NotSavedYet       = "保存ボタンで書き出します";
        public const string TurnedNotSavedYet = "向きを変えました。保存ボタンで書き出します";
        /// <summary>
        /// The Save messages carry the ⚠ mark in their own text, unlike the Failure messages.
        /// </summary>
        public const string NoFreeName         = "⚠ 保存できる名前が見つかりませんでした。保存先のフォルダを確認してください。";
        public const string SaveFailedFormat       = "⚠ 保存できませんでした: {0}";
        public const string FolderMissingFormat    = "⚠ 保存先のフォルダが見つかりません: {0}";
    }

    public static class Settings
    {
        public const string Title           = "ScanFine の設定";

        public const string FormatHeader    = "出力形式";
        public const string FormatJpeg      = "JPG で保存する";
        public const string FormatJpegNote  = "音楽ファイルに埋め込むならこれ (ファイルが小さい)";
        public const string FormatPng       = "PNG で保存する";
        public const string FormatPngNote   = "画質は落ちないが、写真では数倍の大きさになる";
        public const string FormatMatch     = "元の画像に合わせる";
        public const string FormatMatchNote = "PNG は PNG、JPG は JPG。それ以外 (BMP・TIFF など) は PNG";

        public const string QualityHeader   = "JPG の画質";
        public const string QualityNote     = "数字が大きいほどきれい。PNG では使いません";

        public const string DestinationHeader = "保存先";
        public const string DestinationSource = "元の画像と同じフォルダ";
        public const string DestinationChosen = "指定したフォルダ";
        public const string BrowseButton      = "参照...";
        public const string NoFolderChosen    = "(フォルダが選ばれていません)";

        public const string NameHeader        = "ファイル名の語尾";
        /// <summary>
        /// {0} is where the suffix currently typed is inserted after the sample base name.
        /// </summary>
        public const string NameNote          = "例: scan080{0}   空にすると元の名前のままになります";

        public const string PlatenTrimHeader    = "縁を削る上限";
        public const string PlatenTrimNote      = "台紙が写り込んだ分は辺ごとに測って削ります。これは 1 辺あたりの上限で、普段は触りません";
        /// <summary>
        /// The percent sign sits outside the braces, so the value is shown as given and not
        /// multiplied by 100. For example, 2.5 shows as "2.5 %" and 3 shows as "3.0 %".
        /// </summary>
        public const string PlatenTrimValueFormat  = "{0:0.0} %";

        public const string WidthHeader       = "保存する画像の横幅";
        public const string WidthOption       = "横幅を制限する";
        public const string WidthNote         = "これより広い画像だけ縮めます。狭い画像はそのまま、縦は比率のままです";
        /// <summary>
        /// {0} takes the width limit as a number, so 1200 shows as "1200 px".
        /// </summary>
        public const string WidthValueFormat  = "{0} px";

        public const string OverwriteOption   = "同じ名前のファイルがあれば上書きする";
        public const string OverwriteNote     = "外しておくと _2、_3 と番号が付きます。元の画像は上書きしません";

        public const string TrimOption        = "印刷の外側の白い余白も切り落とす";
        public const string TrimNote          = "ブックレットの綴じ代など、絵柄の外にある紙の白い部分を落とします。白フチが絵柄の一部の場合は外してください";

        public const string AutoSaveOption    = "ドロップしたら保存まで自動で行う";
        public const string AutoSaveNote      = "外すと、確認してから保存ボタンを押す形になります";

        public const string OkButton          = "OK";
        public const string CancelButton      = "キャンセル";
    }

    /// <summary>
    /// Short labels for a row's state, one per ScanState member and matching it by name: Waiting,
    /// Working, Saved, Unsaved and Failed.
    /// </summary>
    public static class State
    {
        public const string Waiting = "待機中";
        /// <summary>
        /// This has the same wording as StatusWorking but is a separate constant, so editing one
        /// leaves the other unchanged.
        /// </summary>
        public const string Working = "解析中...";
        public const string Saved   = "保存しました";
        public const string Unsaved = "未保存";
        public const string Failed  = "判定できず";
    }
}
