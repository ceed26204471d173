using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.App
{
    /// <summary>
    /// What the comm service and the sources reach of the platform manager (AppManagerBase).
    /// </summary>
    internal interface IAppManager
    {
        MobileOS Platform { get; }
        AppWrapperBase AppScriptWrapper { get; }
        string DisplayOrientation { get; }
        bool SupportsDeviceObjects { get; }
        bool IsAutoGen { get; }
        bool IsBusy { get; set; }
        CultureInfo RegionalFormatCulture { get; }

        string GetProjectPath();
        bool TryRunScene(string name);
        void CheckFtp(CancellationToken cancellationToken);
        void LogMessage(string message);
        void OpenUriOnMainThread(string uri);
        Type GetWebSocketType();
        Task<IEnumerable<IPAddress>> GetLocalIPAddressesAsync();
        HttpMessageHandler CreateNativeHttpClientHandler(NetworkCredential credentials, bool useCookies, bool allowAutoRedirect, bool ignoreCertificateErrors, TimeSpan timeout);
        Task ConvertTextToAudio(string text, string filePath, CancellationToken cancellationToken);
        Task PlayAudio(Stream stream, CancellationToken cancellationToken);
        void SaveRoomsFileForNormal();
        void SaveDevicesFileForNormal();
        Task<EditorResult> ShowEditor(IEditor editor, EditorOptions options);
        Task<EditorResult> ShowEditorOnMain(IEditor editor, EditorOptions options);
        Task<IEnumerable<Device>> SelectDevices(IEnumerable<Device> devices, IEnumerable<Device> selectedDevices);
    }

    /// <summary>
    /// Decodes and frees native images for the image-heavy views (GridViewWithScrollManager).
    /// </summary>
    internal interface IImageManager
    {
        object CloneBitmap(object bitmap);
        void DisposeNativeBitmap(object bitmap);
        void DisposeNativeImage(object image);
        Task<object> GetNativeBitmap(Stream stream);
        object GetNativeImage(object bitmap);
    }

    internal enum MobileDeviceOrientation
    {
        Sensor,
        Landscape,
        Portrait,
    }
}
