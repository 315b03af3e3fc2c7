/*
 * A XAML markup extension that converts its Drawing into an ImageSource through
 * ResourcesHelper.ToImageSource. It delivers the image source through a Binding on a private
 * holder's Value property, and yields null when no Drawing is set. Unlike the FrameworkElement
 * variant, it takes no size or padding and leaves the binding mode unset.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
    public class DrawingImageSourceExtension : MarkupExtension
    {
        Drawing m_drawing;

        #region properties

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

        public DrawingImageSourceExtension()
        {

        }

        public DrawingImageSourceExtension(Drawing drawing)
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

            var imgsrc = ResourcesHelper.ToImageSource(m_drawing);

            // No Mode is given, so the binding uses the default mode of whatever target property
            // it is applied to.
            var binding = new Binding("Value")
            {
                Source = new DrawingTranslationData(imgsrc)
            };

            return binding.ProvideValue(serviceProvider);
        }

        #endregion

        #region inner class

        /// <summary>
        /// Holds the converted image source so the binding can read it through the Value path.
        /// </summary>
        class DrawingTranslationData
        {
            readonly ImageSource m_element;

            public DrawingTranslationData(ImageSource element)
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
