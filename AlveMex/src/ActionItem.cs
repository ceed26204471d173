/*
 * Holds a title, an icon and a callback for one action entry; each setter stores its value and the
 * matching getter returns it unchanged.
 */
using System;
using Xamarin.Forms;

internal sealed class ActionItem
{
    private string _text;
    private ImageSource _imageSource;
    /// <summary>
    /// Null until SetAction is called.
    /// </summary>
    private Action _runAction;

    public ActionItem()
    {

    }

    public string GetTitle()
    {
        return _text;
    }

    public void SetTitle(string text)
    {
        _text = text;
    }

    public ImageSource GetIcon()
    {
        return _imageSource;
    }

    public void SetIcon(ImageSource image)
    {
        _imageSource = image;
    }

    public Action GetAction()
    {
        return _runAction;
    }

    public void SetAction(Action action)
    {
        _runAction = action;
    }
}
