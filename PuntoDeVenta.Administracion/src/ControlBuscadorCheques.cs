/*
 * Wraps a cheques view in a popup picker. The constructor configures the inner view with an amount
 * limit and a list of excluded cheque ids, and subscribes to its selection. When the inner view
 * reports a chosen cheque, this control re-raises it to its own subscribers and then raises
 * DebeCerrar so the host closes the popup. Subscriptions for selection, unload and close are held
 * in three delegate fields, each updated with a compare-and-swap loop. The locked flag suppresses
 * the unload notification while it is set.
 */
namespace PuntoDeVenta
{
    using BaseLibrary;
    using ElleVex.Modelo.Entities;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using Wpf.Library;

    public sealed partial class ControlBuscadorCheques : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Subscribers for the chosen cheque; OnChequeSelected raises them before the close
        /// request.
        /// </summary>
        private EventHandler<GenericEventArgs<ChequeVO>> chequeSelected;
        /// <summary>
        /// Notified with true when the control unloads while not locked; filled through the bool
        /// overloads of AddChequeSelected and RemoveChequeSelected.
        /// </summary>
        private EventHandler<GenericEventArgs<bool>> popupUnloaded;
        /// <summary>
        /// Backing list for the DebeCerrar event.
        /// </summary>
        private EventHandler<GenericEventArgs<bool>> debeCerrar;
        /// <summary>
        /// While true, OnUnloaded raises nothing, so the control can leave the visual tree without
        /// reporting an unload.
        /// </summary>
        private bool locked = false;

        public ControlBuscadorCheques(decimal montoMaximo, List<int> chequesExcluidos)
        {
            // Any failure during setup goes to Util.HandleException instead of propagating, so the
            // constructor can return a partly configured control.
            try
            {
                this.InitializeComponent();
                this.chequesView.SetCollectVisibility(false);
                // Cheques whose ids appear in chequesExcluidos are left out of the list the user
                // can pick from.
                this.chequesView.LoadChequesWithExclusions(chequesExcluidos);
                this.chequesView.SetEditEnabled(true);
                // Inner selections are routed through OnChequeSelected, which forwards them and
                // then requests the close.
                this.chequesView.AddChequeSelectedHandler(new EventHandler<GenericEventArgs<ChequeVO>>(this.OnChequeSelected));
                this.chequesView.SetAmountLimit(montoMaximo);
                this.Unloaded += new RoutedEventHandler(this.OnUnloaded);
            }
            catch (Exception exception)
            {
                Util.HandleException(exception);
            }
        }

        public void AddChequeSelected(EventHandler<GenericEventArgs<ChequeVO>> handler)
        {
            // Lock-free add: read the current list, build a combined one, and swap it in only if
            // the field still holds what was read. If another thread changed the field meanwhile,
            // CompareExchange returns the newer list and the loop retries with it, so no
            // concurrent addition is lost.
            EventHandler<GenericEventArgs<ChequeVO>> chequeSelected = this.chequeSelected;
            while (true)
            {
                EventHandler<GenericEventArgs<ChequeVO>> objB = chequeSelected;
                EventHandler<GenericEventArgs<ChequeVO>> objA = (EventHandler<GenericEventArgs<ChequeVO>>) Delegate.Combine(objB, handler);
                chequeSelected = Interlocked.CompareExchange<EventHandler<GenericEventArgs<ChequeVO>>>(ref this.chequeSelected, objA, objB);
                if (ReferenceEquals(chequeSelected, objB))
                {
                    return;
                }
            }
        }

