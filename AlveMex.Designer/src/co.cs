/*
 * Declares contracts, with no implementations here, for reporting status text, creating sessions
 * that read packets, refreshing, and asynchronously showing an editor dialog.
 */
using System.Threading.Tasks;
using AlveMex.Data;

public interface IStatusReporter
{
    void ReportStatus(string p0);
}

internal interface ISessionFactory
{
    /// <summary>
    /// Returns an ISession that callers query with IsConnected, read with ReadPacket and close with
    /// Disconnect.
    /// </summary>
    ISession CreateSession();
}

internal interface ISession
{
    bool IsConnected();
    object ReadPacket();
    void Disconnect();
}

internal interface IRefreshable
{
    void Refresh();
}

internal interface IEditorDialog
{
    Task<bool> ShowEditorAsync(IEditor p0, EditorOptions p1);
}
