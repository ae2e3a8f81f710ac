using System.Net.Sockets;

namespace BoltReporter;

/// <summary>
/// The CancellationToken overloads that net48 lacks. Once the token is cancelled the call ends at
/// once with OperationCanceledException, whatever the pending I/O does afterwards.
/// </summary>
internal static class AsyncCompat
{
    public static Task ConnectAsync(this TcpClient client, string host, int port, CancellationToken ct)
    {
        // Closing the client makes the abandoned connect attempt give up its socket.
        return WithCancellation(client.ConnectAsync(host, port), ct, client.Close);
    }

    public static async Task<string> ReadLineAsync(this StreamReader reader, CancellationToken ct)
    {
        // The abandoned read ends when GpsManager closes the stream after its loop.
        var read = reader.ReadLineAsync();
        await WithCancellation(read, ct, () => { }).ConfigureAwait(false);
        return await read.ConfigureAwait(false);
    }

    private static async Task WithCancellation(Task task, CancellationToken ct, Action abort)
    {
        var cancelled = new TaskCompletionSource<bool>();
        using (ct.Register(() => cancelled.TrySetResult(true)))
        {
            if (await Task.WhenAny(task, cancelled.Task).ConfigureAwait(false) != task || ct.IsCancellationRequested)
            {
                // The abandoned task's failure is observed here, so it is never raised later.
                _ = task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                abort();
                throw new OperationCanceledException(ct);
            }
        }

        await task.ConfigureAwait(false);
    }
}
