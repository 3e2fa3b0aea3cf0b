#if NETFRAMEWORK
#endif
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Core.Interceptors;

using Newtonsoft.Json;
using Amazon.S3;
using Amazon.S3.Model;

using Serilog;
using IxveTo.grpc;

namespace IxveTo.Sdk {
    internal sealed class PipingModeCallInvoker : CallInvoker {
        internal const string ClientHeader = "x-ixveto-piping-client-id";
        internal const string LeaseHeader = "x-ixveto-piping-lease-id";

        private readonly CallInvoker _inner;
        private readonly Func<long> _milliseconds;
        private readonly object _sync = new object();
        private readonly SemaphoreSlim _sessionSemaphore;
        private readonly CancellationTokenSource _closing;
        private CancellationTokenSource _contextChanged;
        private long _generation;
        private ulong _clientId;
        private ulong _leaseId;
        private long _expiresAt;
        private bool _temporaryAllowance;
        private ulong _subscriptionClientId;
        private ulong _subscriptionLeaseId;
        private bool _closed;
        private bool _managedSessionOwned;
        private PipingModeSession _session;
        private Task _closeTask;

        internal PipingModeCallInvoker(CallInvoker inner, Func<long> milliseconds = null) {
            _inner = inner;
            var clock = Stopwatch.StartNew();
            _milliseconds = milliseconds ?? (() => clock.ElapsedMilliseconds);
            _sessionSemaphore = new SemaphoreSlim(1, 1);
            _closing = new CancellationTokenSource();
            _contextChanged = new CancellationTokenSource();
        }

        public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(
            Method<TRequest, TResponse> method,
            string host,
            CallOptions options,
            TRequest request) {
            return InvokeUnary(method, host, options, request, false);
        }

        private AsyncUnaryCall<TResponse> InvokeUnary<TRequest, TResponse>(
            Method<TRequest, TResponse> method,
            string host,
            CallOptions options,
            TRequest request,
            bool managed)
            where TRequest : class
            where TResponse : class {
            bool isPipingControl = request is BeginPipingModeRequest
                || request is KeepAlivePipingModeRequest
                || request is EndPipingModeRequest;
            if (!isPipingControl) {
                // Mode-gated QUAVIREX and lifecycle messages must not renew the idle
                // mode timer. A permitted temporary QUAVIREX command expires with it.
                return _inner.AsyncUnaryCall(method, host, WithLease(options), request);
            }

            long generation;
            long started;
            bool renews;
            bool endingTemporaryLease;
            CancellationTokenRegistration registration;
            lock (_sync) {
                if (_closed && !(managed && request is EndPipingModeRequest)) {
                    throw new RpcException(new Status(StatusCode.Unavailable, "The piping transport is closed."));
                }
                if (_managedSessionOwned && !managed) {
                    throw new InvalidOperationException(
                        "A managed piping session owns this connection. Use its EndAsync method.");
                }
                ExpireLocked();
                generation = ++_generation;
                started = _milliseconds();
                var keepAlive = request as KeepAlivePipingModeRequest;
                renews = keepAlive != null
                    && _leaseId != 0
                    && keepAlive.ClientInstanceId == _clientId
                    && keepAlive.LeaseId == _leaseId;
                endingTemporaryLease = request is EndPipingModeRequest && _temporaryAllowance;
                // Keep the sampled temporary allowance usable while this call is
                // pending. Only replace or conclude authority after success.
                if (!(request is KeepAlivePipingModeRequest)) {
                    ClearLocked(false);
                }
            }
            registration = options.CancellationToken.Register(() => ClearIfCurrent(generation));
            AsyncUnaryCall<TResponse> call;
            try {
                call = _inner.AsyncUnaryCall(method, host, options, request);
            } catch {
                registration.Dispose();
                ClearIfCurrent(generation);
                throw;
            }
            return new AsyncUnaryCall<TResponse>(
                ObserveAsync(call.ResponseAsync, request, generation, started, renews, endingTemporaryLease, registration),
                call.ResponseHeadersAsync,
                call.GetStatus,
                call.GetTrailers,
                () => {
                    if (!call.ResponseAsync.IsCompleted) {
                        ClearIfCurrent(generation);
                    }
                    call.Dispose();
                });
        }

