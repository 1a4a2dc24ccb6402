/*
 * Parses the HTML with HtmlAgilityPack and walks the node tree depth first. ConvertTo decides for
 * each node type and element name whether to skip the node, recurse through ConvertContentTo, or
 * request a separator. Write is the only method that outputs text. The separator state lives in a
 * mutable PreceedingDomTextInfo that is passed down the walk, and each list gets its own instance
 * that shares the first-text flag.
 */
using System.IO;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace CustomerShop.Domain.Areas.CRM
{
    /// <summary>
    /// Plain text of an HTML fragment: runs of whitespace become one space, block elements and
    /// line breaks start a new line, list items get "* " or their number, and script, style and
    /// comments are left out.
    /// </summary>
    public static class HtmlToText
    {
        private static readonly Regex WhiteSpace = new Regex(@"\s+", RegexOptions.Compiled);

        public static string ConvertHtml(string html)
        {
            var document = new HtmlDocument();
            document.LoadHtml(html);
            var writer = new StringWriter();
            // The first-text flag starts false, so no separator can be written before the first
            // visible text.
            ConvertTo(document.DocumentNode, writer, new PreceedingDomTextInfo(false));
            return writer.ToString();
        }

        private static void ConvertContentTo(HtmlNode node, TextWriter outText, PreceedingDomTextInfo textInfo)
        {
            foreach (var child in node.ChildNodes)
                ConvertTo(child, outText, textInfo);
        }

        private static void ConvertTo(HtmlNode node, TextWriter outText, PreceedingDomTextInfo textInfo)
        {
            // Node types without a case, comments among them, write nothing and are not descended
            // into.
            switch (node.NodeType)
            {
                case HtmlNodeType.Document:
                    ConvertContentTo(node, outText, textInfo);
                    break;
                case HtmlNodeType.Text:
                    // Entities are decoded before Write collapses whitespace, so an encoded
                    // non-breaking space collapses like any other space.
                    Write(HtmlEntity.DeEntitize(((HtmlTextNode)node).Text), outText, textInfo);
                    break;
                case HtmlNodeType.Element:
                    switch (node.Name)
                    {
                        case "script":
                        case "style":
                        case "head":
                            break;
                        case "br":
                            // Several br elements in a row give only one line break, since this
                            // only sets a pending flag.
                            textInfo.WritePrecedingWhiteSpace = true;
                            break;
                        case "ul":
                        case "ol":
                            // The list shares the document's first-text flag but numbers its own
                            // items; an unordered list keeps ListIndex 0.
                            var listInfo = new PreceedingDomTextInfo(textInfo.IsFirstTextOfDocWritten)
                            {
                                ListIndex = node.Name == "ol" ? 1 : 0,
                                WritePrecedingWhiteSpace = true
                            };
                            ConvertContentTo(node, outText, listInfo);
                            // After the list, the parent's next text starts on a new line and owes
                            // no space.
                            textInfo.WritePrecedingWhiteSpace = true;
                            textInfo.LastCharWasSpace = false;
                            break;
                        case "li":
                            textInfo.WritePrecedingWhiteSpace = true;
                            // In an ordered list the marker is the index, incremented after use,
                            // so the items get "1.", then "2.". Write trims the marker's trailing
                            // space but records it, so the item's text follows after one space.
                            Write(textInfo.ListIndex > 0 ? textInfo.ListIndex++ + ". " : "* ", outText, textInfo);
                            ConvertContentTo(node, outText, textInfo);
                            textInfo.WritePrecedingWhiteSpace = true;
                            break;
                        case "p":
                        case "div":
                        case "tr":
                        case "table":
                        case "blockquote":
                        case "h1":
                        case "h2":
                        case "h3":
                        case "h4":
                        case "h5":
                        case "h6":
                            // The breaks are written only before the next text, so adjacent or
                            // nested blocks give one line break, never an empty line.
                            textInfo.WritePrecedingWhiteSpace = true;
                            ConvertContentTo(node, outText, textInfo);
                            textInfo.WritePrecedingWhiteSpace = true;
                            break;
                        // td also falls here, so the cells of a row are joined by a space only
                        // where the markup has whitespace between them.
                        default:
                            ConvertContentTo(node, outText, textInfo);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Separators are written lazily, before the next text, so the result neither starts nor
        /// ends with whitespace.
        /// </summary>
        private static void Write(string text, TextWriter outText, PreceedingDomTextInfo textInfo)
        {
            var collapsed = WhiteSpace.Replace(text, " ");
            var trimmed = collapsed.Trim();
            if (trimmed.Length == 0)
            {
                // Whitespace-only text writes nothing but owes a space to the next text.
                if (collapsed.Length > 0) textInfo.LastCharWasSpace = true;
                return;
            }

            if (textInfo.IsFirstTextOfDocWritten)
            {
                if (textInfo.WritePrecedingWhiteSpace)
                    outText.WriteLine();
                else if (textInfo.LastCharWasSpace || collapsed[0] == ' ')
                    outText.Write(' ');
            }

            outText.Write(trimmed);
            // Set through Value so that list info objects sharing this flag see it too.
            textInfo.IsFirstTextOfDocWritten.Value = true;
            textInfo.WritePrecedingWhiteSpace = false;
            // Example: " Hello world " writes "Hello world" and owes one space to the next text.
            textInfo.LastCharWasSpace = collapsed[collapsed.Length - 1] == ' ';
        }

        /// <summary>
        /// Cuts text longer than length at the last space within it (or at length when there is
        /// none) and ends it with "...".
        /// </summary>
        public static string SmartTruncate(this string text, int length)
        {
            if (text == null || text.Length <= length) return text;
            // The search starts at index length, so a space exactly there counts, and a space only
            // at index 0 forces a hard cut. Example: "hello world foo" with 8 gives "hello...".
            var cut = text.LastIndexOf(' ', length);
            return text.Substring(0, cut > 0 ? cut : length).TrimEnd() + "...";
        }
    }
}
