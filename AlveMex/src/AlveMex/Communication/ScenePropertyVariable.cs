/*
 * Mirrors one named property of a scene into a variable. The constructor subscribes to the scene's
 * PropertyChanged event and copies the current value, each matching change copies it again, and
 * Dispose unsubscribes. Values flow only from the scene; setting the variable from the view is
 * rejected.
 */
namespace AlveMex.Communication
{
    using System.ComponentModel;
    using System.Threading.Tasks;

    using AlveMex.Data;

    internal class ScenePropertyVariable : IInternalVariable
    {
        /// <summary>
        /// Narrows the base data to the scene-property type; if the base data is of another type
        /// this yields null, which makes Scene null as well.
        /// </summary>
        public new AlveMex.Data.ScenePropertyVariable Data => base.Data as AlveMex.Data.ScenePropertyVariable;

        public Scene Scene => this.Data?.Scene;

        public ScenePropertyVariable(AlveMex.Data.ScenePropertyVariable variableData)
            : base(variableData)
        {
            // Subscribes before taking the first value. Like Dispose, this checks
            // Scene for null first.
            if (this.Scene != null)
            {
                this.Scene.PropertyChanged += this.OnScenePropertyChanged;
            }
            this.SetPropertyVariable();
        }

        public override void Dispose()
        {
            base.Dispose();
            if (this.Scene != null)
            {
                this.Scene.PropertyChanged -= this.OnScenePropertyChanged;
            }
        }

        private void SetPropertyVariable()
        {
            if (this.Scene == null)
            {
                return;
            }
            // Property is matched against five scene member names; any other name leaves the
            // variable unchanged, e.g. a Property of "Color" copies nothing.
            switch (this.Data.Property)
            {
                case nameof(this.Scene.DisplayName):
                    this.SetVariable(this.Scene.DisplayName);
                    break;
                case nameof(this.Scene.Name):
                    this.SetVariable(this.Scene.Name);
                    break;
                case nameof(this.Scene.Icon):
                    this.SetVariable(this.Scene.Icon);
                    break;
                case nameof(this.Scene.TileTemplate):
                    this.SetVariable(this.Scene.TileTemplate);
                    break;
                case nameof(this.Scene.DetailsTemplate):
                    this.SetVariable(this.Scene.DetailsTemplate);
                    break;
            }
        }

        private void OnScenePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Filters by name, so a change to Icon is ignored when Property is "Name".
            if (e.PropertyName == this.Data.Property)
            {
                this.SetPropertyVariable();
            }
        }

        public override Task SetVariableFromView(string value)
        {
            throw new System.NotSupportedException();
        }
    }
}
