// Does the engine's part: logs to a file through UniLogFileLogger, and copies or pastes through
// LinuxClipboardInterface.
using System;
using System.IO;
using Elements.Assets;
using Elements.Core;
using FrooxEngine;
using Renderite.Host;

// Every command needs at least the log path and the command name; exit code 2 marks wrong usage.
if (args.Length < 2)
{
    Console.Error.WriteLine("usage: LOG copy-text TEXT | LOG copy-image FILE | LOG paste [OUT]");
    return 2;
}

var logger = new UniLogFileLogger(args[0]);
// With an engine set, log lines carry its frame rate; the logger tests expect FPS 0 before one is
// set.
logger.SetEngine(new Engine { PerfStats = new PerfStats { FPS = 60 } });
using var clipboard = new LinuxClipboardInterface();

switch (args[1])
{
    case "copy-text":
        await clipboard.SetText(args[2]);
        UniLog.Log($"Copied text: {args[2]}");
        break;
    case "copy-image":
        using (var file = File.OpenRead(args[2]))
            await clipboard.SetBitmap(Bitmap2D.Load(file, Path.GetExtension(args[2]).TrimStart('.')));
        UniLog.Log($"Copied image: {args[2]}");
        break;
    case "paste":
        // Image is checked first, then files, then text, so a clipboard that offers several kinds
        // is pasted as the first match.
        if (clipboard.ContainsImage)
        {
            var output = args.Length > 2 ? args[2] : "pasted.png";
            // The image is always encoded as PNG, whatever extension the output name has.
            using (var file = File.Create(output))
                (await clipboard.GetImage()).Save(file, "png", 100, true);
            UniLog.Log($"Pasted image: {output}");
        }
        else if (clipboard.ContainsFiles)
            foreach (var path in await clipboard.GetFiles())
                UniLog.Log($"Pasted file: {path}");
        else if (clipboard.ContainsText)
            UniLog.Log($"Pasted text: {await clipboard.GetText()}");
        else
            UniLog.Warning("The clipboard holds nothing to paste");
        break;
    default:
        UniLog.Error($"Unknown command: {args[1]}");
        break;
}

// Awaiting Complete lets the logged lines reach the file before exit; the logger tests expect an
// end marker line and nothing written after it.
await logger.Complete();
return 0;
