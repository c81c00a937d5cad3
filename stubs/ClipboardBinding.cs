// Stand-in for the native clipboard binding: works on the X clipboard through xclip.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace resonite_clipboard_cs;

public static class ResoniteClipboard
{
    private const string TEXT_MIME = "text/plain;charset=utf-8";

    /// <summary>The offered MIME types, or null when nothing owns the clipboard.</summary>
    public static List<string>? AvailableMimeTypes()
    {
        var (ok, data) = Paste("TARGETS");
        return ok ? new List<string>(Encoding.UTF8.GetString(data).Split('\n', StringSplitOptions.RemoveEmptyEntries)) : null;
    }

    public static string? PasteText()
    {
        var (ok, data) = Paste(TEXT_MIME);
        return ok ? Encoding.UTF8.GetString(data) : null;
    }

    public static byte[] PasteWithType(string mime) => Paste(mime).data;

    public static void CopyText(string text)
    {
        var data = Encoding.UTF8.GetBytes(text);
        CopyWithType(data, (uint)data.Length, TEXT_MIME);
    }

    /// <summary>
    /// xclip stays behind in the background to own the selection, so only the first process is
    /// waited for, and its output is never read.
    /// </summary>
    public static void CopyWithType(byte[] data, uint length, string mime)
    {
        using var process = Start("-i", mime);
        process.StandardInput.BaseStream.Write(data, 0, (int)length);
        process.StandardInput.Close();
        process.WaitForExit();
    }

    private static (bool ok, byte[] data) Paste(string mime)
    {
        using var process = Start("-o", mime);
        process.StandardInput.Close();
        var output = new MemoryStream();
        process.StandardOutput.BaseStream.CopyTo(output);
        process.WaitForExit();
        return (process.ExitCode == 0, output.ToArray());
    }

    private static Process Start(string direction, string mime) =>
        Process.Start(new ProcessStartInfo("xclip", new[] { "-selection", "clipboard", direction, "-t", mime })
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;
}
