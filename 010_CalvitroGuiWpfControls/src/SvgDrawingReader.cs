/*
 * Turns an SVG icon into one frozen WPF Drawing. Load parses the XML and hands the root to
 * ReadChildren, which walks the elements recursively. Each g or svg element becomes a nested
 * DrawingGroup, and each shape becomes a GeometryDrawing. Every element gets its own copy of the
 * inherited style dictionary, built by ReadStyle, from which ReadBrush and ReadDouble take the
 * paint values. ReadTransform and Attr read their numbers through ReadNumbers, which parses with
 * the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Reads the parts of SVG that icons use into a WPF Drawing: svg, g, path, rect, circle,
    /// ellipse, line, polyline and polygon, with fill, stroke, stroke-width, opacity (also given in
    /// a style attribute, and inherited from groups) and the transform functions matrix, translate,
    /// scale and rotate. A viewBox is kept as the bounds of the drawing.
    /// </summary>
    public static class SvgDrawingReader
    {
        /// <summary>
        /// Matches one number with an optional sign, an optional fraction or a leading dot, and an
        /// optional exponent; any text between matches, such as commas, spaces or units, is
        /// skipped, so "0,0 24 24" gives 0, 0, 24, 24, "1.5e2-3" gives 150 and -3, and "10px" gives
        /// 10.
        /// </summary>
        private static readonly Regex s_numberRegex = new Regex(@"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");
        /// <summary>
        /// Captures a function name and the raw text inside its parentheses, so "translate(10,5)
        /// scale(2)" yields two matches: translate with "10,5" and scale with "2".
        /// </summary>
        private static readonly Regex s_transformRegex = new Regex(@"(\w+)\s*\(([^)]*)\)");

        public static Drawing Load(Stream stream)
        {
            XElement root = XElement.Load(stream);
            DrawingGroup group = new DrawingGroup();
            // The root style starts with a black fill and no stroke entry, so a shape that sets no
            // paint is filled black and not outlined.
            Dictionary<string, string> style = new Dictionary<string, string> { { "fill", "black" } };
            ReadChildren(root, group, style);
            // The view box is used only when it has exactly four numbers with positive width and
            // height, such as "0 0 24 24"; otherwise the drawing's bounds are those of its visible
            // shapes alone.
            double[] viewBox = ReadNumbers((string)root.Attribute("viewBox"));
            if (viewBox.Length == 4 && viewBox[2] > 0 && viewBox[3] > 0)
            {
                // A transparent rectangle keeps the whole view box as bounds, so icons keep their
                // margins when scaled.
                DrawingGroup result = new DrawingGroup();
                // A transparent fill with no pen draws nothing, yet its rectangle counts toward
                // the bounds; Rect takes x, y, width and height in the same order as the viewBox.
                result.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(viewBox[0], viewBox[1], viewBox[2], viewBox[3]))));
                result.Children.Add(group);
                result.Freeze();
                return result;
            }
            // Freezing makes the drawing read-only, which lets it be shared and used from other
            // threads.
            group.Freeze();
            return group;
        }

        /// <summary>
        /// Appends to group one drawing per supported child and recurses into groups; parentStyle
        /// is only read here, so sibling elements never see each other's styles.
        /// </summary>
        private static void ReadChildren(XElement element, DrawingGroup group, Dictionary<string, string> parentStyle)
        {
            foreach (XElement child in element.Elements())
            {
                Dictionary<string, string> style = ReadStyle(child, parentStyle);
                // The transform is read before the element type is checked, so groups and shapes
                // both honour it; it is null when the attribute is absent or blank.
                Transform transform = ReadTransform((string)child.Attribute("transform"));
                string name = child.Name.LocalName;
                if (name == "g" || name == "svg")
                {
                    DrawingGroup subGroup = new DrawingGroup { Transform = transform };
                    // A nested svg element is read as a plain group with its transform and its
                    // inherited style.
                    ReadChildren(child, subGroup, style);
                    group.Children.Add(subGroup);
                    continue;
                }
                // Elements this reader does not draw, and empty paths or polylines, yield null and
                // are skipped together with their children.
                Geometry geometry = ReadGeometry(child);
                if (geometry == null)
                {
                    continue;
                }
                if (transform != null)
                {
                    // Each geometry is newly created for its element, so setting its transform
                    // affects no other shape.
                    geometry.Transform = transform;
                }
                // The opacity entry already includes the opacity of every enclosing group, whereas
                // fill-opacity and stroke-opacity are simply inherited; a group opacity of 0.5
                // with fill-opacity 0.8 gives a fill brush opacity of 0.4.
                double opacity = ReadDouble(style, "opacity", 1.0);
                Brush fill = ReadBrush(style, "fill", opacity * ReadDouble(style, "fill-opacity", 1.0));
                Brush strokeBrush = ReadBrush(style, "stroke", opacity * ReadDouble(style, "stroke-opacity", 1.0));
                // A pen exists only when there is a stroke paint, and its width defaults to 1 when
                // stroke-width is missing or has no number.
                Pen stroke = strokeBrush == null ? null : new Pen(strokeBrush, ReadDouble(style, "stroke-width", 1.0));
                // A shape with neither fill nor stroke adds nothing, not even to the bounds.
                if (fill != null || stroke != null)
                {
                    group.Children.Add(new GeometryDrawing(fill, stroke, geometry));
                }
            }
        }

        /// <summary>
        /// Builds the geometry of one shape element; a missing or non-numeric coordinate counts as
        /// 0.
        /// </summary>
        private static Geometry ReadGeometry(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "path":
                    string data = (string)element.Attribute("d");
                    // The d text goes unchanged to WPF's path markup parser, whose move, line,
                    // curve and arc commands share their letters with SVG.
                    return string.IsNullOrWhiteSpace(data) ? null : Geometry.Parse(data);
                case "rect":
                    // The ry attribute falls back to rx, and rx falls back to 0, which gives
                    // square corners.
                    return new RectangleGeometry(new Rect(Attr(element, "x"), Attr(element, "y"), Attr(element, "width"), Attr(element, "height")), Attr(element, "rx"), Attr(element, "ry", Attr(element, "rx")));
                case "circle":
                    // A circle is an ellipse with the same radius r on both axes.
                    return new EllipseGeometry(new Point(Attr(element, "cx"), Attr(element, "cy")), Attr(element, "r"), Attr(element, "r"));
                case "ellipse":
                    return new EllipseGeometry(new Point(Attr(element, "cx"), Attr(element, "cy")), Attr(element, "rx"), Attr(element, "ry"));
                case "line":
                    return new LineGeometry(new Point(Attr(element, "x1"), Attr(element, "y1")), new Point(Attr(element, "x2"), Attr(element, "y2")));
                case "polyline":
                case "polygon":
                    // The points attribute is read as a flat list of coordinates taken in pairs;
                    // fewer than four numbers, meaning fewer than two points, yields no geometry.
                    double[] n = ReadNumbers((string)element.Attribute("points"));
                    if (n.Length < 4)
                    {
                        return null;
                    }
                    PathFigure figure = new PathFigure { StartPoint = new Point(n[0], n[1]), IsClosed = element.Name.LocalName == "polygon" };
                    // The loop steps over x,y pairs after the start point; an odd trailing number
                    // is dropped, so five numbers give one start point and one segment.
                    for (int i = 2; i + 1 < n.Length; i += 2)
                    {
                        figure.Segments.Add(new LineSegment(new Point(n[i], n[i + 1]), true));
                    }
                    return new PathGeometry(new[] { figure });
                default:
                    return null;
            }
        }

        /// <summary>
        /// Presentation attributes override the inherited values first, and entries in the style
        /// attribute are applied afterwards, so they win over attributes. Opacity is kept apart
        /// because it multiplies with the parent's value instead of replacing it.
        /// </summary>
        private static Dictionary<string, string> ReadStyle(XElement element, Dictionary<string, string> parentStyle)
        {
            Dictionary<string, string> style = new Dictionary<string, string>(parentStyle);
            // Only these five attributes are copied; opacity is handled separately below.
            foreach (string name in new[] { "fill", "stroke", "stroke-width", "fill-opacity", "stroke-opacity" })
            {
                if (element.Attribute(name) is XAttribute attribute)
                {
                    style[name] = attribute.Value;
                }
            }
            string opacity = (string)element.Attribute("opacity");
            // Parts without a colon, or whose colon is the first character, are ignored, such as
            // the empty part after a trailing ";"; any other property name is stored, but only
            // those read later take effect.
            foreach (string part in ((string)element.Attribute("style") ?? string.Empty).Split(';'))
            {
                int colon = part.IndexOf(':');
                if (colon > 0)
                {
                    string name = part.Substring(0, colon).Trim();
                    if (name == "opacity")
                    {
                        opacity = part.Substring(colon + 1).Trim();
                    }
                    else
                    {
                        style[name] = part.Substring(colon + 1).Trim();
                    }
                }
            }
            // When the element sets no opacity, the parent's value stays in the copied dictionary;
            // a parent value of 0.5 with an own value of 0.5 gives 0.25.
            double[] ownOpacity = ReadNumbers(opacity);
            if (ownOpacity.Length > 0)
            {
                // Group opacity multiplies down to the shapes.
                style["opacity"] = (ReadDouble(parentStyle, "opacity", 1.0) * ownOpacity[0]).ToString(CultureInfo.InvariantCulture);
            }
            return style;
        }

        private static Brush ReadBrush(Dictionary<string, string> style, string name, double opacity)
        {
            // No brush is made for a missing value, a blank value, "none", or a url(...) paint
            // reference, so gradient and pattern paints are not drawn.
            if (!style.TryGetValue(name, out string text) || string.IsNullOrWhiteSpace(text) || text == "none" || text.StartsWith("url("))
            {
                return null;
            }
            Color color;
            try
            {
                if (text.StartsWith("rgb("))
                {
                    // The first three numbers become red, green and blue, so "rgb(255, 0, 0)"
                    // gives red.
                    double[] rgb = ReadNumbers(text);
                    color = Color.FromRgb((byte)rgb[0], (byte)rgb[1], (byte)rgb[2]);
                }
                else if (text.Length == 4 && text[0] == '#')
                {
                    // Short hex doubles each digit, so "#f80" becomes "#ff8800" before conversion.
                    color = (Color)ColorConverter.ConvertFromString("#" + text[1] + text[1] + text[2] + text[2] + text[3] + text[3]);
                }
                else
                {
                    // Color names and long hex forms, such as "#rrggbb", are left to WPF's
                    // ColorConverter.
                    color = (Color)ColorConverter.ConvertFromString(text);
                }
            }
            catch (FormatException)
            {
                // When parsing raises a FormatException, that paint is left out instead of failing
                // the whole icon.
                return null;
            }
            // The opacity is set on the brush rather than on the colour's alpha, and the brush is
            // frozen like the final drawing.
            SolidColorBrush brush = new SolidColorBrush(color) { Opacity = opacity };
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Folds every transform function in the text into one matrix; the result is null only for
        /// blank text.
        /// </summary>
        private static Transform ReadTransform(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            Matrix matrix = Matrix.Identity;
            // Function names not handled below, such as skewX, add an identity step and so change
            // nothing.
            foreach (Match match in s_transformRegex.Matches(text))
            {
                double[] n = ReadNumbers(match.Groups[2].Value);
                Matrix step = Matrix.Identity;
                switch (match.Groups[1].Value)
                {
                    case "matrix":
                        // A matrix function without exactly six numbers is treated as identity.
                        if (n.Length == 6)
                        {
                            step = new Matrix(n[0], n[1], n[2], n[3], n[4], n[5]);
                        }
                        break;
                    case "translate":
                        // A missing argument becomes 0, so translate(5) moves only along x.
                        step.Translate(n.ElementAtOrDefault(0), n.ElementAtOrDefault(1));
                        break;
                    case "scale":
                        // With one argument the scale is uniform, so scale(2) equals scale(2,2).
                        step.Scale(n.ElementAtOrDefault(0), n.Length > 1 ? n[1] : n.ElementAtOrDefault(0));
                        break;
                    case "rotate":
                        // Three numbers rotate by the angle in degrees about the point (cx, cy);
                        // any other count rotates about the origin.
                        if (n.Length == 3)
                        {
                            step.RotateAt(n[0], n[1], n[2]);
                        }
                        else
                        {
                            step.Rotate(n.ElementAtOrDefault(0));
                        }
                        break;
                }
                // The rightmost function applies first.
                matrix = step * matrix;
            }
            // For "translate(10,0) scale(2)" the product applies scale and then translate, so the
            // point (1,0) maps to (2,0) and then to (12,0).
            return new MatrixTransform(matrix);
        }

        /// <summary>
        /// Returns the first number in the attribute, or defaultValue when the attribute is missing
        /// or holds no number; a unit or percent sign after the number is ignored.
        /// </summary>
        private static double Attr(XElement element, string name, double defaultValue = 0.0)
        {
            double[] n = ReadNumbers((string)element.Attribute(name));
            return n.Length > 0 ? n[0] : defaultValue;
        }

        /// <summary>
        /// Works like Attr, but reads from the style dictionary, where values may come from
        /// attributes, the style attribute or a parent.
        /// </summary>
        private static double ReadDouble(Dictionary<string, string> style, string name, double defaultValue)
        {
            double[] n = style.TryGetValue(name, out string text) ? ReadNumbers(text) : new double[0];
            return n.Length > 0 ? n[0] : defaultValue;
        }

        private static double[] ReadNumbers(string text)
        {
            // Null or empty text gives an empty array, which callers treat as "not set".
            if (string.IsNullOrEmpty(text))
            {
                return new double[0];
            }
            return s_numberRegex.Matches(text).Cast<Match>().Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
