/*
 * Builds a license request string for the Mesprove product. The generate button writes four lines
 * (the product, an ID from LizensHelper, the customer text and the license key text), encodes them
 * as UTF-8, Deflate-compresses them and Base64-encodes the result into the request box. A second
 * button copies that box to the clipboard.
 */
using Calvitro.Gui.Wpf.Controls;
using System;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Calvitro.Gamma.Lizensierung
{
    /// <summary>
    /// Lógica de interacción para Lizens.xaml
    /// </summary>
    public partial class Lizens : CalvitroWindow
    {
        private string m_product = "Mesprove";

        public Lizens()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.kunde.Text = string.Empty;
            this.lizenzKey.Text = string.Empty;
            this.request.Text = string.Empty;
            this.request.IsEnabled = false;
            this.ResizeMode = ResizeMode.NoResize;
        }

        private void erzeugen_Click(object sender, RoutedEventArgs e)
        {
            // The request box is enabled only when both customer and key are filled in, but the
            // request text below is produced in either case.
            request.IsEnabled = !string.IsNullOrEmpty(kunde.Text) && !string.IsNullOrEmpty(lizenzKey.Text);
            string id = LizensHelper.GenerateID();
            var res = new StringBuilder();
            res.AppendLine(m_product);
            res.AppendLine(id);
            res.AppendLine(kunde.Text);
            res.AppendLine(lizenzKey.Text);
            request.Text = Base64Encode(res.ToString());
        }

        public string Base64Encode(string data)
        {
            // The array sized from the character count is replaced by the GetBytes result, whose
            // length can differ for non-ASCII text.
            byte[] data2 = new byte[data.Length];
            data2 = Encoding.UTF8.GetBytes(data);

            var output = new System.IO.MemoryStream();
            // The stream must be disposed before reading output, because disposing flushes the
            // last compressed block. The result is raw Deflate data without a GZip header.
            using (DeflateStream gzip =
              new DeflateStream(output, CompressionMode.Compress))
            {
                gzip.Write(data2, 0, data2.Length);
            }

            // ToArray still works on a MemoryStream after the DeflateStream has closed it.
            return Convert.ToBase64String(output.ToArray());
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Passing true keeps the text on the clipboard after the application exits.
            System.Windows.Forms.Clipboard.SetDataObject(request.Text, true);
        }
    }
}
