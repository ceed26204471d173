// Stand-in for AvalonEdit (ICSharpCode.AvalonEdit.Folding): folding ranges over the element structure of an XML document, kept in a manager.
using System.Collections.Generic;
using System.Xml;
using System.IO;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Folding
{
    public class FoldingSection
    {
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public string Title { get; set; }
        public bool IsFolded { get; set; }
    }

    public class FoldingManager
    {
        readonly List<FoldingSection> foldings = new List<FoldingSection>();

        FoldingManager(TextArea textArea)
        {
            TextArea = textArea;
        }

        public TextArea TextArea { get; }

        public IEnumerable<FoldingSection> AllFoldings => foldings;

        public static FoldingManager Install(TextArea textArea) => new FoldingManager(textArea);

        public void UpdateFoldings(IEnumerable<FoldingSection> newFoldings)
        {
            foldings.Clear();
            foldings.AddRange(newFoldings);
        }
    }

    public class XmlFoldingStrategy
    {
        /// <summary>Every element that spans more than one line becomes a folding; text that is no well-formed XML leaves the foldings unchanged.</summary>
        public void UpdateFoldings(FoldingManager manager, TextDocument document)
        {
            var result = new List<FoldingSection>();
            var starts = new Stack<(int Offset, string Name, int Line)>();
            var lineStarts = new List<int> { 0 };
            var text = document.Text;
            for (var i = 0; i < text.Length; i++)
                if (text[i] == '\n')
                    lineStarts.Add(i + 1);
            try
            {
                using var reader = XmlReader.Create(new StringReader(text), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore });
                var info = (IXmlLineInfo)reader;
                while (reader.Read())
                {
                    var offset = lineStarts[info.LineNumber - 1] + info.LinePosition - 2;
                    if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                        starts.Push((offset, reader.Name, info.LineNumber));
                    else if (reader.NodeType == XmlNodeType.EndElement && starts.Count > 0)
                    {
                        var start = starts.Pop();
                        if (info.LineNumber > start.Line)
                            result.Add(new FoldingSection { StartOffset = start.Offset, EndOffset = offset + reader.Name.Length + 3, Title = "<" + start.Name + ">" });
                    }
                }
            }
            catch (XmlException)
            {
                return;
            }
            result.Sort((a, b) => a.StartOffset.CompareTo(b.StartOffset));
            manager.UpdateFoldings(result);
        }
    }
}