        private async Task<TResponse> ObserveAsync<TRequest, TResponse>(
            Task<TResponse> pending,
            TRequest request,
            long generation,
            long started,
            bool canRenew,
            bool endingTemporaryLease,
            CancellationTokenRegistration cancellation)
            where TResponse : class {
            try {
                var response = await pending.ConfigureAwait(false);
                lock (_sync) {
                    if (_closed || generation != _generation) {
                        return InactiveResponse(response, "The piping operation was superseded or cancelled.");
                    }
                    ClearLocked(false);
                    var begin = request as BeginPipingModeRequest;
                    if (begin != null && response is BeginPipingModeResponse success && success.Success) {
                        SetLocked(begin.ClientInstanceId, success.LeaseId, started,
                            success.LeaseTimeoutMs, success.TemporaryAllowanceActive);
                    } else if (canRenew && request is KeepAlivePipingModeRequest keepAlive
                        && response is KeepAlivePipingModeResponse renewal
                        && renewal.Success && renewal.LeaseId == keepAlive.LeaseId) {
                        SetLocked(keepAlive.ClientInstanceId, renewal.LeaseId, started,
                            renewal.LeaseTimeoutMs, renewal.TemporaryAllowanceActive);
                    }
                    RefreshSubscriptionLocked(endingTemporaryLease);
                    if (_leaseId == 0 && !(request is EndPipingModeRequest)) {
                        return InactiveResponse(response, "The piping lease was not acknowledged before its local deadline.");
                    }
                }
                return response;
            } catch {
                ClearIfCurrent(generation);
                throw;
            } finally {
                cancellation.Dispose();
            }
        }

        private static TResponse InactiveResponse<TResponse>(TResponse response, string message)
            where TResponse : class {
            var begin = response as BeginPipingModeResponse;
            if (begin != null && begin.Success) {
                var inactive = begin.Clone();
                inactive.Success = false;
                inactive.TemporaryAllowanceActive = false;
                inactive.StatusCode = (uint)StatusCode.Aborted;
                inactive.Message = message;
                return (TResponse)(object)inactive;
            }

            var keepAlive = response as KeepAlivePipingModeResponse;
            if (keepAlive != null && keepAlive.Success) {
                var inactive = keepAlive.Clone();
                inactive.Success = false;
                inactive.TemporaryAllowanceActive = false;
                inactive.StatusCode = (uint)StatusCode.Aborted;
                inactive.Message = message;
                return (TResponse)(object)inactive;
            }
            return response;
        }

        private void SetLocked(ulong clientId, ulong leaseId, long started, uint timeout, bool temporaryAllowance) {
            // Reserve the anticipatory-renewal interval before the late camera
            // deadline. Use the shortest camera limit from either response.
            long deadline = started + Math.Min(timeout, 5000u);
            if (clientId == 0 || leaseId == 0 || timeout == 0 || _milliseconds() >= deadline) {
                return;
            }
            _clientId = clientId;
            _leaseId = leaseId;
            _expiresAt = deadline;
            _temporaryAllowance = temporaryAllowance;
        }

        private void ClearLocked(bool signal = true) {
            _clientId = 0;
            _leaseId = 0;
            _expiresAt = 0;
            _temporaryAllowance = false;
            if (signal) {
                RefreshSubscriptionLocked();
            }
        }

        private void RefreshSubscriptionLocked(bool force = false) {
            // Normal authoritative mode-gated command permissions and expiries
            // are independent of piping transitions; subscribe only to a
            // transport-originated temporary-allowance change.
            var temporaryClientId = _temporaryAllowance ? _clientId : 0;
            var temporaryLeaseId = _temporaryAllowance ? _leaseId : 0;
            if (!force && _subscriptionClientId == temporaryClientId
                && _subscriptionLeaseId == temporaryLeaseId) {
                return;
            }
            _subscriptionClientId = temporaryClientId;
            _subscriptionLeaseId = temporaryLeaseId;
            SignalContextChangedLocked();
        }

        private void SignalContextChangedLocked() {
            var previous = _contextChanged;
            _contextChanged = new CancellationTokenSource();
            previous.Cancel();
            previous.Dispose();
        }

