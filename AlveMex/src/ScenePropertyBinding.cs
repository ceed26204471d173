/*
 * Mirrors one named property of a scene into this command's value: the constructor subscribes to
 * the scene's PropertyChanged and pushes the current value, and each later notification for that
 * property pushes it again. Detach removes the subscription after the base detach. Execution is
 * not supported, so the binding only supplies values.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

internal sealed class ScenePropertyBinding : RemoteCommandBase
{
    public ScenePropertyBinding(AlveMex.Data.ScenePropertyVariable variable)
        : base(variable)
    {
        this.Scene().PropertyChanged += this.Scene_PropertyChanged;

        this.Refresh();
    }

    public AlveMex.Data.ScenePropertyVariable Handler() => this.Variable() as AlveMex.Data.ScenePropertyVariable;

    public AlveMex.Data.Scene Scene() => this.Handler()?.Scene;

    public override void Detach()
    {
        base.Detach();

        // The variable may carry no scene, so unsubscribing is skipped in that case.
        if (this.Scene() != null)
        {
            this.Scene().PropertyChanged -= this.Scene_PropertyChanged;
        }
    }

    private void Refresh()
    {
        if (this.Scene() == null)
        {
            return;
        }

        // Only these five property names are copied; any other name leaves the current value
        // unchanged.
        switch (this.Handler().Property)
        {
            case "DisplayName":
                this.SetValue(this.Scene().DisplayName);
                break;
            case "Name":
                this.SetValue(this.Scene().Name);
                break;
            case "Icon":
                this.SetValue(this.Scene().Icon);
                break;
            case "TileTemplate":
                this.SetValue(this.Scene().TileTemplate);
                break;
            case "DetailsTemplate":
                this.SetValue(this.Scene().DetailsTemplate);
                break;
        }
    }

    private void Scene_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Notifications for other properties are ignored, so unrelated scene changes do not
        // trigger a refresh.
        if (e.PropertyName == this.Handler().Property)
        {
            this.Refresh();
        }
    }

    public override Task ExecuteAsync(string argument)
    {
        throw new NotSupportedException();
    }
}
