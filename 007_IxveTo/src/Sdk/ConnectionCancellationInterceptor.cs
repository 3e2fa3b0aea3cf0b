using Grpc.Core;
using Grpc.Core.Interceptors;

namespace IxveTo.Sdk
{
    internal sealed class ConnectionCancellationInterceptor : Interceptor
    {
        private readonly CancellationToken _cancellationToken;

        internal ConnectionCancellationInterceptor(CancellationToken cancellationToken)
        {
            _cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Only unary async calls get the connection token; streaming and blocking calls pass
        /// through unchanged.
        /// </summary>
        public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(
            TRequest request,
            ClientInterceptorContext<TRequest, TResponse> context,
            AsyncUnaryCallContinuation<TRequest, TResponse> continuation)
        {
            // Fails fast when the connection is already closed instead of starting a call.
            _cancellationToken.ThrowIfCancellationRequested();

            // Replaces any token the caller set on the call options, so only connection close
            // cancels the call.
            var options = context.Options.WithCancellationToken(_cancellationToken);
            var updatedContext = new ClientInterceptorContext<TRequest, TResponse>(context.Method, context.Host, options);
            return continuation(request, updatedContext);
        }
    }
}
