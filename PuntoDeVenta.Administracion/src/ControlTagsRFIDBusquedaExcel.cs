/*
 * Checks whether one RFID tag appears in any of up to five CSV files chosen by the user. Each of
 * the five file links loads a file through LoadFile, which shows the file path and appends the
 * third field of each line to the shared excelTags list; loaded values accumulate and are never
 * cleared. SearchButton_Click then reports whether any loaded value equals the tag passed to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;

using Wpf.Library;

using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace PuntoDeVenta
{
    public sealed partial class ControlTagsRFIDBusquedaExcel : UserControl, IPopupChild
    {
        #region Atributos
        /// <summary>
        /// Compared by exact, case-sensitive equality in IsSearchedTag.
        /// </summary>
        private string searchedTag;
        /// <summary>
        /// Values from all loaded files together. Loading a file again appends its values again,
        /// which does not change the search result.
        /// </summary>
        private List<string> excelTags = new List<string>();
        #endregion

        #region Constructores
        public ControlTagsRFIDBusquedaExcel(string tag)
        {
            this.InitializeComponent();
            this.searchedTag = tag;
        }
        #endregion

        #region Interfaz
        private void FileLink1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadFile(this.FileNameText1);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Lines are split on ';' with empty fields dropped, so positions shift: "a;b;TAG1" yields
        /// TAG1, while "a;;TAG1" gives only two fields and the line is skipped. A cancelled dialog
        /// does nothing.
        /// </summary>
        private void LoadFile(TextBlock fileNameText)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Archivo CSV|*.csv";

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                StreamReader reader;
                using (reader = File.OpenText(dialog.FileName))
                {
                    fileNameText.Text = dialog.FileName;
                    string line = reader.ReadLine();
                    while (line != null)
                    {
                        string[] fields = line.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                        if (fields.Length > 2)
                            this.excelTags.Add(fields[2]);

                        line = reader.ReadLine();
                    }
                }
            }
        }

        private void FileLink2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadFile(this.FileNameText2);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void FileLink3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadFile(this.FileNameText3);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void FileLink4_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadFile(this.FileNameText4);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void FileLink5_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadFile(this.FileNameText5);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Values from Split are never null, so a non-null result means at least one file
                // held the tag.
                if (this.excelTags.Where(IsSearchedTag).FirstOrDefault() != null)
                    Util.ShowInfo("OK", "El tag ya fue agregado en algún excel correspondiente.");
                else
                    Util.ShowInfo("OK", "El tag no fue encontrado en ningún excel.");
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private bool IsSearchedTag(string tag)
        {
            return tag == this.searchedTag;
        }
        #endregion
    }
}
