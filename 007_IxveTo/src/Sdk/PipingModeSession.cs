/*
 * Keeps a headless piping-mode lease alive on the camera in the background, then ends it when
 * asked or when renewal fails. The constructor starts RunAsync at once. RunAsync renews once per
 * renewal interval with a rising sequence number until EndAsync cancels the shared token source or
 * an error occurs. It then always sends EndPipingMode, disposes the token source, runs the release
 * callback and resolves Completion. EndAsync and DisposeAsync return the same lifetime task, so
 * repeated calls await one end result.
 */
using IxveTo.grpc;

namespace IxveTo.Sdk;

public sealed class PipingModeSession : IAsyncDisposable
{
    private readonly QUAVIREXCameraService.QUAVIREXCameraServiceClient _client;
    private readonly ulong _clientId;
    private readonly ulong _leaseId;
    private readonly uint _interval;
    /// <summary>
    /// This is the creator's millisecond clock. All timing compares its readings, so the started
    /// value must come from the same clock.
    /// </summary>
    private readonly Func<long> _milliseconds;
    /// <summary>
    /// Runs once, in RunAsync's finally, after the renewal loop and the end request.
    /// </summary>
    private readonly Action _release;
    private readonly Task<Response> _lifetime;
    /// <summary>
    /// EndAsync cancels this to stop renewal. RunAsync disposes it on exit, which is why EndAsync
    /// checks _finished under _sync first.
    /// </summary>
    private CancellationTokenSource? _stop = new();
    /// <summary>
    /// Holds the failure that ended the session, or null for a requested, successful end.
    /// </summary>
    private readonly TaskCompletionSource<Exception?> _completion = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly object _sync = new();
    private bool _finished;

    internal PipingModeSession(QUAVIREXCameraService.QUAVIREXCameraServiceClient client, ulong clientId,
        BeginPipingModeResponse accepted, long started, Func<long> milliseconds, Action release)
    {
        _client = client; _clientId = clientId; _leaseId = accepted.LeaseId;
        _interval = accepted.RenewalIntervalMs; _milliseconds = milliseconds; _release = release;
        // Task.Run keeps the renewal loop off the caller's thread. The first renewal is timed from
        // the started value.
        _lifetime = Task.Run(() => RunAsync(started, accepted.LeaseTimeoutMs));
    }

    /// <summary>
    /// Completes when a background lease failure stops an unattended session.
    /// </summary>
    public Task<Exception?> Completion => _completion.Task;

    /// <summary>
    /// Stops renewal and asks the camera to finish the piping session.
    /// </summary>
    public Task<Response> EndAsync()
    {
        // Checking _finished under the lock keeps Cancel from reaching a source RunAsync has
        // already disposed.
        lock (_sync) if (!_finished) _stop!.Cancel();
        return _lifetime;
    }

    public async ValueTask DisposeAsync()
    {
        var result = await EndAsync().ConfigureAwait(false);
        // A failed end response is raised as an exception carrying its message.
        if (!result.Success) throw new InvalidOperationException(result.Message);
    }

    private async Task<Response> RunAsync(long started, uint timeout)
    {
        Exception? failure = null;
        try
        {
            ulong sequence = 0;
            while (true)
            {
                _stop!.Token.ThrowIfCancellationRequested();
                // The lease counts as lasting at most 5000 ms from the last renewal start. With
                // started 10000 and timeout 8000, the expiry is 15000.
                var grantedExpiry = started + Math.Min(timeout, 5000u);
                // Waits until one interval after started. With interval 2000 and the clock at
                // 10050, that is 1950 ms, or 0 if the time has already passed.
                var remaining = Math.Max(0L, started + _interval - _milliseconds());
                if (_interval == 0 || _interval >= Math.Min(timeout, 5000u))
                    throw new InvalidOperationException("The camera returned invalid piping renewal timing.");
                await Task.Delay(checked((int)remaining), _stop.Token).ConfigureAwait(false);
                // The time left until expiry becomes both the RPC deadline and the cancel timeout.
                // In the example that is 15000 - 12000 = 3000 ms.
                var timeoutMs = grantedExpiry - _milliseconds();
                if (timeoutMs <= 0) throw new TimeoutException("The piping lease expired before renewal.");
                using var renewal = CancellationTokenSource.CreateLinkedTokenSource(_stop.Token);
                renewal.CancelAfter(checked((int)timeoutMs));
                // The next cycle is timed from when this request was sent.
                started = _milliseconds();
                var accepted = await _client.KeepAlivePipingModeAsync(new KeepAlivePipingModeRequest
                {
                    ClientInstanceId = _clientId, LeaseId = _leaseId, Sequence = checked(sequence += 1)
                }, deadline: DateTime.UtcNow.AddMilliseconds(timeoutMs), cancellationToken: renewal.Token).ConfigureAwait(false);
                // An end request made while the renewal was in flight overrides its result.
                _stop.Token.ThrowIfCancellationRequested();
                if (!accepted.Success || accepted.LeaseId != _leaseId)
                    throw new InvalidOperationException(string.IsNullOrWhiteSpace(accepted.Message)
                        ? "The camera rejected the piping renewal." : accepted.Message);
                // Only the timeout is refreshed; the interval stays as first accepted.
                timeout = accepted.LeaseTimeoutMs;
            }
        }
        catch (OperationCanceledException) when (_stop!.IsCancellationRequested) { }
        catch (Grpc.Core.RpcException) when (_stop!.IsCancellationRequested) { }
        catch (Exception exception) { failure = exception; }
        // Ending always runs. Cancellation and RPC errors count as failures only when no end was
        // requested.
        Response ended;
        try
        {
            // The end request gets its own one-second budget, separate from the cancelled stop
            // token.
            using var end = new CancellationTokenSource(1000);
            ended = await _client.EndPipingModeAsync(new EndPipingModeRequest
            {
                ClientInstanceId = _clientId, LeaseId = _leaseId
            }, deadline: DateTime.UtcNow.AddMilliseconds(1000), cancellationToken: end.Token).ConfigureAwait(false);
            // An earlier renewal failure takes precedence over a rejected end.
            if (!ended.Success && failure == null) failure = new InvalidOperationException(ended.Message);
        }
        catch (Exception exception)
        {
            failure ??= exception;
            // When the end call throws, a failed Response with status code 14 and the exception
            // text is returned.
            ended = new Response { Success = false, Message = exception.Message, StatusCode = 14 };
        }
        finally
        {
            lock (_sync) { _finished = true; _stop!.Dispose(); }
            _release();
        }
        // Completion resolves only after release has run.
        _completion.TrySetResult(failure);
        return ended;
    }
}
