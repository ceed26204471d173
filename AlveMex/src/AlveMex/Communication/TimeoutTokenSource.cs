using System;
using System.Threading;

namespace AlveMex.Communication
{

/// <summary>
/// Supplies a cancellation token that fires when either the caller's token or an optional timeout
/// is cancelled, and tells the two apart.
/// </summary>
internal sealed class TimeoutTokenSource : IDisposable
{
    private CancellationTokenSource _internalToken;
    private CancellationTokenSource _linkedToken;
    private readonly CancellationToken _cancellationToken;

    public TimeoutTokenSource(Int32 timeoutMilliseconds, CancellationToken cancellationToken)
    {
        // Zero or a negative timeout means no timer, so the caller's token is passed through
        // unchanged.
        if (timeoutMilliseconds > 0)
        {
            _internalToken = new CancellationTokenSource(timeoutMilliseconds);
            _linkedToken = CancellationTokenSource.CreateLinkedTokenSource(_internalToken.Token,
                cancellationToken);

            _cancellationToken = _linkedToken.Token;
        }
        else
        {
            _cancellationToken = cancellationToken;
        }
    }
    public CancellationToken Token => _cancellationToken;

    /// <summary>
    /// True only when the internal timer fired; a cancellation from the caller's token alone
    /// reports false.
    /// </summary>
    public Boolean TimedOut
    {
        get {
        return _internalToken != null && _internalToken.IsCancellationRequested;
        }
    }
    /// <summary>
    /// Fields are nulled so a second Dispose is harmless and TimedOut reports false afterwards.
    /// </summary>
    public void Dispose()
    {
        if (_internalToken != null)
        {
            _internalToken.Dispose();
            _internalToken = null;
        }

        if (_linkedToken != null)
        {
            _linkedToken.Dispose();
            _linkedToken = null;
        }
    }
}
}
