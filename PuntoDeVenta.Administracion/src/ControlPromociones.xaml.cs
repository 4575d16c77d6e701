/*
 * A WPF user control that lists promotions in a grid and lets the user filter them or open a
 * promotion editor. The constructor loads every promotion from a new OrquestadorPromociones. The
 * search button reloads the grid from the two date pickers and the expired checkbox. The new and
 * edit buttons open ControlNuevaPromocion in a modal popup. Most handlers pass errors to
 * Util.HandleException, but the date-change handler only logs them.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Library;
using System.Windows.Input;
using System;
using DbException = System.Data.Common.DbException;
using OrquestadorPromociones = ElleVex.Modelo.OrquestadorPromociones;
using ElleVex.Modelo.Entities.ValueObjects;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlPromociones.xaml
    /// </summary>
    public sealed partial class ControlPromociones : UserControl, IPopupChild
    {
        public ControlPromociones()
        {
            InitializeComponent();

            // One orchestrator instance serves the first load, the table creation and the retry.
            var o = new OrquestadorPromociones();

            try
            {
                // Both dates are null and the third argument is false. A search sends that same
                // false when the expired checkbox is ticked, so the first list matches a search
                // with no dates and expired promotions included.
                PromotionsGrid.ItemsSource = o.ObtenerPromociones(null, null, false);
            }
            catch (DbException)
            {
                // A DbException on the first load is taken to mean the promotion tables are
                // missing, so they are created and the query is retried once. If the retry fails
                // too, that exception is handled like any other.
                try
                {
                    o.CrearTablas();

                    PromotionsGrid.ItemsSource = o.ObtenerPromociones(null, null, false);
                }
                catch (Exception retryEx)
                {
                    Util.HandleException(retryEx);
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void FromDatePicker_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter or the Up arrow moves focus forward, from the From picker to the To picker
                // and then to the search button, so the filter can be filled in from the keyboard.
                if (Util.Enter(e) || e.Key == Key.Up)
                {
                    UpdateLayout();
                    ToDatePicker.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ToDatePicker_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Util.Enter(e) || e.Key == Key.Up)
                {
                    UpdateLayout();
                    SearchButton.Focus();
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void FromDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // This keeps the range ordered when both dates are set. For example, if To is the
                // 5th and From is changed to the 10th, To is moved to the 10th. If either date is
                // empty, nothing is changed.
                if (FromDatePicker.SelectedDate.HasValue)
                {
                    if (ToDatePicker.SelectedDate.HasValue)
                    {
                        if (ToDatePicker.SelectedDate.Value < FromDatePicker.SelectedDate.Value)
                        {
                            ToDatePicker.SelectedDate = FromDatePicker.SelectedDate;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged, so the user sees no message.
                BaseLibrary.BaseUtil.LogException(ex);
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is nullable. Both null and false leave includeExpired false, and only
                // an explicit true sets it.
                var includeExpired = false;
                if (IncludeExpiredCheckBox.IsChecked.HasValue)
                {
                    if (IncludeExpiredCheckBox.IsChecked.Value)
                    {
                        includeExpired = true;
                    }
                }

                // An empty picker passes null for its date. The third argument is the inverse of
                // includeExpired.
                PromotionsGrid.ItemsSource =
                    new OrquestadorPromociones().ObtenerPromociones(FromDatePicker.SelectedDate, ToDatePicker.SelectedDate, !includeExpired);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }
        private void NewPromotionButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passing null to ControlNuevaPromocion opens it for a new promotion. ShowDialog
                // blocks until the popup closes.
                var popup = (Util.CrearPopup("Nueva Promoción", 1020, Util.PopupMaxHeight, new ControlNuevaPromocion(null), false, true) as Window);
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void EditPromotionButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selected row is passed to the editor as a PromocionVO.
                var vp = PromotionsGrid.SelectedItem as PromocionVO;
                // With no row selected, a warning is shown and no popup opens.
                if (PromotionsGrid.SelectedItem == null)
                {
                    Util.ShowWarning("No a Seleccionado una Promoción!",
                        "Seleccione una promoción de la lista para poder modificarla.");
                    return;
                }

                var popup = (Util.CrearPopup("Nueva Promoción", 1020, Util.PopupMaxHeight, new ControlNuevaPromocion(vp), false, true) as Window);
                popup.ShowDialog();
                
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void PlaceholderButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
