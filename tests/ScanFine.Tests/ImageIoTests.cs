/*
 * Checks that ImageIo.HasKnownExtension accepts image suffixes in any letter case, and refuses
 * other suffixes and a name without one.
 */
using ScanFine.Core.Imaging;

namespace ScanFine.Tests;

public class ImageIoTests
{
    [Fact]
    public void HasKnownExtension_IgnoresCaseAndRefusesOtherSuffixes()
    {
        Assert.True(ImageIo.HasKnownExtension("SCAN.JPG"));
        Assert.True(ImageIo.HasKnownExtension("booklet.Tiff"));
        Assert.False(ImageIo.HasKnownExtension("notes.txt"));
        Assert.False(ImageIo.HasKnownExtension("scan"));
    }
}
