using System.Threading;
using System.Threading.Tasks;
using System;
using System.Net.Http;

sealed class CameraEntity : ActionHandlerBase, IImageSource
{
    public CameraEntity(string id) : base(id) 
    {
    }

    public event EventHandler StateChanged;

    public bool IsSupported => true;

    public async Task<CameraFrame> GetStreamAsync(string url, CancellationToken token)
    {
        var response = await Network.HttpClient.GetAsync(url, token);

        string mediaType;
        string fileName;

        // Content type and file name come from the response headers, before the body is read.
        HeaderParser.Parse(response.Content.Headers, out mediaType, out fileName);

        var stream = await response.Content.ReadAsStreamAsync();

        return new CameraFrame(stream, fileName, mediaType);
    }

    public Message CreateRequest(string url)
    {
        var message = new Message();

        message.SetKind(MessageKind.Request);
        message.SetQuality(50);
        message.SetUrl(url);

        return message;
    }

    public Task InitializeAsync(CancellationToken token)
    {
        return Task.FromResult(0);
    }

    public override async Task HandleStateAsync(HomeAssistantVariableItem item, string value, CancellationToken token)
    {
        switch (item.Attribute)
        {
            case "state":
                // The state value is spliced into the action name, so "on" runs "turn_on" and
                // "off" runs "turn_off".
                await TryExecuteActionAsync($"turn_{value}", token);

                break;

            // Only the "state" attribute can be set; any other attribute throws.
            default: throw new NotSupportedException();
        }
    }

    protected override bool TryGetAttribute(string name, out object value)
    {
        if (name == "video_stream")
        {
            // The video stream is derived from the entity_picture attribute, so it throws if that
            // attribute is absent or not a string.
            value = ResolveUrl((string)Attributes["entity_picture"]);
            return true;
        }

        value = null;
        return false;
    }
}
