/*
 * Wraps awaited work so that the main window is disabled and the app-wide wait flag is set while
 * the work runs. Both are restored in finally blocks, even when the task faults.
 * RunAwaitableTaskAndHandleError builds on the non-generic wrapper and shows any exception's
 * message in an error box owned by the main window instead of rethrowing it.
 */
using System;
using System.Windows;
using System.Threading.Tasks;

namespace AlveMex.Designer.Extensions;

public static class TaskExtensions
{
    public static async Task RunAwaitableTaskAndHandleError(this Task awaitableTask)
    {
        try
        {
            await awaitableTask.RunAwaitableTask();
        }
        catch (Exception exception)
        {
            MessageBox.Show(Application.Current.MainWindow, exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    public static async Task<TResult> RunAwaitableTask<TResult>(this Task<TResult> awaitableTask)
    {
        try
        {
            Application.Current.MainWindow.IsEnabled = false;
            AppViewModel.Current.ShowWait = true;
            return await awaitableTask;
        }
        finally
        {
            // Runs on success, fault or cancellation, so a failing task does not leave the window
            // disabled or the wait indicator shown.
            AppViewModel.Current.ShowWait = false;
            Application.Current.MainWindow.IsEnabled = true;
        }
    }

    public static async Task RunAwaitableTask(this Task awaitableTask)
    {
        try
        {
            Application.Current.MainWindow.IsEnabled = false;
            AppViewModel.Current.ShowWait = true;
            await awaitableTask;
        }
        finally
        {
            AppViewModel.Current.ShowWait = false;
            Application.Current.MainWindow.IsEnabled = true;
        }
    }
}
