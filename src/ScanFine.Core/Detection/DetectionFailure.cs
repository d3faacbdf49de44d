namespace ScanFine.Core.Detection;

/// <summary>
/// Why cover detection declined a scan.
/// </summary>
public enum DetectionFailure
{
	/// <summary>
	/// None is the only value a successful result carries.
	/// </summary>
	None,
	NoForeground,
	ForegroundTooSmall,
	NoPlatenInCorners,
	ForegroundFillsImage,
	OutlineTooSparse,
	DegenerateRectangle,
}
