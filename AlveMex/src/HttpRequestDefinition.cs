/// <summary>
/// Mutable holder for one HTTP request's URL, body content, System.Net.Http method and Accept
/// value, each with a getter and a same-named setter overload, none of them checked.
/// </summary>
internal sealed class HttpRequestDefinition
{
	string url;
	string content;
	System.Net.Http.HttpMethod httpMethod;
	string accept;

	internal string Url () => url;

	internal void Url (string value) => url = value;

	internal string Content () => content;

	internal void Content (string value) => content = value;

	internal System.Net.Http.HttpMethod Method () => httpMethod;

	internal void Method (System.Net.Http.HttpMethod value) => httpMethod = value;

	internal string Accept () => accept;

	internal void Accept (string value) => accept = value;
}
