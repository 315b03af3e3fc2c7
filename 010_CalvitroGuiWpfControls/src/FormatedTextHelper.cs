/*
 * Parses a small inline markup in which '$' followed by a command character opens or closes a
 * formatted span, and builds WPF Inlines for a TextBlock from it. HasFormation first checks
 * whether any markup is present; text without markup is assigned to Text as it is. Otherwise
 * GenerateInlines walks the characters, emitting a Run for plain text and a Span styled by
 * DoFormat for each command. It recurses into each span's text, so commands nested inside an open
 * span also apply. DoFormat both applies a command and recognises it: IsFormatCommand calls it
 * with a null span just to test a character, and "$$" stands for a literal dollar sign.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class FormatedTextHelper
    {
        /// <summary>
        /// A marker followed by a command character opens or closes formatting, and two markers in
        /// a row give a single literal marker.
        /// </summary>
        public const char Marker = '$';

        /// <summary>
        /// Generate a text block with formated text
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public static TextBlock GenerateFormatedTextblock(string text)
        {
            var textblock = new TextBlock
            {
                SnapsToDevicePixels = true
            };

            // For example, "a$bx$b" takes the formatted path, while "cost $5" is plain and is
            // assigned directly.
            if (HasFormation(text))
            {
                textblock.AppendFormatedInlines(text);
            }
            else
            {
                textblock.Text = text;
            }
            return textblock;
        }

        public static void AppendFormatedInlines(this TextBlock textblock, string text)
        {
            foreach (var inline in GenerateInlines(text))
            {
                textblock.Inlines.Add(inline);
            }
        }

        /// <summary>
        /// The method returns true for a "$$" escape or for '$' followed by a command character. A
        /// '$' followed by any other character resets the check, so "$5" alone returns false.
        /// </summary>
        public static bool HasFormation(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            var marked = false;
            foreach (var c in text)
            {
                if (c == Marker)
                {
                    if (marked)
                    {
                        return true;
                    }
                    marked = true;
                }
                else if (marked)
                {
                    if (IsFormatCommand(c))
                    {
                        return true;
                    }
                    marked = false;
                }
            }
            return false;
        }

        /// <summary>
        /// marked means the previous character was a '$' not yet consumed; sbText collects pending
        /// text; command holds the open command character, if any. A different command met while
        /// one is open is kept as literal text and takes effect when the span's text is parsed
        /// again recursively.
        /// </summary>
        static IEnumerable<Inline> GenerateInlines(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                yield break;
            }

            bool marked = false;
            var sbText = new StringBuilder();
            char? command = null;

            foreach (var c in text)
            {
                if (c == Marker)
                {
                    // A second marker in a row emits one literal '$' and clears marked.
                    if (marked)
                    {
                        marked = false;
                        sbText.Append(c);
                    }
                    else
                    {
                        marked = true;
                    }
                }
                else
                {
                    if (marked)
                    {
                        // Stays null unless the command was consumed; null means the marker and
                        // the character are put back as literal text.
                        bool?/*add blank to escape*/isblank = null;

                        //When it is a format string
                        if (IsFormatCommand(c))
                        {
                            if (!command.HasValue)
                            {
                                // Opening a command flushes the text collected so far as a plain
                                // Run. For example, "ab$bcd$b" yields a Run "ab" followed by a
                                // bold Span holding "cd".
                                command = c;

                                if (sbText.Length > 0)
                                {
                                    yield return new Run(sbText.ToString());
                                    sbText.Clear();
                                }
                                isblank = true;
                            }
                            else if (command.Value == c)
                            {
                                // Closing the open command wraps the collected text in a Span
                                // styled by DoFormat and resets command, so later text starts
                                // plain.
                                if (sbText.Length > 0)
                                {
                                    var span = new Span();
                                    DoFormat(c, span);
                                    foreach (var inline in GenerateInlines(sbText.ToString()))
                                    {
                                        span.Inlines.Add(inline);
                                    }
                                    yield return span;

                                    sbText.Clear();
                                    command = null;
                                }
                                isblank = true;
                            }
                        }

                        if (!isblank.HasValue)
                        {
                            // Restores the marker and the character unchanged, so "$5" stays "$5"
                            // in the output.
                            sbText.Append('$');
                            sbText.Append(c);
                        }
                    }
                    else
                    {
                        sbText.Append(c);
                    }
                    marked = false;
                }
            }

            // A lone marker at the end of the text is kept as a literal '$'.
            if (marked)
            {
                sbText.Append('$');
            }

            if (sbText.Length > 0)
            {
                // A command still open at the end applies to the rest of the text, so "$bbold"
                // yields a bold Span holding "bold".
                if (!command.HasValue)
                {
                    yield return new Run(sbText.ToString());
                }
                else
                {
                    var span = new Span();
                    DoFormat(command.Value, span);
                    foreach (var inline in GenerateInlines(sbText.ToString()))
                    {
                        span.Inlines.Add(inline);
                    }
                    yield return span;
                }
            }
        }

        /// <summary>
        /// Returns whether c is a known command, styling the span only when one is given. The
        /// weight commands are b, l, n and t; i sets italic; u, s and o set underline,
        /// strikethrough and overline; ^ and _ raise or lower the baseline.
        /// </summary>
        static bool DoFormat(char c, Span span)
        {
            switch (c)
            {
                //Change font weight
                case 'b':
                    if (span != null) span.FontWeight = FontWeights.Bold;
                    return true;
                case 'l':
                    if (span != null) span.FontWeight = FontWeights.Light;
                    return true;
                case 'n':
                    if (span != null) span.FontWeight = FontWeights.Normal;
                    return true;
                case 't':
                    if (span != null) span.FontWeight = FontWeights.Thin;
                    return true;

                //Change font style
                case 'i':
                    if (span != null) span.FontStyle = FontStyles.Italic;
                    return true;

                //Draw line
                case 'u':
                    if (span != null) span.TextDecorations = TextDecorations.Underline;
                    return true;
                case 's':
                    if (span != null) span.TextDecorations = TextDecorations.Strikethrough;
                    return true;
                case 'o':
                    if (span != null) span.TextDecorations = TextDecorations.OverLine;
                    return true;

                //Super script
                case '^':
                    // Superscript and subscript use a fixed font size of 8, whatever the
                    // surrounding text size is.
                    if (span != null)
                    {
                        span.BaselineAlignment = BaselineAlignment.Top;
                        span.FontSize = 8.0;
                    }
                    return true;
                case '_':
                    if (span != null)
                    {
                        span.BaselineAlignment = BaselineAlignment.Bottom;
                        span.FontSize = 8.0;
                    }
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The set of commands is defined only in DoFormat's switch, so a case added there is
        /// recognised by both HasFormation and GenerateInlines.
        /// </summary>
        static bool IsFormatCommand(char c)
        {
            return DoFormat(c, null);
        }
    }
}
