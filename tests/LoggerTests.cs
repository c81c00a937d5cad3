/*
 * Checks UniLogFileLogger against the file it writes: lines in order with a level mark, time and
 * frame rate, an end marker after Complete, and the rules for SetEngine. Each test instance gets
 * its own temporary file.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Elements.Core;
using FrooxEngine;
using Renderite.Host;
using Xunit;

namespace Renderite.Host.Tests;

public class LoggerTests
{
    private readonly string _path = Path.GetTempFileName();

    private string[] Lines()
    {
        // FileShare.ReadWrite lets the read succeed while the logger may still hold the file open
        // for writing.
        using var reader = new StreamReader(new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public async Task LinesReachTheFileInOrderUntilComplete()
    {
        var logger = new UniLogFileLogger(_path);
        UniLog.Log("info");
        UniLog.Warning("warning");
        UniLog.Flush();
        // Lines can reach the file after the calls return, so the test polls for up to five
        // seconds.
        Assert.True(SpinWait.SpinUntil(() => Lines().Length == 2, 5000));

        // An FPS of 59.6 is expected as 60 in the error line, while the earlier lines, written
        // with no engine, show 0.
        logger.SetEngine(new Engine { PerfStats = new PerfStats { FPS = 59.6f } });
        UniLog.Error("error");
        await logger.Complete();
        // Logged after Complete, this must not reach the file, so exactly four lines are expected,
        // the last being the end marker.
        UniLog.Log("after complete");

        var lines = Lines();
        Assert.Equal(4, lines.Length);
        Assert.Matches(@"^ℹ️\d\d:\d\d:\d\d\.\d{3} \(FPS: 0\):\tinfo$", lines[0]);
        Assert.Matches(@"^⚠️\d\d:\d\d:\d\d\.\d{3} \(FPS: 0\):\twarning$", lines[1]);
        Assert.Matches(@"^❌\d\d:\d\d:\d\d\.\d{3} \(FPS: 60\):\terror$", lines[2]);
        Assert.Equal("<<< LOG END >>>", lines[3]);
    }

    [Fact]
    public async Task EngineIsSetOnceAndNeverNull()
    {
        var logger = new UniLogFileLogger(_path);
        Assert.Throws<ArgumentNullException>(() => logger.SetEngine(null!));
        logger.SetEngine(new Engine());
        Assert.Throws<InvalidOperationException>(() => logger.SetEngine(new Engine()));
        await logger.Complete();
    }
}
