using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Elements.Core;
using FrooxEngine;

namespace Renderite.Host;

/// <summary>
/// Writes <c>UniLog</c> output to a file.
/// </summary>
public class UniLogFileLogger
{
  private enum LogType
  {
    Info,
    Warning,
    Error,
    Flush,
    Completion,
  }

  private struct LogData
  {
    public string? message;
    public LogType type;
    public DateTime timestamp;
    public float fps;
  }

  private StreamWriter _stream;

  private ActionBlock<LogData> _processor;

  /// <summary>
  /// The engine.
  /// </summary>
  public Engine Engine { get; private set; }

  /// <summary>
  /// Create a <see cref="UniLogFileLogger" />.
  /// </summary>
  /// <param name="file">The file name to which to write the output.</param>
  public UniLogFileLogger(string file)
  {
    _stream = File.CreateText(file);
    // One worker with ordered processing keeps lines in posting order and keeps writes off the
    // shared writer from overlapping.
    _processor = new ActionBlock<LogData>(Log,
      new() { MaxDegreeOfParallelism = 1, EnsureOrdered = true });
    UniLog.OnLog += OnLog;
    UniLog.OnWarning += OnWarning;
    UniLog.OnError += OnError;
    UniLog.OnFlush += OnFlush;
  }

  /// <summary>
  /// Set the engine property.
  /// </summary>
  /// <param name="engine">The engine instance.</param>
  /// <exception cref="ArgumentNullException"></exception>
  /// <exception cref="InvalidOperationException"></exception>
  public void SetEngine(Engine engine)
  {
    if (engine == null)
      throw new ArgumentNullException(nameof(engine));
    // The engine can be set only once; until then FPS is logged as 0.
    if (this.Engine != null)
      throw new InvalidOperationException(
        $"{nameof(Engine)} has already been assigned");
    this.Engine = engine;
  }

  /// <summary>Stop logging, and flush.</summary>
  public async Task Complete()
  {
    // Unhooking stops new messages; one that another thread is already delivering is handled by
    // the lock below.
    UniLog.OnLog -= OnLog;
    UniLog.OnWarning -= OnWarning;
    UniLog.OnError -= OnError;
    UniLog.OnFlush -= OnFlush;

    // Under the lock that PostLog takes, no post falls between the marker and the close.
    lock (_processor)
    {
      // Signal a flush/dispose.
      PostLog(null!, LogType.Completion);

      // Posts made after this call are refused, so nothing can follow the completion marker.
      _processor.Complete();
    }
    await _processor.Completion; // Flush.
  }

  private void OnLog(string message) => PostLog(message, LogType.Info);
  private void OnWarning(string message) => PostLog(message, LogType.Warning);
  private void OnError(string message) => PostLog(message, LogType.Error);
  private void OnFlush() => PostLog(null!, LogType.Flush);

  private void PostLog(string message, LogType type)
  {
    lock (_processor)
      _processor.Post(new LogData
      {
        message = message,
        type = type,
        timestamp = DateTime.Now,
        // Engine can be null.
        fps = Engine?.PerfStats?.FPS ??
              0,
      });
  }

  private async Task Log(LogData data)
  {
    switch (data.type)
    {
      case LogType.Flush:
        await _stream.FlushAsync().ConfigureAwait(false);
        break;
      case LogType.Completion:
        await _stream.WriteLineAsync("<<< LOG END >>>")
          .ConfigureAwait(false);
        await _stream.FlushAsync().ConfigureAwait(false);
        // The completion marker is always the last item, so nothing else uses the writer after
        // this.
        _stream.Dispose();

        break;
      default:
        var msg = PrefixMessage(data);
        await _stream.WriteLineAsync(msg).ConfigureAwait(false);
        break;
    }
  }

  private string PrefixMessage(LogData data) =>
    $"{MessageTypePrefix(data.type)}{data.timestamp.ToMillisecondTimeString()} (FPS: {data.fps:F0}):\t{data.message}";

  private static string MessageTypePrefix(LogType type) =>
    type switch
    {
      LogType.Info => "ℹ\uFE0F",
      LogType.Warning => "⚠\uFE0F",
      LogType.Error => "❌",
      _ => throw new ArgumentException($"Invalid type: {type}"),
    };
}
