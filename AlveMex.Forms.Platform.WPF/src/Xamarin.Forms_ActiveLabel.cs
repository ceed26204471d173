/*
 * A WPF TextBlock styled as a hyperlink, with the default TextBlock style, a hand cursor, an
 * underline and no padding. It raises a private Click event when the left mouse button is released
 * over it. Handlers are added and removed only through two methods that update the delegate with a
 * compare-exchange loop. Text and horizontal alignment are exposed through getter and setter
 * methods, and alignment is stored as the block's TextAlignment.
 */
using System;
using X = System.Windows;

internal sealed class HyperlinkTextBlock : System.Windows.Controls.TextBlock
{
    public HyperlinkTextBlock()
    {
        // WPF implicit styles are keyed by exact type. Referencing the TextBlock style explicitly
        // gives this subclass the same look as a plain TextBlock.
        this.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, typeof(System.Windows.Controls.TextBlock));
        this.Cursor = System.Windows.Input.Cursors.Hand;
        this.TextDecorations = System.Windows.TextDecorations.Underline;
        this.Padding = new System.Windows.Thickness(0);
    }

    public new String Text()
    {
        return base.Text;
    }

    public void SetText(String value)
    {
        base.Text = value;
    }

    /// <summary>
    /// Stretch has no TextAlignment counterpart and becomes Left.
    /// </summary>
    public System.Windows.TextAlignment ToTextAlignment(X.HorizontalAlignment alignment)
    {
        switch (alignment)
        {
            case X.HorizontalAlignment.Left:
                return X.TextAlignment.Left;
            case X.HorizontalAlignment.Right:
                return X.TextAlignment.Right;
            case X.HorizontalAlignment.Center:
                return X.TextAlignment.Center;
            default:
                return X.TextAlignment.Left;
        }

    }

    /// <summary>
    /// Justify has no HorizontalAlignment counterpart and becomes Left. A Justify block therefore
    /// reports Left, and setting that value back changes it to Left.
    /// </summary>
    public X.HorizontalAlignment ToHorizontalAlignment(System.Windows.TextAlignment alignment)
    {
        switch (alignment)
        {
            case System.Windows.TextAlignment.Left:
                return X.HorizontalAlignment.Left;
            case System.Windows.TextAlignment.Right:
                return X.HorizontalAlignment.Right;
            case System.Windows.TextAlignment.Center:
                return X.HorizontalAlignment.Center;
            default:
                return X.HorizontalAlignment.Left;
        }
    }

    public X.VerticalAlignment VerticalContentAlignment { get; set; }
    public X.HorizontalAlignment GetHorizontalAlignment()
    {
        return ToHorizontalAlignment(this.TextAlignment);
    }

    public void SetHorizontalAlignment(X.HorizontalAlignment value)
    {
        this.TextAlignment = ToTextAlignment(value);
    }

    protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonUp(e);
        // Click fires on every left-button release over the block, after the base handling runs.
        this.RaiseClicked(EventArgs.Empty);
    }

    protected void RaiseClicked(EventArgs e)
    {
        // Reading into a local keeps a handler removed on another thread between the null check
        // and the call from causing a null reference.
        var clickEvent = Click;
        if (clickEvent != null)
            clickEvent(this, e);
    }


    /// <summary>
    /// Each pass combines the handler into the snapshot and swaps the result in only if Click still
    /// equals that snapshot. If another thread changed Click in between, CompareExchange returns
    /// the newer list, and the loop retries with it so no subscription is lost.
    /// </summary>
    public void AddClickHandler(EventHandler value)
    {
        EventHandler eventHandler2 = this.Click;
        EventHandler eventHandler;
        do
        {
            eventHandler = eventHandler2;
            EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler, value);
            eventHandler2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.Click, value2, eventHandler);
        }
        while ((object)eventHandler2 != (object)eventHandler);
    }

    /// <summary>
    /// This uses the same retry loop as adding a handler. Removing a handler that is not subscribed
    /// leaves the list as it was.
    /// </summary>
    public void RemoveClickHandler(EventHandler value)
    {
        EventHandler eventHandler2 = this.Click;
        EventHandler eventHandler;
        do
        {
            eventHandler = eventHandler2;
            EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler, value);
            eventHandler2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.Click, value2, eventHandler);
        }
        while ((object)eventHandler2 != (object)eventHandler);
    }

    /// <summary>
    /// Because the event is private, outside code can subscribe only through AddClickHandler and
    /// RemoveClickHandler.
    /// </summary>
    private event EventHandler Click;
}
