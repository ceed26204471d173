namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// This is a service that allows to resolve a renderer by a given element
    /// </summary>
    public interface IRendererResolver
    {
        /// <summary>
        /// Returns a bool to indicate if the service is able to resolve a renderer for a given element
        /// </summary>
        bool HasRenderer(VisualElement element);

        /// <summary>
        /// Resolves the renderer for a given element
        /// </summary>
        object GetRenderer(VisualElement element);
    }
}
