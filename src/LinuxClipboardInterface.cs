/*
 * Gives the engine Linux clipboard access through ResoniteClipboard, identifying content by MIME
 * type. The Contains properties query the MIME types on offer, and images are matched against
 * CommonClipboard.ImageFormats in array order. Pasted URI lists become local paths, images are
 * decoded off the calling thread, and both setters always report success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Elements.Assets;
using FrooxEngine;
using resonite_clipboard_cs;

namespace Renderite.Host;

public sealed class LinuxClipboardInterface : IClipboardInterface
  {
        private const string UTF8_TEXT_MIME = "text/plain;charset=utf-8";
        private const string URI_LIST_MIME = "text/uri-list";

        public bool ContainsText => HasMime(UTF8_TEXT_MIME);
        public bool ContainsFiles => HasMime(URI_LIST_MIME);
        public bool ContainsImage => GetImageMime() is not null;
    
	public void Dispose()
	{
	}
    
	public Task<List<string>> GetFiles()
	{
		var data = ResoniteClipboard.PasteWithType(URI_LIST_MIME);
		// Entries that don't parse as absolute URIs, such as an empty trailing line, are dropped.
		var files = Encoding.UTF8.GetString(data).Split('\n');
		var list = new List<string>();
		foreach (var file in files)
		{
			if (Uri.TryCreate(file, UriKind.Absolute, out var parsed))
			{
				list.Add(parsed.LocalPath);
			}
		}
		return Task.FromResult(list);
	}
    
	public Task<Bitmap2D> GetImage()
	{
		// Throws when no known image format is offered, so callers should check ContainsImage
		// first.
		var mime = GetImageMime()!.Value;
		var imgData = ResoniteClipboard.PasteWithType(mime.OLE);
		return Task.Run(() =>
		{
            using var stream = new MemoryStream(imgData);
            return Bitmap2D.Load(stream, mime.Extension);
		});
	}

	public Task<string?> GetText()
	{
		var text = ResoniteClipboard.PasteText();
		return Task.FromResult<string?>(text);
	}

	public Task<bool> SetBitmap(Bitmap2D bitmap)
	{
		using var stream = new MemoryStream();
		// The image is encoded as TIFF to match the MIME type it is published under.
		bitmap.Save(stream, "tiff", 85, true);
		var data = stream.ToArray();
		ResoniteClipboard.CopyWithType(data, (uint)data.Length, "image/tiff");
		return Task.FromResult(true);
	}

	public Task<bool> SetText(string? text)
	{
		ResoniteClipboard.CopyText(text!);
		return Task.FromResult(true);
	}
    
    private static bool HasMime(string mime_type)
    {
        var mimes = ResoniteClipboard.AvailableMimeTypes();
        // A null list of MIME types counts as the type being absent.
        if (mimes is null) return false;
        return mimes.Contains(mime_type);
    }
    
    private static CommonClipboard.ImageFormat? GetImageMime()
    {
        var n_formats = CommonClipboard.ImageFormats.Length;
        for (int i = 0; i < n_formats; ++i)
        {
            var format = CommonClipboard.ImageFormats[i];
            // When several formats are offered, the one listed earliest in ImageFormats wins.
            if (HasMime(format.OLE)) return format;
        }
        return null;
    }
}
