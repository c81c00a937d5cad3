/*
 * Round-trips text, a URI list and an image through the system clipboard with
 * LinuxClipboardInterface. The URI list is written with ResoniteClipboard directly, because the
 * interface offers no call that copies a list of files. Each test writes to the clipboard before
 * it reads, so no test depends on what an earlier test left there.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Elements.Assets;
using Renderite.Host;
using resonite_clipboard_cs;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

// The clipboard is one per display, and UniLog's events are global.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Renderite.Host.Tests;

public class ClipboardTests
{
    private readonly LinuxClipboardInterface _clipboard = new();

    [Fact]
    public async Task CopiedTextIsPastedBack()
    {
        // Accented Latin, CJK and a symbol together make any loss in the UTF-8 round trip show up
        // in the comparison.
        await _clipboard.SetText("héllo, 世界 ✓");

        Assert.True(_clipboard.ContainsText);
        Assert.Equal("héllo, 世界 ✓", await _clipboard.GetText());
    }

    [Fact]
    public async Task UriListGivesLocalPathsAlone()
    {
        // The blank line and the entry without the file scheme are expected to be dropped, and %20
        // decoded to a space, which leaves two local paths.
        var data = Encoding.UTF8.GetBytes("file:///tmp/a%20b.txt\r\n\r\nnot a uri\r\nfile:///home/user/c.png\r\n");
        ResoniteClipboard.CopyWithType(data, (uint)data.Length, "text/uri-list");

        Assert.True(_clipboard.ContainsFiles);
        Assert.Equal(new[] { "/tmp/a b.txt", "/home/user/c.png" }, await _clipboard.GetFiles());
    }

    [Fact]
    public async Task ImageIsPastedBackOnlyWhenOffered()
    {
        // Copying plain text first ensures the clipboard offers no image, so GetImage is expected
        // to throw InvalidOperationException.
        await _clipboard.SetText("no image");
        Assert.False(_clipboard.ContainsImage);
        Assert.False(_clipboard.ContainsFiles);
        await Assert.ThrowsAsync<InvalidOperationException>(() => _clipboard.GetImage());

        // A 3 by 2 blue image with two changed pixels checks both position and colour, which a
        // uniform image would not.
        using var image = new Image<Rgba32>(3, 2, new Rgba32(0, 0, 255));
        image[0, 0] = new Rgba32(255, 0, 0);
        image[2, 1] = new Rgba32(10, 200, 30);
        using var png = new MemoryStream();
        image.SaveAsPng(png);
        // The stream is rewound after writing, or Load would start reading at its end.
        png.Position = 0;
        await _clipboard.SetBitmap(Bitmap2D.Load(png, "png"));

        Assert.True(_clipboard.ContainsImage);
        using var pasted = new MemoryStream();
        (await _clipboard.GetImage()).Save(pasted, "png", 100, true);
        pasted.Position = 0;
        using var back = Image.Load<Rgba32>(pasted);
        // PNG is lossless, so the size and every pixel must come back exactly.
        Assert.Equal(image.Size(), back.Size());
        for (var y = 0; y < image.Height; y++)
            for (var x = 0; x < image.Width; x++)
                Assert.Equal(image[x, y], back[x, y]);
    }
}
