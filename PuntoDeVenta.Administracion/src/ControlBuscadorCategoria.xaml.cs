/*
 * Shows the categories in a grid and lets the user pick one, optionally leaving out one category
 * passed to the constructor. Loading goes through SearchCategorias, which fetches the list,
 * refreshes it from the database and binds it. It then focuses the first row and raises
 * CategoriasCarcagas with the count. Enter in the grid or a double-click calls Aceptar, which
 * raises ElementoSeleccionado with the selected category and then DebeCerrar. The two private
 * events can only be reached through the SubscribeCategorySelected and UnsubscribeCategorySelected
 * overloads, which swap the handler list with a compare-exchange retry loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ElleVex.Entities;
using ElleVex.Modelo;
using System.Windows.Input;
using Wpf.Library;
using BaseLibrary;
using System.Windows.Controls.Primitives;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for ControlBuscadorCategoria.xaml
    /// </summary>
    public sealed partial class ControlBuscadorCategoria : IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Outside code subscribes through the SubscribeCategorySelected overload that takes a
        /// Categoria handler.
        /// </summary>
        private event EventHandler<GenericEventArgs<Categoria>> ElementoSeleccionado;
        /// <summary>
        /// Raised after each successful load. Outside code subscribes through the overload that
        /// takes an int handler.
        /// </summary>
        private event EventHandler<GenericEventArgs<int>> CategoriasCarcagas;
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;
        
        private OrquestadorCategorias manager;
        /// <summary>
        /// Category left out of the grid; null lists all categories.
        /// </summary>
        private Categoria categoria;

        public ControlBuscadorCategoria(Categoria categoria = null)
        {
            try
            {  
                InitializeComponent();
                manager = new OrquestadorCategorias();                
                this.categoria = categoria;

                this.ReloadCategories();

                UpdateLayout();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Reads the current handler list, builds a combined one, and installs it only if the field
        /// still holds what was read; if another thread changed it meanwhile, CompareExchange
        /// returns the newer value and the loop retries with it.
        /// </summary>
        public void SubscribeCategorySelected(EventHandler<GenericEventArgs<Categoria>> eventHandlerValueChanged)
        {
            EventHandler<GenericEventArgs<Categoria>> ultimo = ElementoSeleccionado;
            EventHandler<GenericEventArgs<Categoria>> actual;

            do
            {
                actual = ultimo;
                EventHandler<GenericEventArgs<Categoria>> tempo = (EventHandler<GenericEventArgs<Categoria>>)Delegate.Combine(actual, eventHandlerValueChanged);
                ultimo = System.Threading.Interlocked.CompareExchange(ref ElementoSeleccionado, tempo, actual);

            } while ((Object)ultimo != (Object)actual);
        }

        /// <summary>
        /// Same retry loop with Delegate.Remove; removing a handler that was never added leaves the
        /// list unchanged.
        /// </summary>
        public void UnsubscribeCategorySelected(EventHandler<GenericEventArgs<Categoria>> eventHandlerValueChanged)
        {
            EventHandler<GenericEventArgs<Categoria>> ultimo = ElementoSeleccionado;
            EventHandler<GenericEventArgs<Categoria>> actual;

            do
            {
                actual = ultimo;
                EventHandler<GenericEventArgs<Categoria>> tempo = (EventHandler<GenericEventArgs<Categoria>>)Delegate.Remove(actual, eventHandlerValueChanged);
                ultimo = System.Threading.Interlocked.CompareExchange(ref ElementoSeleccionado, tempo, actual);

            } while ((Object)ultimo != (Object)actual);
        }

        /// <summary>
        /// Shares its name with the Categoria overload, and the handler's argument type decides
        /// which event it joins. This one attaches to CategoriasCarcagas, not the selection event.
        /// </summary>
        public void SubscribeCategorySelected(EventHandler<GenericEventArgs<int>> eventHandlerValueChanged)
        {
            EventHandler<GenericEventArgs<int>> ultimo = CategoriasCarcagas;
            EventHandler<GenericEventArgs<int>> actual;

            do
            {
                actual = ultimo;
                EventHandler<GenericEventArgs<int>> tempo = (EventHandler<GenericEventArgs<int>>)Delegate.Combine(actual, eventHandlerValueChanged);
                ultimo = System.Threading.Interlocked.CompareExchange(ref CategoriasCarcagas, tempo, actual);

            } while ((Object)ultimo != (Object)actual);
        }

        public void UnsubscribeCategorySelected(EventHandler<GenericEventArgs<int>> eventHandlerValueChanged)
        {
            EventHandler<GenericEventArgs<int>> ultimo = CategoriasCarcagas;
            EventHandler<GenericEventArgs<int>> actual;

            do
            {
                actual = ultimo;
                EventHandler<GenericEventArgs<int>> tempo = (EventHandler<GenericEventArgs<int>>)Delegate.Remove(actual, eventHandlerValueChanged);
                ultimo = System.Threading.Interlocked.CompareExchange(ref CategoriasCarcagas, tempo, actual);

            } while ((Object)ultimo != (Object)actual);
        }

        /// <summary>
        /// Enter reloads the full list.
        /// </summary>
        void canal_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                this.ReloadCategories();
            }
        }

        /// <summary>
        /// Expects ItemsSource to be the List&lt;Categoria&gt; bound in SearchCategorias.
        /// </summary>
        public void FocusFirstRow()
        {
            if (CategoriesGrid.ItemsSource != null && (CategoriesGrid.ItemsSource as List<Categoria>).Count > 0)
            {
                CategoriesGrid.SelectedIndex = 0;

                this.UpdateLayout();
                CategoriesGrid.Focus();
                Keyboard.Focus(CategoriesGrid);
                CategoriesGrid.ScrollIntoView(CategoriesGrid.Items[0]);
                
                // ContainerFromItem returns null while the row has not been generated yet. In that
                // case focus is moved later, from the StatusChanged handler.
                Microsoft.Windows.Controls.DataGridRow dgrow = (Microsoft.Windows.Controls.DataGridRow)CategoriesGrid.ItemContainerGenerator.ContainerFromItem(CategoriesGrid.Items[0]);
                if (dgrow != null)
                {
                    dgrow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));                    
                }
                else
                {
                    CategoriesGrid.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
                }
            }
        }

        /// <summary>
        /// The handler stays attached until it finds the first row. Each FocusFirstRow call that
        /// found no row adds one subscription, and each success removes one.
        /// </summary>
        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {            
            if (CategoriesGrid.Items.Count == 0)
            {
                return;
            }
            Microsoft.Windows.Controls.DataGridRow dgrow = (Microsoft.Windows.Controls.DataGridRow)CategoriesGrid.ItemContainerGenerator.ContainerFromItem(CategoriesGrid.Items[0]);
            if (dgrow != null)
            {
                dgrow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                CategoriesGrid.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            }
        }

        void m_data_grid_productos_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                if (CategoriesGrid.ItemsSource != null && (CategoriesGrid.ItemsSource as ListCollectionView).Count > 0)
                {
                    this.UpdateLayout();
                    CategoriesGrid.Focus();
                    Keyboard.Focus(CategoriesGrid);
                    CategoriesGrid.SelectedIndex = 0;
                }
            }
        }

        public void ClearSelection()
        {
            
        }

        /// <summary>
        /// Public entry point for a reload; SearchCategorias already catches its own errors.
        /// </summary>
        public void ReloadCategories()
        {
            try
            {
                SearchCategorias();
            }
            catch (Exception exception)
            {
               Util.HandleException(exception);
            }
        }

        private void SearchCategorias()
        {
            try
            {
                // Cleared first so that, if loading fails, the grid stays empty instead of showing
                // stale rows.
                CategoriesGrid.ItemsSource = null;

                ResultadoOperacionGenerica<List<Categoria>> resultado = manager.ListarCategorias();

                // On failure, it returns with the grid empty and without raising
                // CategoriasCarcagas.
                if (!Util.EvaluarResultadoOperacionSinOk(resultado, "Error al obtener categorías."))
                {
                    return;
                }

                // StoreWins overwrites the in-memory values of these entities with the current
                // database values.
                GlobalEntities.Modelo.Refresh(System.Data.Objects.RefreshMode.StoreWins, resultado.Valores);

                List<Categoria> categorias = resultado.Valores;
                if (categoria != null)
                {
                    // categorias is the same list object as resultado.Valores, so this removal
                    // also changes the count reported below. Nothing happens if the category is
                    // not in the list.
                    categorias.Remove(categoria);
                }

                CategoriesGrid.ItemsSource = categorias;
                this.UpdateLayout();

                if (resultado.Valores.Count > 0)
                {
                    this.FocusFirstRow();
                }
            
                if (CategoriasCarcagas != null)
                {
                    CategoriasCarcagas(this, new GenericEventArgs<int>(resultado.Valores.Count));
                }
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        /// <summary>
        /// Selects and focuses the first row again after the reload, which also tries to focus it.
        /// </summary>
        void btn_buscar_Click(object sender, RoutedEventArgs e)
        {
            this.ReloadCategories();
            if (CategoriesGrid.ItemsSource != null && CategoriesGrid.Items.Count > 0)
            {
                this.UpdateLayout();
                CategoriesGrid.SelectedIndex = 0;
                CategoriesGrid.Focus();
            }
        }

        /// <summary>
        /// Needs a selected row because Aceptar reads the item at SelectedIndex.
        /// </summary>
        void EnterEnDg(KeyEventArgs e)
        {
            if (Util.Enter(e) && CategoriesGrid.ItemsSource != null && CategoriesGrid.SelectedIndex >= 0)
            {
                this.Aceptar(true);
            }
        }

        /// <summary>
        /// The selection event is raised before DebeCerrar(true), so subscribers get the chosen
        /// category before the popup is asked to close.
        /// </summary>
        private void Aceptar(Boolean cerrar)
        {
            Categoria categoria = CategoriesGrid.Items[CategoriesGrid.SelectedIndex] as Categoria;
            if (this.ElementoSeleccionado != null)
            {
                this.ElementoSeleccionado(this, new GenericEventArgs<Categoria>(categoria));
            }
            if (this.DebeCerrar != null)
            {
                this.DebeCerrar(this, new GenericEventArgs<Boolean>(true));
            }
        }

        void datagrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (Util.Enter(e))
            {
                // Marking the key handled keeps the grid's own Enter handling from running.
                e.Handled = true;
                EnterEnDg(e);
            }
        }

        void me_control_producto_KeyDown(object sender, KeyEventArgs e)
        {
            
        }

        void me_control_categoria_KeyDown(object sender, KeyEventArgs e)
        {
            
        }

        void m_grilla_KeyDown(object sender, KeyEventArgs e)
        {
            
        }

        void m_grilla_LostFocus(object sender, RoutedEventArgs e)
        {
            
        }
       
        void m_grilla_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only input that Util.DobleClick accepts goes on to select the category.
            if (!Util.DobleClick(e))
            {
                return;
            }
            
            if (CategoriesGrid.ItemsSource != null && CategoriesGrid.SelectedIndex >= 0)
            {
                this.Aceptar(false);
            }
        }

        void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
