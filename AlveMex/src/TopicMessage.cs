/*
 * Pairs a topic string with a MessagePayload through plain properties that store values unchanged,
 * without validation.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

internal sealed class TopicMessage
{
  MessagePayload _payload;
  public MessagePayload payload
  {
    get
    {
      return _payload;
    }
    set
    {
      _payload = value;
    }
  }
  string _topic;
  public string topic
  {
    get
    {
      return _topic;
    }
    set
    {
      _topic = value;
    }
  }

}
