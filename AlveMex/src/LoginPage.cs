/*
 * Shows a form with a plain username entry, a masked password entry and a Save toolbar item.
 * Tapping Save copies both entry texts into Username and Password, marks the app busy and awaits
 * the handler passed to the constructor with the page's cancellation token. On success it sets
 * Saved and pops the page; on any exception it clears the busy state and shows the exception
 * message. CancelOperation cancels that shared token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class LoginPage : BasePage
{
    /// <summary>
    /// Becomes true only after the handler completes without throwing, so a caller can check it
    /// once the page has closed.
    /// </summary>
    public bool Saved { get; private set; } = false;

    public string Username { get; private set; }
    public string Password { get; private set; }
    public Func<string, string, CancellationToken, Task> UsernameCodeHandler { get; private set; }

    private StackLayout layContent;
    private Entry entryUsername, entryPassword;

    private readonly CancellationTokenSource canceller;


    public LoginPage (string pageTitle, Func<string, string, CancellationToken, Task> usernameCode)
    {
        Title = pageTitle;
        UsernameCodeHandler = usernameCode;

        //Initial values
        Username = null;
        Password = null;

        //Content
        var stackLayout = layContent = new StackLayout
        {
            VerticalOptions = LayoutOptions.StartAndExpand,
            Padding = LayoutHelpers.CreateThickness (24, 0, 24, 21),
            Spacing = 0
        };
        var scroll = new ScrollView
        {
            VerticalOptions = LayoutOptions.Start,
            Content = stackLayout
        };

        this.Content = scroll;

        BackgroundColor = Color.Transparent;

        // layContent must already be assigned here, and this call order puts the username field
        // above the password field.
        InitUsername ();
        InitPassword ();
        InitSaveButton ();

        // Created once, so every save attempt on this page shares the same token.
        canceller = new CancellationTokenSource ();
    }


    //Username
    private void InitUsername ()
    {
        entryUsername = LayoutHelpers.CreateEntry (null);
        entryUsername.IsPassword = false;

        layContent.Children.Add (LayoutHelpers.CreateFormField ("Username"));
        layContent.Children.Add (entryUsername);
    }

    //Password
    private void InitPassword ()
    {
        entryPassword = LayoutHelpers.CreateEntry (null);
        entryPassword.IsPassword = true;

        layContent.Children.Add (LayoutHelpers.CreateFormField ("Password"));
        layContent.Children.Add (entryPassword);
    }

    //Toolbar item
    private void InitSaveButton ()
    {
        var saveImage = FontIcons.ToFontIconSource (FontSymbol.Save);

        var saveItem = new ExtendedToolbarItem {
            Text = "Save",
            IconImageSource = saveImage
        };
        saveItem.Clicked += OnSaveClicked;
        ToolbarItems.Add (saveItem);
    }

    protected async void SaveAsync ()
    {
        //Save the variables
        Username = entryUsername.Text;
        Password = entryPassword.Text;

        //Try to save account details
        try
        {
            AlveMex.App.App.Current.Manager.SetIsBusy (true);

            await UsernameCodeHandler (Username, Password, canceller.Token);

            // The busy state is cleared before Saved is set and before the page is popped.
            AlveMex.App.App.Current.Manager.SetIsBusy (false);

            Saved = true;

            await AlveMex.App.App.Current.Manager.PopPage ();
        }catch(Exception ex)
        {
            // Failure also clears the busy state, then shows the message with no title and a
            // single OK button.
            AlveMex.App.App.Current.Manager.SetIsBusy (false);
            await AlveMex.App.App.Current.Manager.DisplayAlert (null, ex.Message, null, "OK");
        }
    }

    private void OnSaveClicked (object sender, EventArgs e)
    {
        SaveAsync ();
    }

    public void CancelOperation()
    {
        // Cancels and disposes only when no cancellation has been requested yet, so a repeated
        // call does nothing.
        if (canceller.IsCancellationRequested == false)
        {
            canceller.Cancel ();
            canceller.Dispose ();
        }
    }
}
