using System.Text.Json;

namespace ScanFine.Services;

/// <summary>
/// Keeps <see cref="ScanFineSettings"/> as JSON in the user's application-data folder.
/// </summary>
internal static class AppSettings
{
    const string FileName = "settings.json";

    static readonly JsonSerializerOptions Options = new() { WriteIndented = true };

    public static string SettingsFolderPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ScanFine");

    static string SettingsFilePath => Path.Combine(SettingsFolderPath, FileName);

    /// <summary>
    /// A missing or unreadable file gives the defaults, so the first start and a damaged file
    /// both open normally.
    /// </summary>
    public static ScanFineSettings Load()
    {
        try
        {
            return JsonSerializer.Deserialize<ScanFineSettings>(File.ReadAllText(SettingsFilePath), Options)
                ?? new ScanFineSettings();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            return new ScanFineSettings();
        }
    }

    /// <summary>
    /// A folder that cannot be written keeps the settings for this run only; closing the window
    /// must not fail because of it.
    /// </summary>
    public static void Save(ScanFineSettings settings)
    {
        try
        {
            Directory.CreateDirectory(SettingsFolderPath);
            File.WriteAllText(SettingsFilePath, JsonSerializer.Serialize(settings, Options));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // The settings stay in use until the next save tries again.
        }
    }
}
