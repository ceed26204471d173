/*
 * Shows the current local date and time, refreshed each second by a timer that the constructor
 * creates and starts on this control's dispatcher.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;

internal sealed class ClockTextBlock: TextBlock
{
    public ClockTextBlock()
    {
        DispatcherTimer timer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, delegate
        {
            Update();
        }, Dispatcher);
    }

    private void Update()
    {
        Text = DateTime.Now.ToString("dddd, MMMM dd, yyyy, HH:mm:ss");
    }
}
