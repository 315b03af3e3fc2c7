/*
 * A XAML markup extension that turns its Drawing into a FrameworkElement through
 * ResourcesHelper.ToFrameworkElement, sized by Width and Height (17 by 17 unless set) with
 * optional uniform padding. ProvideValue wraps the resulting element in a private holder and
 * returns what a one-time Binding on the holder's Value property provides. The element therefore
 * reaches the target property through the binding engine. When no Drawing is set, the extension
 * yields null and builds nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
    public class DrawingExtension : System.Windows.Markup.MarkupExtension
    {
        #region fields

        Drawing m_drawing;
        /// <summary>
        /// Default size in device-independent units, used when the XAML does not set Width or
        /// Height.
        /// </summary>
        double m_width = 17, m_height = 17;
        double m_padding;
        #endregion

        #region properties

        public double Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        public double Height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public double Padding
        {
            get { return m_padding; }
            set { m_padding = value; }
        }

        /// <summary>
        /// Drawing to convert
        /// <para>描画</para>
        /// </summary>
        public Drawing Drawing
        {
            get { return m_drawing; }
            set { m_drawing = value; }
        }

        #endregion

        #region constructor

        public DrawingExtension()
        {

        }

        public DrawingExtension(Drawing drawing)
        {
            m_drawing = drawing;
        }

        #endregion

        #region methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (m_drawing == null)
            {
                return null;
            }

            Thickness? padding = null;
            // Only a positive Padding becomes a Thickness, applied equally to all four sides; zero
            // or a negative value is passed on as null.
            if (m_padding > 0)
            {
                padding = new Thickness(m_padding);
            }

            var element = ResourcesHelper.ToFrameworkElement(m_drawing, m_width, m_height, padding);

            // OneTime reads Value a single time, which is enough because the holder's field is
            // readonly and never changes.
            var binding = new Binding("Value")
            {
                Source = new DrawingTranslationData(element),
                Mode = BindingMode.OneTime
            };

            // Delegating to the binding's ProvideValue lets it resolve against the target object
            // and property described by serviceProvider.
            return binding.ProvideValue(serviceProvider);
        }

        #endregion

        #region inner class

        /// <summary>
        /// Immutable holder that gives the binding a Value path from which to read the built
        /// element.
        /// </summary>
        class DrawingTranslationData
        {
            readonly FrameworkElement m_element;

            public DrawingTranslationData(FrameworkElement element)
            {
                m_element = element;
            }

            public object Value
            {
                get { return m_element; }
            }
        }
        #endregion
    }
}
