/*
 * Disables the main window and shows the app-wide wait indicator while a task runs, restoring both
 * in a finally block even when the task faults. The non-generic WithBusyIndicatorResult builds on
 * WithBusyIndicator and reports any exception in an error message box instead of rethrowing it;
 * the generic overload restores the UI and lets the exception propagate.
 */
using System.Threading.Tasks;

public static class TaskExtensions
{
    public static async Task WithBusyIndicatorResult(this Task task)
    {
        try
        {
            await task.WithBusyIndicator();
        }
        catch (System.Exception ex)
        {
            System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, ex.Message, StringTable.qt(1892158397), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
        }
    }

    public static async Task<TResult> WithBusyIndicatorResult<TResult>(this Task<TResult> task)
    {
        System.Windows.Application.Current.MainWindow.IsEnabled = false;
        AlveMex.AppViewModel.Current.ShowWait = true;
        TResult result;
        try
        {
            // result is assigned only on success; on failure the finally block runs and the
            // exception leaves the method.
            result = await task;
        }
        finally
        {
            AlveMex.AppViewModel.Current.ShowWait = false;
            System.Windows.Application.Current.MainWindow.IsEnabled = true;
        }
        return result;
    }

    public static async Task WithBusyIndicator(this Task task)
    {
        System.Windows.Application.Current.MainWindow.IsEnabled = false;
        AlveMex.AppViewModel.Current.ShowWait = true;
        try
        {
            await task;
        }
        finally
        {
            AlveMex.AppViewModel.Current.ShowWait = false;
            System.Windows.Application.Current.MainWindow.IsEnabled = true;
        }
    }
}
