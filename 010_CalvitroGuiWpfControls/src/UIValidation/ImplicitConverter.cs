using System;
using System.Reflection;

namespace Calvitro.Gui.Wpf.Controls.UIValidation
{
    /// <summary>
    /// Implicit conversion to a type known at run time, through the parser's ImplicitConverter.
    /// </summary>
    public static class ImplicitConverter
    {
        private static readonly MethodInfo s_tryConvert = typeof(Calvitro.Parser3.ImplicitConverter).GetMethod("TryConvert");

        public static bool TryConvert(Type target, object value, out object result)
        {
            object[] args = new object[] { value, null, null };
            bool converted = (bool)s_tryConvert.MakeGenericMethod(target).Invoke(null, args);
            result = converted ? args[1] : null;
            return converted;
        }
    }
}
