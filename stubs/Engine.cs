// Stand-in for the game engine's types that the sources use: the clipboard interface, the image
// formats in order of preference, and the engine with its frame statistics. Not the engine.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elements.Assets;

namespace FrooxEngine;

public interface IClipboardInterface : IDisposable
{
    bool ContainsText { get; }
    bool ContainsFiles { get; }
    bool ContainsImage { get; }
    Task<List<string>> GetFiles();
    Task<Bitmap2D> GetImage();
    Task<string?> GetText();
    Task<bool> SetBitmap(Bitmap2D bitmap);
    Task<bool> SetText(string? text);
}

public static class CommonClipboard
{
    public readonly record struct ImageFormat(string OLE, string Extension);

    public static readonly ImageFormat[] ImageFormats =
    {
        new("image/png", "png"),
        new("image/jpeg", "jpg"),
        new("image/bmp", "bmp"),
        new("image/gif", "gif"),
        new("image/tiff", "tiff"),
        new("image/webp", "webp"),
    };
}

public class Engine
{
    public PerfStats? PerfStats { get; set; }
}

public class PerfStats
{
    public float FPS { get; set; }
}
