/*
 * Renders the extended MediaElement as a WPF ContentControl whose content is a native player
 * chosen by the type of the element's Source. A frame source gets a VideoFrameImage and a URI
 * source gets a MediaPlayerElement. OnElementChanged subscribes to the element's play, pause, stop
 * and refresh requests. A refresh loads the source into a matching controller and marks the
 * element Playing. Changes to aspect, looping and muting are pushed to the current controller and
 * reapplied whenever the controller is replaced. Dispose closes the controller, detaches its error
 * handler and marks the element Stopped.
 */
using System;
using System.Windows.Controls;

using Xamarin.Forms.Platform.WPF;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Extended.MediaElement), typeof(MediaElementRenderer))]

internal sealed class MediaElementRenderer : ViewRenderer<Xamarin.Forms.Extended.MediaElement, ContentControl>
{
    #region Local Variables And Properties

    /// <summary>
    /// The active native player. It stays null until a frame or URI source is first loaded.
    /// </summary>
    IImageLayout mediaElement;
    public MediaElementRenderer()
    {

    }

    IImageLayout Controller
    {
        get
        { return mediaElement; }
        set
        { mediaElement = value; }
    }
    #endregion

    #region Overriden Members

    protected override void Dispose(bool disposing)
    {
        // Closing and unhooking before base disposal keeps errors from a closed player from
        // reaching the element.
        if (Controller != null)
        {
            Controller.Close();
            Controller.ErrorOccurred -= OnElementControllerError;
        }

        if (Element != null)
            Element.TransportState = Xamarin.Forms.Extended.MediaTransportState.Stopped;

        base.Dispose(disposing);
    }

    public override Xamarin.Forms.SizeRequest GetDesiredSize(double widthConstraint, double heightConstraint)
    {
        // An unbounded width or height yields an empty size request instead of measuring the media
        // content.
        if (double.IsInfinity(widthConstraint) || double.IsInfinity(heightConstraint))
            return new Xamarin.Forms.SizeRequest();

        return base.GetDesiredSize(widthConstraint, heightConstraint);
    }
    #endregion

    #region Private Methods

    void SetNativeController(IImageLayout controller)
    {
        // The old controller is closed and its error handler removed before the swap, so errors
        // are forwarded from only one controller at a time.
        if (Controller != null)
        {
            Controller.Close();
            Controller.ErrorOccurred -= OnElementControllerError;
        }

        Controller = controller;
        Controller.ErrorOccurred += OnElementControllerError;
        Control.Content = controller;

        // These calls come after Controller is assigned because each of them returns early while
        // Controller is null. A new controller therefore picks up the element's current aspect,
        // muting and looping.
        OnAreTransportControlsEnabledChanged();
        OnAspectChanged();
        OnIsMutedChanged();
        OnIsLoopingChanged();
    }

    void OnElementControllerError(object sender, string e)
    {
        // The null check covers errors that arrive after the element has been detached.
        Element?.OnError(e);
    }

    void OnElementPauseRequested(object sender, EventArgs e)
    {
        if (Controller == null || Element == null)
            return;

        Controller.ElementPause();
        Element.TransportState = Xamarin.Forms.Extended.MediaTransportState.Paused;
    }

    void OnElementPlayRequested(object sender, EventArgs e)
    {
        if (Controller == null || Element == null)
            return;

        Controller.ElementPlay();
        Element.TransportState = Xamarin.Forms.Extended.MediaTransportState.Playing;
    }

    void OnElementRefreshRequested(object sender, EventArgs e)
    {
        OnSourceChanged();
    }

    void OnElementStopRequested(object sender, EventArgs e)
    {
        if (Controller == null || Element == null)
            return;

        Controller.Close();
        Element.TransportState = Xamarin.Forms.Extended.MediaTransportState.Stopped;
    }