        internal CancellationToken ContextChangedToken {
            get {
                lock (_sync) {
                    // If explicit lifecycle expiry has not yet been observed,
                    // do not hand out a source that is already cancelled.
                    ExpireLocked();
                    return _contextChanged.Token;
                }
            }
        }

        private void ClearIfCurrent(long generation) {
            lock (_sync) {
                if (generation == _generation) {
                    ++_generation;
                    ClearLocked(true);
                }
            }
        }

        private void ExpireLocked() {
            if (_leaseId != 0 && _milliseconds() >= _expiresAt) {
                ++_generation;
                ClearLocked(true);
            }
        }

        private CallOptions WithLease(CallOptions options) {
            lock (_sync) {
                ExpireLocked();
                var headers = new Metadata();
                if (options.Headers != null) {
                    foreach (var header in options.Headers) {
                        if (header.Key != ClientHeader && header.Key != LeaseHeader) {
                            headers.Add(header);
                        }
                    }
                }
                if (_leaseId != 0 && !_closed) {
                    headers.Add(ClientHeader, _clientId.ToString(CultureInfo.InvariantCulture));
                    headers.Add(LeaseHeader, _leaseId.ToString(CultureInfo.InvariantCulture));
                }
                return options.WithHeaders(headers);
            }
        }

        internal async Task<PipingModeSession> BeginSessionAsync(
            ulong clientId, ulong requestId, CancellationToken cancellationToken) {
            using (var operation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _closing.Token)) {
                await _sessionSemaphore.WaitAsync(operation.Token).ConfigureAwait(false);
                bool sessionCreated = false;
                QUAVIREXCameraService.QUAVIREXCameraServiceClient client = null;
                BeginPipingModeResponse beginResponse = null;
                try {
                    PipingModeSession session;
                    lock (_sync) {
                        if (_closed) {
                            throw new InvalidOperationException("The piping transport is closed.");
                        }
                        ExpireLocked();
                        if (_managedSessionOwned || _leaseId != 0) {
                            // The caller MUST coordinate, reject, or explicitly
                            // end the inactive session. The transport does not
                            // silently turn a mode change into endPipingModeAsync.
                            throw new InvalidOperationException("A piping session is already active on this connection.");
                        }
                        _managedSessionOwned = true;
                    }

                    client = new QUAVIREXCameraService.QUAVIREXCameraServiceClient(
                        _inner.Intercept(new ManagedLifecycleInterceptor(this)));
                    long started = _milliseconds();
                    operation.CancelAfter(5000);
                    beginResponse = await client.BeginPipingModeAsync(
                        new BeginPipingModeRequest { ClientInstanceId = clientId, RequestId = requestId },
                        deadline: DateTime.UtcNow.AddMilliseconds(5000),
                        cancellationToken: operation.Token).ConfigureAwait(false);
                    operation.Token.ThrowIfCancellationRequested();
                    if (!beginResponse.Success) {
                        throw new InvalidOperationException(beginResponse.Message);
                    }
                    if (beginResponse.LeaseId == 0 || beginResponse.RenewalIntervalMs == 0
                        || beginResponse.RenewalIntervalMs
                            >= Math.Min(beginResponse.LeaseTimeoutMs, 5000u)) {
                        throw new InvalidOperationException("The camera returned invalid piping lease timing or identity.");
                    }
                    lock (_sync) {
                        operation.Token.ThrowIfCancellationRequested();
                        if (_closed) {
                            throw new InvalidOperationException("The piping transport is closed.");
                        }
                        _session = new PipingModeSession(client, clientId, beginResponse, started,
                            _milliseconds, ReleaseSession);
                        sessionCreated = true;
                        // If close started after snapshotting the session,
                        // the close task owns its final independent end call.
                        session = _session;
                    }
                    return session;
                } finally {
                    if (!sessionCreated && client != null) {
                        if (beginResponse != null && beginResponse.LeaseId != 0) {
                            try {
                                using (var cleanup = new CancellationTokenSource(1000)) {
                                    await client.EndPipingModeAsync(
                                    new EndPipingModeRequest { ClientInstanceId = clientId, LeaseId = beginResponse.LeaseId },
                                    deadline: DateTime.UtcNow.AddMilliseconds(1000),
                                    cancellationToken: cleanup.Token).ConfigureAwait(false);
                                }
                            } catch {
                                // The camera lifecycle generation reclaims an unended operation.
                            }
                        }
                        ReleaseSession();
                    }
                    _sessionSemaphore.Release();
                }
            }
        }

