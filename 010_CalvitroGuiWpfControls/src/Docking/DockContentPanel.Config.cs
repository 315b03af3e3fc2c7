/*
 * Saves and restores a tree of DockContentPanels as XML. GetConfig writes a Panel element with the
 * four splitter positions and one element per child, recursing into nested panels; SetConfig
 * parses such text, clears the panel and rebuilds it. Other children are written as an Id from the
 * IConfigSerialisationParameter and found again through it on load, so the same parameter must map
 * both ways. Each child element carries its Dock, Collapsed and ForcedTab values. On load, an
 * element still held by another panel is removed from it before being added here.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Xml.Linq;

namespace Calvitro.Gui.Wpf.Controls.Docking
{
    /// <summary>
    /// The layout of a panel as text: its splitter positions and, in order, its children with
    /// their dock attributes. Elements are named through an IConfigSerialisationParameter, nested
    /// panels are written as they are.
    /// </summary>
    public sealed partial class DockContentPanel
    {
        private const string ConfigPanel = "Panel";
        private const string ConfigElement = "Element";

        public string GetConfig(IConfigSerialisationParameter parameter)
        {
            // XElement.ToString gives indented XML text.
            return PanelToConfig(this, parameter).ToString();
        }

        /// <summary>
        /// Clears the panel and rebuilds it from the text. Elements the parameter does not know are
        /// left out, and nested panels left empty are dropped.
        /// </summary>
        public void SetConfig(string config, IConfigSerialisationParameter parameter)
        {
            // Parsing comes before ClearAll, so malformed text throws with the panel still
            // unchanged.
            XElement root = XElement.Parse(config);
            ClearAll();
            ConfigToPanel(root, this, parameter);
        }

        private static XElement PanelToConfig(DockContentPanel panel, IConfigSerialisationParameter parameter)
        {
            // "R" with the invariant culture writes positions so they parse back to the same
            // double, with a dot as decimal separator under any culture.
            XElement result = new XElement(ConfigPanel,
                new XAttribute("Left", panel.SplitterPositionLeft.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("Top", panel.SplitterPositionTop.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("Right", panel.SplitterPositionRight.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("Bottom", panel.SplitterPositionBottom.ToString("R", CultureInfo.InvariantCulture)));
            foreach (UIElement child in panel.Children)
            {
                XElement childConfig;
                if (child is DockContentPanel childPanel)
                {
                    childConfig = PanelToConfig(childPanel, parameter);
                }
                else
                {
                    string id = parameter.ToIdentification(child);
                    // A child without an id is not written, so after a reload it is no longer in
                    // the panel.
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }
                    childConfig = new XElement(ConfigElement, new XAttribute("Id", id));
                }
                // Dock is written by its enum name, the two flags as true or false.
                childConfig.Add(new XAttribute("Dock", GetDock(child)),
                    new XAttribute("Collapsed", GetIsCollapsed(child)),
                    new XAttribute("ForcedTab", GetIsForcedTab(child)));
                result.Add(childConfig);
            }
            return result;
        }

        private static void ConfigToPanel(XElement config, DockContentPanel panel, IConfigSerialisationParameter parameter)
        {
            // A missing or unparsable attribute keeps the panel's current position.
            panel.SplitterPositionLeft = ReadDouble(config, "Left", panel.SplitterPositionLeft);
            panel.SplitterPositionTop = ReadDouble(config, "Top", panel.SplitterPositionTop);
            panel.SplitterPositionRight = ReadDouble(config, "Right", panel.SplitterPositionRight);
            panel.SplitterPositionBottom = ReadDouble(config, "Bottom", panel.SplitterPositionBottom);
            // Child elements with other names are ignored.
            foreach (XElement childConfig in config.Elements())
            {
                UIElement child = null;
                if (childConfig.Name == ConfigPanel)
                {
                    // Nested panels share the root: the parent's RootPanel, or the parent itself
                    // when it is the root; a panel is filled before deciding whether to keep it.
                    DockContentPanel childPanel = new DockContentPanel { RootPanel = panel.RootPanel ?? panel };
                    ConfigToPanel(childConfig, childPanel, parameter);
                    if (childPanel.Children.Count > 0)
                    {
                        child = childPanel;
                    }
                }
                else if (childConfig.Name == ConfigElement)
                {
                    // Elements for which the parameter returns null are skipped.
                    child = parameter.FromIdentification((string)childConfig.Attribute("Id"));
                    if (child != null)
                    {
                        DetachFromParent(child);
                    }
                }
                if (child != null)
                {
                    // A missing Dock falls back to Content; a present value must be the exact name
                    // of a DockPosition member.
                    SetDock(child, (DockPosition)Enum.Parse(typeof(DockPosition), (string)childConfig.Attribute("Dock") ?? nameof(DockPosition.Content)));
                    // Missing flags read as false.
                    SetIsCollapsed(child, (bool?)childConfig.Attribute("Collapsed") ?? false);
                    SetIsForcedTab(child, (bool?)childConfig.Attribute("ForcedTab") ?? false);
                    panel.Children.Add(child);
                }
            }
        }

        /// <summary>
        /// An element still held by another panel, e.g. a floating one, is taken out of it first.
        /// </summary>
        private static void DetachFromParent(UIElement element)
        {
            // Looks up the element's last recorded panel and removes it only if that panel still
            // lists it as a child.
            if (m_parentDockpanelDict.TryGetValue(element, out DockContentPanel parent) && parent.Children.Contains(element))
            {
                parent.Children.Remove(element);
            }
        }

        private static double ReadDouble(XElement config, string name, double defaultValue)
        {
            string text = (string)config.Attribute(name);
            double value;
            // Parses with the invariant culture, matching how GetConfig writes the value.
            return text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
