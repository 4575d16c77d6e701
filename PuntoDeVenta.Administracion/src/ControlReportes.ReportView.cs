/*
 * Adapts the report filter controls to the selected report and acts on the generated report.
 * SetReportView first resets every control through HideAllPanels. It then compares the report name
 * against string-table entries through IsReport and shows only the date range, details checkbox,
 * search box or filter panels that fit the report, calling the Configure helpers where a filter
 * needs setup. The two click handlers both use reportTemplatePath: one prints it and the other
 * passes it to an external process. Both refuse to act while pendingReport is empty.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Wpf.Library;

namespace PuntoDeVenta
{
	/// <summary>
	/// Interaction logic for ControlReportes.xaml
	/// </summary>
	public sealed partial class ControlReportes : UserControl,
		IPopupChild,
		IProgressControl
	{
		/// <summary>
		/// Looks up each key in order and returns true at the first string-table entry equal to
		/// report. The comparison uses string ==, so it is ordinal and case-sensitive. With no
		/// keys, or no match, it returns false.
		/// </summary>
		private static bool IsReport(string report, params int[] keys)
		{
			foreach (int key in keys) {
				if (report == global::StringTable.Lookup(key))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Only the first branch whose key list matches runs, so a name found in two lists gets the
		/// earlier branch's layout. A name that matches nothing leaves every control in the reset
		/// state from HideAllPanels. Any exception goes to Util.HandleException and is not
		/// rethrown.
		/// </summary>
		private void SetReportView(string report)
		{
			try {
				// Must run before the branches, because the branches only switch controls on;
				// without it, controls shown for the previous report would stay visible.
				HideAllPanels();

				if (IsReport(report,
					-210894364, -210894351, -210894246, -210881584, -210891664, -210891756,
					-210887845, -210894306, -210879288, -210878703, -210878609, -210893957,
					-210887552, -210887390, -210887304, -210887482, -210887069, -210886985,
					-210891477, -210891416, -210892153, -210892097, -210891778, -210892025)) {
					DatePanel.Visibility = Visibility.Visible;
					IncludeDetailsCheckBox.Visibility = Visibility.Visible;
				} else if (IsReport(report, -210878765)) {
					ConfigurePriceListFilter();
					DatePanel.Visibility = Visibility.Visible;
					IncludeDetailsCheckBox.Visibility = Visibility.Visible;
				} else if (IsReport(report,
					-210868617, -210868592, -210893463, -210893412, -210893131, -210893348,
					-210893274, -210893187, -210893030, -210892979, -210878840, -210890957,
					-210888272, -210888239, -210888195, -210888141, -210802266, -210868566,
					-210894784, -210885839, -210881977, -210882086, -210881735, -210882044,
					-210891947, -210891887, -210887867, -210893758, -210893538, -210891829,
					-210893669, -210893609, -210882377, -210888538, -210881933, -210881887,
					-210881833, -210881783, -210887237, -210887182, -210880027, -210892285,
					-210879709, -210880281, -210886660, -210894187, -210894484, -210894423,
					-210880215, -210880129, -210888456, -210888341, -210888403, -210893073,
					-210879867, -210882202, -210894663, -210894608, -210879638, -210881668,
					-210881629)) {
					DatePanel.Visibility = Visibility.Visible;
				} else if (IsReport(report, -210888599)) {
					DatePanel.Visibility = Visibility.Visible;
					DefaultFilterPanel.Visibility = Visibility.Visible;
					// When DefaultFilterPanel serves as a plain text search, its combo box is
					// collapsed and its label is replaced, so only the label and SearchTextBox
					// remain.
					FilterComboBox.Visibility = Visibility.Collapsed;
					FilterLabel.Text = global::StringTable.Lookup(-210814796);
					SearchTextBox.Visibility = Visibility.Visible;
				} else if (IsReport(report, -210882308)) {
					DatePanel.Visibility = Visibility.Visible;
					ConfigureReportFileFilter();
				} else if (IsReport(report, -210879011, -210878978)) {
					ConfigureCategoryFilter(CategoriaComboBox);
					ConfigureSupplierFilter(false, ProveedorComboBox);
					ConfigurePriceListFilter();
				} else if (IsReport(report, -210878909)) {
					ConfigureCategoryFilter(CategoriaComboBox);
					ConfigureSupplierFilter(false, ProveedorComboBox);
				} else if (IsReport(report,
					-210892513, -210892438, -210892369, -210880477, -210878539,
					-210880390, -210892615, -210892726, -210892214)) {
					DatePanel.Visibility = Visibility.Visible;
					ConfigureSupplierFilter(false, null);
				} else if (IsReport(report, -210886843, -210886749)) {
					DatePanel.Visibility = Visibility.Visible;
					IncludeDetailsCheckBox.Visibility = Visibility.Visible;
					ConfigureCategoryFilter(null);
				} else if (IsReport(report, -210881203, -210881114, -210887896, -210882262)) {
					ConfigureCategoryFilter(null);
				} else if (IsReport(report, -210891579, -210891339, -210891280, -210891215, -210891140)) {
					DatePanel.Visibility = Visibility.Visible;
					ConfigureSellerFilter();
				} else if (IsReport(report, -210894552)) {
					DatePanel.Visibility = Visibility.Visible;
					ConfigureUserFilter(false);
				} else if (IsReport(report, -210894737)) {
					DatePanel.Visibility = Visibility.Visible;
					ConfigureUserFilter(true);
				} else if (IsReport(report, -210892915, -210890882)) {
					DatePanel.Visibility = Visibility.Visible;
					IncludeDetailsCheckBox.Visibility = Visibility.Visible;
					ConfigureClientFilter();
				} else if (IsReport(report, -210892842)) {
					DatePanel.Visibility = Visibility.Visible;
					IncludeDetailsCheckBox.Visibility = Visibility.Visible;
					ConfigureUserFilter(false);
				} else if (IsReport(report, -210891014)) {
					DatePanel.Visibility = Visibility.Visible;
					ConfigureClientFilter();
				} else if (IsReport(report, -210881004, -210880664, -210881393, -210881310)) {
					ConfigureSupplierFilter(false, null);
				} else if (IsReport(report, -210894111)) {
					DatePanel.Visibility = Visibility.Visible;
					DefaultFilterPanel.Visibility = Visibility.Visible;
					FilterComboBox.Visibility = Visibility.Collapsed;
					FilterLabel.Text = global::StringTable.Lookup(-210814288);
					SearchTextBox.Visibility = Visibility.Visible;
				} else if (IsReport(report, -210882543, -210882473)) {
					ConfigureSupplierFilter(false, null);
					SearchTextBox.Visibility = Visibility.Visible;
				} else if (IsReport(report, -210880734)) {
					DefaultFilterPanel.Visibility = Visibility.Visible;
					FilterComboBox.Visibility = Visibility.Collapsed;
					FilterLabel.Text = global::StringTable.Lookup(-210814288);
					SearchTextBox.Visibility = Visibility.Visible;
				} else if (IsReport(report, -210879520)) {
					DatePanel.Visibility = Visibility.Visible;
					DefaultFilterPanel.Visibility = Visibility.Visible;
					FilterComboBox.Visibility = Visibility.Collapsed;
					FilterLabel.Text = global::StringTable.Lookup(-210868541);
					SearchTextBox.Visibility = Visibility.Visible;
				} else if (IsReport(report, -210888106)) {
					DatePanel.Visibility = Visibility.Visible;
					ConfigureAccountFilter();
				} else if (IsReport(report, -210813395)) {
					ConfigureSellerFilter();
				} else if (IsReport(report, -210882137)) {
					// Keeps the panel but collapses its label and the start picker, so only
					// EndDatePicker stays in view. HideAllPanels turns FromDatePicker back on for
					// the next report.
					DatePanel.Visibility = Visibility.Visible;
					DateLabel.Visibility = Visibility.Collapsed;
					FromDatePicker.Visibility = Visibility.Collapsed;
				} else if (IsReport(report, -210880550)) {
					ConfigureCategoryFilter(CategoriaComboBox);
					ConfigureSupplierFilter(false, ProveedorComboBox);
					ConfigureColorFilter(false, ColorComboBox);
					// These three panels are shown explicitly because HideAllPanels collapsed
					// them. This is the only branch that makes SupplierPanel, CategoryPanel or
					// ColorPanel visible.
					SupplierPanel.Visibility = Visibility.Visible;
					CategoryPanel.Visibility = Visibility.Visible;
					ColorPanel.Visibility = Visibility.Visible;
					DefaultFilterPanel.Visibility = Visibility.Collapsed;
				}

				// Runs after the branches, so every layout that shows dates gets the same
				// defaults. Both pickers are set to today only when neither date is set. If, for
				// example, only the start date is chosen, both are left as they are.
				if (DatePanel.Visibility == Visibility.Visible) {
					if (!GetFechaDesde().HasValue && !GetFechaHasta().HasValue) {
						FromDatePicker.SelectedDate = DateTime.Today;
						EndDatePicker.SelectedDate = DateTime.Today;
					}
				}
			} catch (Exception ex) {
				Util.HandleException(ex);
			}
		}
		/// <summary>
		/// Returns the controls to their baseline. FromDatePicker is made visible rather than
		/// collapsed, because one layout hides it inside a visible DatePanel. A SelectedIndex of -1
		/// clears any previous filter choice.
		/// </summary>
		private void HideAllPanels()
		{
			DatePanel.Visibility = Visibility.Collapsed;
			SearchTextBox.Visibility = Visibility.Collapsed;
			DefaultFilterPanel.Visibility = Visibility.Collapsed;
			IncludeDetailsCheckBox.Visibility = Visibility.Collapsed;
			CategoryPanel.Visibility = Visibility.Collapsed;
			SupplierPanel.Visibility = Visibility.Collapsed;
			FromDatePicker.Visibility = Visibility.Visible;
			ColorPanel.Visibility = Visibility.Collapsed;
			FilterComboBox.SelectedIndex = -1;
		}
		private void PrintReport_Click(object sender, RoutedEventArgs e)
		{
			// With no pending report, the user gets a warning and nothing is sent to the printer.
			if (pendingReport == string.Empty) {
				Util.ShowWarning(global::StringTable.Lookup(-210868517), global::StringTable.Lookup(-210868494));
				return;
			}

			// Prints the HTML file at reportTemplatePath, not the pendingReport string itself.
			ImpresionHelper.ImprimirHTMLToPrinter(reportTemplatePath);
		}
		private void OpenReportInBrowser_Click(object sender, RoutedEventArgs e)
		{
			try {
				// The same guard as printing, with a different warning message taken from the
				// string table.
				if (pendingReport == string.Empty) {
					Util.ShowWarning(global::StringTable.Lookup(-210868458), global::StringTable.Lookup(-210868494));
					return;
				}

				// The executable name comes from the string table, and reportTemplatePath is the
				// whole argument string. A failure to start the process is caught below and passed
				// to Util.HandleException.
				Process process = new Process {
					StartInfo = {
						FileName = global::StringTable.Lookup(-210794708),
						Arguments = reportTemplatePath
					}
				};

				process.Start();
			} catch (Exception ex) {
				Util.HandleException(ex);
			}
		}
	}
}
