/*
 * A gRPC client interceptor that ties every asynchronous unary call to a connection-wide
 * cancellation token given at construction. Before forwarding a call, it fails at once if that
 * token is already cancelled. It then rewrites the call options so the call carries either the
 * connection token alone or a token linked to both it and the caller's token.
 */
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

        public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(
            TRequest request,
            ClientInterceptorContext<TRequest, TResponse> context,
            AsyncUnaryCallContinuation<TRequest, TResponse> continuation)
        {
            _cancellationToken.ThrowIfCancellationRequested();

            // Combines the connection token with any token the caller set on the call options,
            // so either connection close or the caller cancels the call.
            var callerToken = context.Options.CancellationToken;
            // When the caller's token can never be cancelled, linking would add nothing, so the
            // connection token simply replaces it and no token source has to be disposed.
            if (!callerToken.CanBeCanceled)
            {
                var options = context.Options.WithCancellationToken(_cancellationToken);
                var updatedContext = new ClientInterceptorContext<TRequest, TResponse>(context.Method, context.Host, options);
                return continuation(request, updatedContext);
            }

            var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(_cancellationToken, callerToken);
            var linkedOptions = context.Options.WithCancellationToken(linkedSource.Token);
            var linkedContext = new ClientInterceptorContext<TRequest, TResponse>(context.Method, context.Host, linkedOptions);
            AsyncUnaryCall<TResponse> call;
            try
            {
                call = continuation(request, linkedContext);
            }
            catch
            {
                // If starting the call throws, there is no response task that could dispose the
                // linked source later, so it is released here before rethrowing.
                linkedSource.Dispose();
                throw;
            }
            // The linked source must outlive the call because the call observes its token; it is
            // disposed once the response task completes, faults or is cancelled.
            call.ResponseAsync.ContinueWith(_ => linkedSource.Dispose(), TaskScheduler.Default);
            return call;
        }
    }
}
