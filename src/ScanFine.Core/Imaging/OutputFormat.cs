namespace ScanFine.Core.Imaging;

/// <summary>
/// Encoding chosen when a frame is saved.
/// </summary>
public enum OutputFormat
{
	/// <summary>
	/// MatchSource keeps the encoding of the loaded file.
	/// </summary>
	MatchSource,
	Png,
	Jpeg,
}
