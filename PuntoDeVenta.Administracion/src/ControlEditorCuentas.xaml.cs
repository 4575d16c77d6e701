/*
 * Edits the list of accounts. The list shows every account from OrquestadorCuentas, and a form
 * (description, income or outflow, seller-box visibility) creates a new account or changes the
 * selected one. _cuentaEditada is the shared state: null means the next save creates a new Cuenta,
 * otherwise it holds the list's own object being edited. ActivarEdicion switches which buttons can
 * be used. BtnCancelarClick is the common reset that clears the form, returns to list mode and
 * reloads the accounts after a cancel, an unchanged save or a successful save. The description is
 * checked against a pattern when it loses focus, and Enter moves focus through description, type,
 * visibility and the save button.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ElleVex.Entities.ValueObjects;
using ElleVex.Entities;
using ElleVex.Modelo;
using BaseLibrary;
using System.Text.RegularExpressions;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlEditorCuentas.xaml
    /// </summary>
    public sealed partial class ControlEditorCuentas : UserControl, IPopupChild, IPopupVideo
    {
        #region Atributos
        /// <summary>
        /// Supplies the account list, the existence check, the save and the delete; it is created
        /// once per control and used for all of these calls.
        /// </summary>
        private OrquestadorCuentas _orquestador=new OrquestadorCuentas();
        /// <summary>
        /// Null while creating; otherwise it is the selected Cuenta from the list, and the save
        /// writes the form values straight into its properties.
        /// </summary>
        Cuenta _cuentaEditada;
        /// <summary>
        /// Set when the description fails the pattern check, and read once by _tipoCuenta_GotFocus
        /// to send focus back to the description.
        /// </summary>
        private bool _cancelLostFocus;

        #endregion

        #region Constructores
        /// <summary>
        /// constructor
        /// </summary>
        public ControlEditorCuentas()
        {
            InitializeComponent();

            Init();
        }
        #endregion

        #region Metodos

        void Init()
        {
            // Index 0 always carries Clave "true". The save compares SelectedIndex == 0 with the
            // account and writes Clave == "true" into it, so the two readings agree only while
            // this order holds.
            List<GenericItemVO> tip = new List<GenericItemVO>()
            {
                new GenericItemVO(){Clave="true",Valor="ENTRADA"},
                new GenericItemVO(){Clave="false",Valor="SALIDA"}
            };
            incomeComboBox.ItemsSource = tip;
            incomeComboBox.SelectedIndex=0;

            // Same index-to-bool order as the type combo: index 0 means visible.
            List<GenericItemVO> vis = new List<GenericItemVO>()
            {
                new GenericItemVO(){Clave="true",Valor="VISIBLE"},
                new GenericItemVO(){Clave="false",Valor="NO VISIBLE"}
            };
            sellerBoxComboBox.ItemsSource = vis;
            sellerBoxComboBox.SelectedIndex = 0;

            GetCuentas();

            titleTextBlock.Text = ReportResources.EditorCuentas;
        }

        void GetCuentas()
        {
            try
            {
                ResultadoOperacionGenerica<List<Cuenta>> res = _orquestador.ListarCuentas();

                // When the check fails, the list keeps whatever source it had before.
                if (!Util.EvaluarResultadoOperacionSinOk(res, Captions.Cuentas))
                    return;

                accountsList.ItemsSource = res.Valores;
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void NuevaCuentaClick(object sender, RoutedEventArgs e)
        {
            InicializarControl();
        }

        private void EditarCuentaClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected only a warning is shown, and the form and mode stay as
                // they are.
                if (accountsList.SelectedItem == null)
                {

                    Util.ShowWarning(Captions.Cuentas, Messages.EditarCuenta);
                    return;
                }

                _cuentaEditada = accountsList.SelectedItem as Cuenta;
                descriptionTextBox.Text = _cuentaEditada.Descripcion;
                // Maps the flags back through the index order set in Init; for example, an outflow
                // account selects index 1, SALIDA.
                incomeComboBox.SelectedIndex = _cuentaEditada.EsIngreso ? 0 : 1;
                sellerBoxComboBox.SelectedIndex = _cuentaEditada.EsVisibleCajaVendedor ? 0 : 1;

                // Switches to form mode: editButton and deleteButton stay disabled until a reset.
                ActivarEdicion(false);
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        void BorrarCuentaClick(object sender, RoutedEventArgs e)
        {
            
            try
            {
                if (accountsList.SelectedItem == null)
                {
                    Util.ShowWarning(Captions.Cuentas, Messages.BorrarCuenta);
                    return;
                }

                // Declining the question leaves the account and the mode untouched.
                bool resp = Util.ShowQuestion(Captions.Cuentas,Messages.ConfirmarBorrarCuenta,null);

                if (!resp)
                    return;

                Util.EvaluarResultadoOperacion(_orquestador.EliminarCuenta(accountsList.SelectedItem as Cuenta), Captions.Cuentas);
                
                // The mode reset and the reload run whatever the delete result was, after that
                // result has been reported.
                ActivarEdicion(true);

                GetCuentas();

                
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Text made only of spaces counts as empty, but the description is later stored
                // without trimming.
                if (string.IsNullOrEmpty(descriptionTextBox.Text.Trim()))
                {
                    descriptionTextBox.Focus();

                    Util.ShowWarning(Captions.Cuentas,Messages.DescripcionNoIngresada);
                    return;
                }

                bool tip = incomeComboBox.SelectedIndex == 0;
                bool vis = sellerBoxComboBox.SelectedIndex == 0;

                // An edit with nothing changed is treated like a cancel and skips the save; for
                // example, saving an income, visible account "CAJA" again with the same three
                // values just resets the form.
                if (_cuentaEditada != null && _cuentaEditada.Descripcion == descriptionTextBox.Text && _cuentaEditada.EsIngreso==tip &&
                    _cuentaEditada.EsVisibleCajaVendedor==vis)
                {
                    BtnCancelarClick();
                    return;
                }

                // The duplicate-name check runs only when an existing account gets a different
                // description.
                if (_cuentaEditada != null && _cuentaEditada.Descripcion != descriptionTextBox.Text)
                {
                    if (_orquestador.ExisteCuenta(descriptionTextBox.Text))
                    {
                        Util.ShowWarning(Captions.Cuentas,Messages.CuentaYaExistente);
                        return;
                    }
                }

                // A new account object is made only here, which is why a failed first save sets it
                // back to null below.
                if (_cuentaEditada == null)
                    _cuentaEditada = new Cuenta();

                _cuentaEditada.Descripcion = descriptionTextBox.Text;
                _cuentaEditada.EsIngreso = (incomeComboBox.SelectedItem as GenericItemVO).Clave=="true";
                _cuentaEditada.EsVisibleCajaVendedor = (sellerBoxComboBox.SelectedItem as GenericItemVO).Clave == "true";

                // The form resets only on success. On failure the entered values stay for another
                // try, while the account's unsaved changes are undone (a new one is forgotten), so
                // the retry saves again.
                if (Util.EvaluarResultadoOperacion(_orquestador.GuardarCuenta(_cuentaEditada), Captions.Cuentas))
                    BtnCancelarClick();
                else
                {
                    GlobalEntities.DeshacerCambios(_cuentaEditada);
                    if (_cuentaEditada.Id == 0)
                        _cuentaEditada = null;
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            BtnCancelarClick();
        }

        void BtnCancelarClick()
        {
            // Clearing the edited account first means the next save creates a new account.
            _cuentaEditada = null;
            ActivarEdicion(true);
            GetCuentas();

            descriptionTextBox.Clear();
            incomeComboBox.SelectedIndex = 0;
            sellerBoxComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// With val true the edit and delete buttons are enabled and both button panels are
        /// disabled; false reverses all four.
        /// </summary>
        void ActivarEdicion(bool val)
        {
            editButton.IsEnabled = val;
            deleteButton.IsEnabled = val;
            formButtonsPanel.IsEnabled = !val;
            listButtonsPanel.IsEnabled = !val;
        }

        private void InicializarControl()
        {
            try
            {
                // Only the description is cleared; the combos keep their current choices and
                // _cuentaEditada is not reset here.
                descriptionTextBox.Clear();
                ActivarEdicion(false);
                this.UpdateLayout();
                descriptionTextBox.Focus();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            descriptionTextBox.Focus();
        }

        private void _txtDescripcion_LostFocus(object sender, RoutedEventArgs e)
        {
            // Empty text is not checked here; the save rejects it.
            if (!string.IsNullOrEmpty(descriptionTextBox.Text))
            {
                // The first character must be a letter, and an apostrophe may appear only directly
                // before another allowed character, so "O'Brien" passes but "Ab'" fails.
                if (!Regex.IsMatch(descriptionTextBox.Text, @"^[a-zA-Z]('[ 0-9a-zA-Z]|[ 0-9a-zA-z])*$"))
                {
                    // Only a flag is set here; the focus move happens in _tipoCuenta_GotFocus.
                    _cancelLostFocus = true;

                    Util.ShowWarning(Captions.Cuentas, Messages.ErrorFormatoTexto);
                }
            }
        }

        private void _tipoCuenta_GotFocus(object sender, RoutedEventArgs e)
        {
            // The flag is used once: focus returns to the description and the flag is cleared, so
            // a later focus on this control proceeds normally.
            if (_cancelLostFocus)
            {
                descriptionTextBox.Focus();
                _cancelLostFocus=false;
            }
        }

        private void _txtDescripcion_KeyDown(object sender, KeyEventArgs e)
        {
            // Moving focus from the description to the type combo also fires the description's
            // lost-focus pattern check.
            if (Util.Enter(e))
            {
                incomeComboBox.Focus();
            }
        }

        private void _visibleEnCaja_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                saveButton.Focus();
            }
        }

        private void _tipoCuenta_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                sellerBoxComboBox.Focus();
            }
        }
        #endregion


        #region IPopupVideo Members

        public string NombreVideo
        {
            // Fixed name given to IPopupVideo for this editor.
            get { return "cuentas"; }
        }

        #endregion
    }
}
