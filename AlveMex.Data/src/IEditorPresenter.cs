/*
 * Services that the presenter hosting an editor hands to it through IEditor.OnPresented: running
 * an action on the main thread, the names of changed properties, opacity, and a cancellation token
 * tied to closing.
 */
namespace AlveMex.Data
{
    using System;
    using System.Threading;

    public interface IEditorPresenter
    {
        void InvokeOnMainThread(Action action);
        string[] GetPropertiesChanged();
        double Opacity { get; set; }
        CancellationToken CloseCancellationToken { get; }
    }
}