    /// <summary>
    /// The existing controller is closed first. It is reused only when it already matches the
    /// source type. A null or unrecognised source returns right after closing and leaves
    /// TransportState unchanged.
    /// </summary>
    void OnSourceChanged()
    {
        if (Control == null || Element == null)
            return;

        if (Controller != null)
            Controller.Close();

        if (Element.Source is Xamarin.Forms.Extended.MediaFrameSource)
        {
            if (!(Controller is VideoFrameImage))
                SetNativeController(new VideoFrameImage());
        }
        else if (Element.Source is Xamarin.Forms.Extended.MediaUriSource)
        {
            if (!(Controller is MediaPlayerElement))
                SetNativeController(new MediaPlayerElement());
        }
        else
        {
            return;
        }

        // Controller is non-null here because it either already matched the source type or was
        // just created.
        Controller.ElementSetSource(Element.Source);
        Element.TransportState = Xamarin.Forms.Extended.MediaTransportState.Playing;
    }

    /// <summary>
    /// This has no body, so changing AreTransportControlsEnabled has no effect on WPF.
    /// </summary>
    void OnAreTransportControlsEnabledChanged()
    {
    }

    void OnAspectChanged()
    {
        if (Element == null || Controller == null)
            return;

        Controller.ElementSetAspect(Element.Aspect.ToStretch());

        // AspectFit and AspectFill are centred. Any other aspect, such as Fill, is pinned
        // top-left.
        if (Element.Aspect == Xamarin.Forms.Aspect.AspectFill || Element.Aspect == Xamarin.Forms.Aspect.AspectFit)
        {
            Controller.ElementSetHorizontalAlignment(System.Windows.HorizontalAlignment.Center);
            Controller.ElementSetVerticalAlignment(System.Windows.VerticalAlignment.Center);
        }
        else
        {
            Controller.ElementSetHorizontalAlignment(System.Windows.HorizontalAlignment.Left);
            Controller.ElementSetVerticalAlignment(System.Windows.VerticalAlignment.Top);
        }
    }

    void OnIsLoopingChanged()
    {
        if (Element == null || Control == null || Controller == null)
            return;

        Controller.ElementSetIsLooping(Element.IsLooping);
    }

    void OnIsMutedChanged()
    {
        if (Element == null || Control == null || Controller == null)
            return;

        Controller.ElementSetIsMuted(Element.IsMuted);
    }
    #endregion

    protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Extended.MediaElement> e)
    {
        base.OnElementChanged(e);

        // Detaching from the old element stops a replaced element from driving this renderer.
        if (e.OldElement != null)
        {
            e.OldElement.PauseRequested -= OnElementPauseRequested;
            e.OldElement.PlayRequested -= OnElementPlayRequested;
            e.OldElement.StopRequested -= OnElementStopRequested;
            e.OldElement.RefreshRequested -= OnElementRefreshRequested;
        }

        if (e.NewElement != null)
        {
            if (Control == null)
                SetNativeControl(new ContentControl());

            Element.PauseRequested += OnElementPauseRequested;
            Element.PlayRequested += OnElementPlayRequested;
            Element.StopRequested += OnElementStopRequested;
            Element.RefreshRequested += OnElementRefreshRequested;

            // This is called after the request handlers are attached, so any request the element
            // raises from it is handled.
            Element.OnRendererLoaded();
        }
    }

    /// <summary>
    /// Source is not watched here. A new source is loaded only when RefreshRequested fires.
    /// </summary>
    protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);

        if (e.PropertyName == Xamarin.Forms.Extended.MediaElement.AreTransportControlsEnabledProperty.PropertyName)
        {
            OnAreTransportControlsEnabledChanged();
            return;
        }

        if (e.PropertyName == Xamarin.Forms.Extended.MediaElement.AspectProperty.PropertyName)
        {
            OnAspectChanged();
            return;
        }

        if (e.PropertyName == Xamarin.Forms.Extended.MediaElement.IsLoopingProperty.PropertyName)
        {
            OnIsLoopingChanged();
            return;
        }

        if (e.PropertyName == Xamarin.Forms.Extended.MediaElement.IsMutedProperty.PropertyName)
        {
            OnIsMutedChanged();
            return;
        }
    }
}