        public void RemoveChequeSelected(EventHandler<GenericEventArgs<ChequeVO>> handler)
        {
            EventHandler<GenericEventArgs<ChequeVO>> chequeSelected = this.chequeSelected;
            while (true)
            {
                EventHandler<GenericEventArgs<ChequeVO>> objB = chequeSelected;
                // Same loop as the add, using Delegate.Remove. Removing a handler that was never
                // added leaves the list unchanged, and the swap still succeeds on the first pass.
                EventHandler<GenericEventArgs<ChequeVO>> objA = (EventHandler<GenericEventArgs<ChequeVO>>) Delegate.Remove(objB, handler);
                chequeSelected = Interlocked.CompareExchange<EventHandler<GenericEventArgs<ChequeVO>>>(ref this.chequeSelected, objA, objB);
                if (ReferenceEquals(chequeSelected, objB))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Despite its name, this overload adds to popupUnloaded, not to the cheque selection list;
        /// the handler's argument type decides which field changes.
        /// </summary>
        public void AddChequeSelected(EventHandler<GenericEventArgs<bool>> handler)
        {
            EventHandler<GenericEventArgs<bool>> popupUnloaded = this.popupUnloaded;
            while (true)
            {
                EventHandler<GenericEventArgs<bool>> objB = popupUnloaded;
                EventHandler<GenericEventArgs<bool>> objA = (EventHandler<GenericEventArgs<bool>>) Delegate.Combine(objB, handler);
                popupUnloaded = Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.popupUnloaded, objA, objB);
                if (ReferenceEquals(popupUnloaded, objB))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Removes from popupUnloaded, matching the bool overload of AddChequeSelected.
        /// </summary>
        public void RemoveChequeSelected(EventHandler<GenericEventArgs<bool>> handler)
        {
            EventHandler<GenericEventArgs<bool>> popupUnloaded = this.popupUnloaded;
            while (true)
            {
                EventHandler<GenericEventArgs<bool>> objB = popupUnloaded;
                EventHandler<GenericEventArgs<bool>> objA = (EventHandler<GenericEventArgs<bool>>) Delegate.Remove(objB, handler);
                popupUnloaded = Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.popupUnloaded, objA, objB);
                if (ReferenceEquals(popupUnloaded, objB))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Raised with true after a cheque has been forwarded; add and remove use the same
        /// compare-and-swap loop as the methods above.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar
        {
            add
            {
                EventHandler<GenericEventArgs<bool>> debeCerrar = this.debeCerrar;
                while (true)
                {
                    EventHandler<GenericEventArgs<bool>> objB = debeCerrar;
                    EventHandler<GenericEventArgs<bool>> objA = (EventHandler<GenericEventArgs<bool>>) Delegate.Combine(objB, value);
                    debeCerrar = Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.debeCerrar, objA, objB);
                    if (ReferenceEquals(debeCerrar, objB))
                    {
                        return;
                    }
                }
            }
            remove
            {
                EventHandler<GenericEventArgs<bool>> debeCerrar = this.debeCerrar;
                while (true)
                {
                    EventHandler<GenericEventArgs<bool>> objB = debeCerrar;
                    EventHandler<GenericEventArgs<bool>> objA = (EventHandler<GenericEventArgs<bool>>) Delegate.Remove(objB, value);
                    debeCerrar = Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.debeCerrar, objA, objB);
                    if (ReferenceEquals(debeCerrar, objB))
                    {
                        return;
                    }
                }
            }
        }

        public bool GetLocked()
        {
            return this.locked;
        }

        public void SetLocked(bool value)
        {
            this.locked = value;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Raises only when the control is not locked and at least one handler is subscribed;
            // otherwise unloading is silent.
            if (!(this.GetLocked() || (this.popupUnloaded == null)))
            {
                this.popupUnloaded(this, new GenericEventArgs<bool>(true));
            }
        }

        private void OnChequeSelected(object sender, GenericEventArgs<ChequeVO> e)
        {
            // Selection goes out first and the close request second, so subscribers receive the
            // cheque before the close request reaches the host.
            if (this.chequeSelected != null)
            {
                this.chequeSelected(this, e);
            }
            if (this.debeCerrar != null)
            {
                this.debeCerrar(this, new GenericEventArgs<bool>(true));
            }
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
