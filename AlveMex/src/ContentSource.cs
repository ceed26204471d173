/*
 * Holds the display fields of one content item: headers, tags, title, subtitle, icon, description
 * and footer. It has plain getters and setters with no validation, and every field is null until
 * it is set.
 */
using System;
using System.Collections.Generic;

internal sealed class ContentSource
{
    private IEnumerable<String> _headers;
    private IEnumerable<String> _tags;
    private String _title;
    private String _subtitle;
    private String _icon;
    private String _description;
    private String _footer;

    public ContentSource() { }
    public IEnumerable<String> GetHeaders() => _headers;
    /// <summary>
    /// The sequence is stored by reference rather than copied, so later changes to the backing
    /// collection show through GetHeaders; the same holds for tags.
    /// </summary>
    internal void SetHeaders(IEnumerable<String> headers) => _headers = headers;

    public IEnumerable<String> GetTags() => _tags;
    internal void SetTags(IEnumerable<String> tags) => _tags = tags;

    public String GetTitle() => _title;
    internal void SetTitle(String title) => _title = title;

    public String GetSubtitle() => _subtitle;
    internal void SetSubtitle(String subtitle) => _subtitle = subtitle;

    public String GetIcon() => _icon;
    internal void SetIcon(String icon) => _icon = icon;

    /// <summary>
    /// Description and footer setters are public, while the other setters are internal.
    /// </summary>
    public String GetDescription() => _description;
    public void SetDescription(String description) => _description = description;

    public String GetFooter() => _footer;
    public void SetFooter(String footer) => _footer = footer;
}
