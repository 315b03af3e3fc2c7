/*
 * Builds an information window for an assembly. The constructor reads the assembly's name and
 * version plus selected custom attributes, then fills three stack panels with product details,
 * contacts and external module names. Contacts come in through IContact, which the nested Contact
 * factory implements as a read-only value holder. Blank text is skipped throughout, so only the
 * data actually present appears.
 */
using Calvitro.Gui.Wpf.Controls.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;


namespace Calvitro.Gui.Wpf.Controls
{
    public partial class ApplicationInfoBox : CalvitroWindow
    {
        #region types

        /// <summary>
        /// Read-only contact data for the contacts panel. Scope, Mail and Phone may be blank, and
        /// the window then leaves them out.
        /// </summary>
        public interface IContact
        {
            string Name { get; }

            string Scope { get; }

            string Mail { get; }

            string Phone { get; }
        }
        /// <summary>
        /// Factory that hides the concrete contact type, so callers only ever see IContact.
        /// </summary>
        public static class Contact
        {
            private class ContactImpl : IContact
            {
                private string m_mail;
                private string m_name;
                private string m_phone;
                private string m_scope;
                public ContactImpl(string name, string scope, string mail, string phone)
                {
                    m_name = name;
                    m_scope = scope;
                    m_mail = mail;
                    m_phone = phone;
                }

                public string Mail
                {
                    get { return m_mail; }
                }

                public string Name
                {
                    get { return m_name; }
                }

                public string Phone
                {
                    get { return m_phone; }
                }

                public string Scope
                {
                    get { return m_scope; }
                }

                public override string ToString()
                {
                    return m_name;
                }

            }

            /// <summary>
            /// Optional parts default to empty strings rather than null. The window treats empty
            /// and whitespace-only values alike and omits them.
            /// </summary>
            public static IContact Create(string name, string scope = "", string mail = "", string phone = "")
            {
                return new ContactImpl(name, scope, mail, phone);
            }
        }

        #endregion

        public ApplicationInfoBox(Window owner, Assembly assembly, string company, IEnumerable<IContact> contacts, IEnumerable<string> externalModules, string legalInstructions)
        {
            InitializeComponent();

            Icon = ResourcesHelper.ToImageSource(Properties.Resources.FENTEMEX);
            Owner = owner;

            lbl_legalInstructions.Text = legalInstructions;

            // Stays empty when no assembly is given. In that case the window title is left
            // untouched, and the mail subject ends after the translated prefix.
            string productName = string.Empty;
            if (assembly != null)
            {
                AssemblyName assemblyName = assembly.GetName();

                productName = assemblyName.Name;
                string desc = string.Empty;
                // Starts from the assembly-name version, for example 1.2.0.0. It is overwritten
                // below if a file version attribute exists.
                string version = assemblyName.Version.ToString();
                string copyright = string.Empty;
                {
                    // Passing true includes inherited attributes. Each recognised attribute
                    // replaces the default set above, so the title outranks the assembly name and
                    // the file version outranks the assembly version.
                    foreach (var attribute in assembly.GetCustomAttributes(true))
                    {
                        if (attribute is AssemblyTitleAttribute)
                            productName = (attribute as AssemblyTitleAttribute).Title;

                        if (attribute is AssemblyDescriptionAttribute)
                            desc = GlobalTranslatorService.Translate((attribute as AssemblyDescriptionAttribute).Description, "", "de");

                        if (attribute is AssemblyCopyrightAttribute)
                            copyright = (attribute as AssemblyCopyrightAttribute).Copyright;

                        if (attribute is System.Reflection.AssemblyFileVersionAttribute)
                            version = (attribute as AssemblyFileVersionAttribute).Version;
                    }
                }

                Title = GlobalTranslatorService.Translate("Information", "", "de") + " " + productName;

                // The product name is the bold heading. The lines added below follow it in a fixed
                // order, each only if not blank.
                sp_assembly.Children.Add(new System.Windows.Controls.Label() { Content = productName, FontWeight = FontWeights.Bold, FontSize = 12 });
                AddAssemblyInfo(version);
                AddAssemblyInfo(desc);
                AddAssemblyInfo(copyright);
                AddAssemblyInfo(company);
            }

            if (contacts != null)
            {
                foreach (var contact in contacts)
                {
                    // An empty TextBlock goes before every contact except the first, acting as a
                    // spacer between contact blocks.
                    if (sp_contacts.Children.Count > 0)
                        sp_contacts.Children.Add(new System.Windows.Controls.TextBlock());

                    // With a scope the line reads "Scope: Name", for example "Support: Name";
                    // without one it shows the name alone.
                    sp_contacts.Children.Add(new System.Windows.Controls.Label() { Content = new System.Windows.Controls.TextBlock() { Text = (string.IsNullOrWhiteSpace(contact.Scope) ? "" : contact.Scope + ": ") + contact.Name, TextWrapping = TextWrapping.Wrap } });

                    if (!string.IsNullOrWhiteSpace(contact.Mail))
                    {
                        // The click action ignores the Uri it receives. It starts a mailto URI
                        // built from the contact's mail, with a subject made of the translated
                        // prefix and the product name, so the system's mail handler opens a
                        // prefilled message.
                        sp_contacts.Children.Add(HyperlinkHelper.CreateHyperlink(contact.Mail, null, new Action<Uri>(uri => { System.Diagnostics.Process.Start("mailto:" + contact.Mail + "?subject=" + GlobalTranslatorService.Translate("Frage zu:", "", "de") + " " + productName); })));
                    }

                    if (!string.IsNullOrWhiteSpace(contact.Phone))
                    {
                        sp_contacts.Children.Add(new System.Windows.Controls.Label() { Content = new System.Windows.Controls.TextBlock() { Text = contact.Phone, TextWrapping = TextWrapping.Wrap } });
                    }
                }
            }

            if (externalModules != null)
            {
                foreach (string modul in externalModules)
                {
                    // Each module string becomes its own wrapping label, added in enumeration
                    // order.
                    sp_moduls.Children.Add(new System.Windows.Controls.Label() { Content = new System.Windows.Controls.TextBlock() { Text = modul, TextWrapping = TextWrapping.Wrap } });
                }
            }

        }

        /// <summary>
        /// Wraps the text in a TextBlock so long values wrap inside the label. Null, empty or
        /// whitespace text adds nothing.
        /// </summary>
        private void AddAssemblyInfo(string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
                sp_assembly.Children.Add(new System.Windows.Controls.Label() { Content = new System.Windows.Controls.TextBlock() { Text = text, TextWrapping = TextWrapping.Wrap } });
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
