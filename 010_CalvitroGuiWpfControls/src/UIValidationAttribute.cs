using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Calvitro.Validation;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Base class for UIValidation
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public abstract class UIValidationAttribute : Attribute
    {
        private readonly object[] m_args;

        public abstract IEnumerable<IValidationMessage> Validate(object value, ITypeDescriptorContext context);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Arguments</param>
        protected UIValidationAttribute(params object[] args)
        {
            m_args = args;
        }

        private System.Collections.IEnumerable EqualityMember()
        {
            yield return GetType();
            // The arguments array is yielded as a single item, so how two attributes compare
            // depends on how the helper treats nested collections.
            yield return m_args; //Die enthalten soviele wie wir brauchen
        }

        /// <summary>
        /// Überprüft die Attribute auf Gleichheit
        /// </summary>
        /// <param name="obj">Zu vergleichende Eigenschaft</param>
        /// <returns>True wenn gleich</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is UIValidationAttribute))
                return false;

            return Equals((UIValidationAttribute)obj);
        }

        /// <summary>
        /// Überprüft die Attribute auf Gleichheit
        /// </summary>
        /// <param name="other">Zu vergleichende Eigenschaft</param>
        /// <returns>True wenn gleich</returns>
        public bool Equals(UIValidationAttribute other)
        {
            // If other is null, this throws instead of returning false.
            return EqualityHelper.ItemsEquals(EqualityMember(), other.EqualityMember());
        }

        /// <summary>
        /// Berechnet den Hash Code über alle Vergleichselemente
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            return HashHelper.CombineHashcodesInOrder(EqualityMember());
        }

        public override object TypeId
        {
            get
            {
                // TypeId must differ between instances because AllowMultiple is true. Otherwise
                // the descriptor model would merge attributes that have different arguments.
                return m_args;
            }
        }
    }
}