        private void ReleaseSession() {
            lock (_sync) {
                _session = null;
                _managedSessionOwned = false;
            }
        }

        internal Task CloseAsync() {
            lock (_sync) {
                if (_closeTask != null) {
                    return _closeTask;
                }
                // Begin user-visible invalidation before waiting for transport
                // serialization. The final endpoint below remains authoritative.
                _session?.EndAsync();
                _closed = true;
                _closing.Cancel();
                _closeTask = Task.Run(() => CloseCoreAsync());
                return _closeTask;
            }
        }

        private async Task CloseCoreAsync() {
            await _sessionSemaphore.WaitAsync().ConfigureAwait(false);
            ulong clientId;
            ulong leaseId;
            PipingModeSession session;
            try {
                lock (_sync) {
                    ExpireLocked();
                    clientId = _clientId;
                    leaseId = _leaseId;
                    session = _session;
                    ++_generation;
                    ClearLocked(true);
                }
            } finally {
                _sessionSemaphore.Release();
            }
            if (session != null) {
                await session.EndAsync().ConfigureAwait(false);
                return;
            }
            if (leaseId == 0) {
                return;
            }
            try {
                // Close an orphaned or superseded lifecycle operation without
                // waiting for its local piping wrapper generation to expire.
                // The bounded endpoint itself is still the final cleanup
                // authority.
                using (var cancellation = new CancellationTokenSource(1000)) {
                    await new QUAVIREXCameraService.QUAVIREXCameraServiceClient(_inner).EndPipingModeAsync(
                    new EndPipingModeRequest { ClientInstanceId = clientId, LeaseId = leaseId },
                    deadline: DateTime.UtcNow.AddMilliseconds(1000),
                    cancellationToken: cancellation.Token).ConfigureAwait(false);
                }
            } catch {
                // The camera lifecycle generation reclaims an unreachable lease.
            }
        }

        private sealed class ManagedLifecycleInterceptor : Interceptor {
            private readonly PipingModeCallInvoker _owner;
            internal ManagedLifecycleInterceptor(PipingModeCallInvoker owner) {
                _owner = owner;
            }

            public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(
                TRequest request,
                ClientInterceptorContext<TRequest, TResponse> context,
                AsyncUnaryCallContinuation<TRequest, TResponse> continuation) {
                return _owner.InvokeUnary(
                    context.Method, context.Host, context.Options, request, true);
            }
        }

        public override TResponse BlockingUnaryCall<TRequest, TResponse>(
            Method<TRequest, TResponse> method,
            string host,
            CallOptions options,
            TRequest request) {
            if (request is BeginPipingModeRequest
                || request is KeepAlivePipingModeRequest
                || request is EndPipingModeRequest) {
                using (var call = InvokeUnary(method, host, options, request, false)) {
                    return call.ResponseAsync.GetAwaiter().GetResult();
                }
            }
            return _inner.BlockingUnaryCall(method, host, WithLease(options), request);
        }

        public override AsyncServerStreamingCall<TResponse> AsyncServerStreamingCall<TRequest, TResponse>(
            Method<TRequest, TResponse> method,
            string host,
            CallOptions options,
            TRequest request) {
            return _inner.AsyncServerStreamingCall(method, host, WithLease(options), request);
        }

        public override AsyncClientStreamingCall<TRequest, TResponse> AsyncClientStreamingCall<TRequest, TResponse>(
            Method<TRequest, TResponse> method,
            string host,
            CallOptions options) {
            return _inner.AsyncClientStreamingCall(method, host, WithLease(options));
        }

        public override AsyncDuplexStreamingCall<TRequest, TResponse> AsyncDuplexStreamingCall<TRequest, TResponse>(
            Method<TRequest, TResponse> method,
            string host,
            CallOptions options) {
            return _inner.AsyncDuplexStreamingCall(method, host, WithLease(options));
        }
    }
}
