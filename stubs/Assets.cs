// Stand-in for the engine's asset library: a bitmap that is decoded and encoded by ImageSharp.
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;

namespace Elements.Assets;

public class Bitmap2D
{
    private readonly Image<Rgba32> _image;

    private Bitmap2D(Image<Rgba32> image) => _image = image;

    /// <summary>Decodes an image; ImageSharp finds the format from the data itself.</summary>
    public static Bitmap2D Load(Stream stream, string extension) => new(Image.Load<Rgba32>(stream));

    /// <summary>Encodes in the format that the extension names; quality is for JPEG; the flag is not used here.</summary>
    public void Save(Stream stream, string extension, int quality, bool flag)
    {
        var format = Configuration.Default.ImageFormatsManager.FindFormatByFileExtension(extension);
        var encoder = format is JpegFormat
            ? new JpegEncoder { Quality = quality }
            : Configuration.Default.ImageFormatsManager.FindEncoder(format);
        _image.Save(stream, encoder);
    }
}
