/*
 * Shows and edits a list of RFID tags in a filterable grid, fed by text input from a reader that
 * ends each tag with a line break. ProcessTextInput collects characters until a line break.
 * HandleTag and ProcessTag then send the complete tag either to CheckTag (in check mode, or while
 * the search box has focus) or to AddTag, and both may look the tag up in
 * GlobalEntities.Modelo.RFID and ask the user before adding it. Every change to Tags is followed
 * by LoadGrid, which rebuilds the filtered view and the count text. Accepting raises the
 * confirmed-tags event and then the close event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Linq.Expressions;

using BaseLibrary;
using Wpf.Library;

using ElleVex.Entities;
using ElleVex.Entities.ValueObjects;
using ElleVex.Modelo;

namespace PuntoDeVenta
{
    public sealed partial class ControlTagsRFID : UserControl, IPopupChild, IPopupChildClose, IPopupKeyboard, IPopupParentClose
    {
        #region Atributos
        /// <summary>
        /// The live list shown in the grid. LoadGrid replaces a null list with an empty one, and
        /// AcceptButton_Click hands this list to the confirmed-tags handlers.
        /// </summary>
        public List<TagRFID> Tags;

        private EventHandler<GenericEventArgs<bool>> debeCerrar;
        private EventHandler<GenericEventArgs<List<TagRFID>>> tagsConfirmed;
        private EventHandler<GenericEventArgs<string>> tagRemoved;

        /// <summary>
        /// Upper limit for AddTag outside register mode, where 0 means no limit. It is also the
        /// target in the count text: 3 tags with maxTags 10 shows " + 3 - 10 = 7".
        /// </summary>
        private int maxTags;
        /// <summary>
        /// Number of tags confirmed in check mode, either by setting Stock to 1 or by adding after
        /// a prompt. RemoveTag decrements it only for a tag whose Stock is 1.
        /// </summary>
        private int okCount;

        /// <summary>
        /// registerMode adds tags without a limit or database prompt and marks them "Debe
        /// registrarlo". The checkMode field is assigned only by the productId constructor; the
        /// other constructor uses its checkMode argument only to reset the tags and choose the
        /// count format.
        /// </summary>
        private bool registerMode, checkMode;

        /// <summary>
        /// CheckTag runs its database comparison only when this is above 0 and checkMode is set.
        /// </summary>
        private int productId;

        /// <summary>
        /// Set while ProcessTag handles a tag; a tag read while it is set is dropped, not queued.
        /// </summary>
        private bool processing;
        /// <summary>
        /// Guards buffer and processing. Monitor locks are reentrant, so ProcessTag can lock again
        /// while ProcessTextInput already holds the lock.
        /// </summary>
        private readonly object syncRoot = new object();
        private string buffer = string.Empty;
        #endregion

        #region Constructores
        /// <summary>
        /// Check-mode constructor: no limit, state column shown, not register mode, options hidden.
        /// The chained constructor has already reset each tag to Estado "OK" and Stock 0, so
        /// okCount starts at 0 with nothing confirmed.
        /// </summary>
        public ControlTagsRFID(List<TagRFID> tags, int productId, bool checkMode)
            : this(tags, 0, true, false, checkMode, false)
        {
            this.productId = productId;
            this.checkMode = checkMode;
        }

        public ControlTagsRFID(List<TagRFID> tags, int maxTags = 0, bool showState = true, bool registerMode = false, bool checkMode = false, bool showOptions = false)
        {
            this.InitializeComponent();

            // Every tag starts unconfirmed, which CheckTag relies on because it only counts tags
            // whose Stock is not 1.
            if (checkMode)
                tags.ForEach(tag => { tag.Estado = "OK"; tag.Stock = 0; });

            this.Tags = tags;
            this.maxTags = maxTags;
            this.registerMode = registerMode;

            // Must run after Tags and registerMode are set, since the count text depends on both.
            this.LoadGrid(checkMode);

            if (!showState)
                this.TagsGrid.Columns[1].Visibility = Visibility.Collapsed;

            if (!showOptions)
                this.OptionsPanel.Visibility = Visibility.Collapsed;

            Keyboard.Focus(this);
        }
        #endregion

        #region Eventos
        /// <summary>
        /// Add and remove use a compare-and-swap loop. Interlocked.CompareExchange writes the new
        /// delegate only if the field still holds the value that was read; if another thread
        /// changed it meanwhile, the loop retries with the new value, so no subscription is lost
        /// and no lock is taken.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar
        {
            add
            {
                EventHandler<GenericEventArgs<bool>> current = this.debeCerrar;

                EventHandler<GenericEventArgs<bool>> previous;
                do
                {
                    previous = current;
                    EventHandler<GenericEventArgs<bool>> combined = (EventHandler<GenericEventArgs<bool>>)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.debeCerrar, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                EventHandler<GenericEventArgs<bool>> current = this.debeCerrar;

                EventHandler<GenericEventArgs<bool>> previous;
                do
                {
                    previous = current;
                    EventHandler<GenericEventArgs<bool>> reduced = (EventHandler<GenericEventArgs<bool>>)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<bool>>>(ref this.debeCerrar, reduced, previous);
                }
                while (current != previous);
            }
        }

        /// <summary>
        /// Same loop for the confirmed-tags handlers, which AcceptButton_Click raises with the Tags
        /// list.
        /// </summary>
        public void AddTagChangedHandler(EventHandler<GenericEventArgs<List<TagRFID>>> handler)
        {
            EventHandler<GenericEventArgs<List<TagRFID>>> current = this.tagsConfirmed;

            EventHandler<GenericEventArgs<List<TagRFID>>> previous;
            do
            {
                previous = current;
                EventHandler<GenericEventArgs<List<TagRFID>>> combined = (EventHandler<GenericEventArgs<List<TagRFID>>>)Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<List<TagRFID>>>>(ref this.tagsConfirmed, combined, previous);
            }
            while (current != previous);
        }
        public void RemoveTagChangedHandler(EventHandler<GenericEventArgs<List<TagRFID>>> handler)
        {
            EventHandler<GenericEventArgs<List<TagRFID>>> current = this.tagsConfirmed;

            EventHandler<GenericEventArgs<List<TagRFID>>> previous;
            do
            {
                previous = current;
                EventHandler<GenericEventArgs<List<TagRFID>>> reduced = (EventHandler<GenericEventArgs<List<TagRFID>>>)Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<List<TagRFID>>>>(ref this.tagsConfirmed, reduced, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// This overload differs only in the delegate type. A handler taking a string subscribes to
        /// tagRemoved, which RemoveTag raises and which CheckTag raises before re-adding a tag
        /// registered to another product.
        /// </summary>
        public void AddTagChangedHandler(EventHandler<GenericEventArgs<string>> handler)
        {
            EventHandler<GenericEventArgs<string>> current = this.tagRemoved;

            EventHandler<GenericEventArgs<string>> previous;
            do
            {
                previous = current;
                EventHandler<GenericEventArgs<string>> combined = (EventHandler<GenericEventArgs<string>>)Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<string>>>(ref this.tagRemoved, combined, previous);
            }
            while (current != previous);
        }
        public void RemoveTagChangedHandler(EventHandler<GenericEventArgs<string>> handler)
        {
            EventHandler<GenericEventArgs<string>> current = this.tagRemoved;

            EventHandler<GenericEventArgs<string>> previous;
            do
            {
                previous = current;
                EventHandler<GenericEventArgs<string>> reduced = (EventHandler<GenericEventArgs<string>>)Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<GenericEventArgs<string>>>(ref this.tagRemoved, reduced, previous);
            }
            while (current != previous);
        }
        #endregion

        #region Metodos
        /// <summary>
        /// On any input containing a line break, the buffer is handed on and cleared, and that
        /// input itself is not appended. When "\r\n" arrives as two inputs, the second finds an
        /// empty buffer, which HandleTag ignores.
        /// </summary>
        public void ProcessTextInput(object sender, TextCompositionEventArgs e)
        {
            lock(this.syncRoot)
            {
                if (e.Text.Contains("\n") ||
                    e.Text.Contains("\r") ||
                    e.Text.Contains(Environment.NewLine))
                {
                    this.HandleTag(this.buffer);
                    this.buffer = string.Empty;
                }
                else
                    this.buffer += e.Text;
            }
        }
        /// <summary>
        /// List&lt;T&gt; raises no change notifications, so after tags are added or removed a new
        /// ListCollectionView is built for the grid to show the change. FilterTag is the view's
        /// filter.
        /// </summary>
        private void LoadGrid(bool checkMode)
        {
            if (this.Tags == null)
                this.Tags = new List<TagRFID>();

            ListCollectionView view = new ListCollectionView(this.Tags);
            view.Filter = new Predicate<object>(this.FilterTag);

            this.TagsGrid.ItemsSource = null;
            this.TagsGrid.ItemsSource = view;

            // In check mode the text shows the total, the confirmed count and their difference: 5
            // tags with 2 confirmed shows " + 5 - 2 = -3". Register mode shows only the total.
            if (checkMode)
                this.CountText.Text = string.Format(" + {0} - {1} = {2}", this.Tags.Count, this.okCount, this.okCount - this.Tags.Count);
            else
            {
                if (registerMode)
                    this.CountText.Text = string.Format(" + {0} ", this.Tags.Count);
                else
                    this.CountText.Text = string.Format(" + {0} - {1} = {2}", this.Tags.Count, maxTags, maxTags - Tags.Count);
            }
        }

        /// <summary>
        /// Case-insensitive substring match on the search box text, so "ab" keeps "00AB12". An
        /// empty box shows every tag.
        /// </summary>
        private bool FilterTag(object item)
        {
            string search = this.SearchBox.Text;
            TagRFID tag = (TagRFID)item;

            if (!string.IsNullOrEmpty(search))
            {
                if (tag.Tag.ToLower().Contains(search.ToLower()))
                    return true;
                else
                    return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Empty input, such as a bare line break, is ignored. Exceptions are logged and not passed
        /// to the caller.
        /// </summary>
        private void HandleTag(string tag)
        {
            try
            {
                if (!string.IsNullOrEmpty(tag))
                    ProcessTag(tag);
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }
        private void ProcessTag(string tag)
        {
            #region 105 sincronicidad para evitar colision entre thread del lector de RFID y el de la lista que le pasa cosas.
            lock (this.syncRoot)
            {
                if (this.processing)
                    return;   
                else
                    this.processing = true;    
            }
            #endregion

            try
            {
                if (this.Tags == null)
                    this.Tags = new List<TagRFID>();

                // Exact, case-sensitive lookup, unlike the search filter.
                TagRFID item = this.Tags.Where(t => t.Tag == tag).FirstOrDefault();

                // A focused search box sends reads to CheckTag, so a tag that is already listed is
                // located instead of added.
                if (this.checkMode || this.SearchBox.IsFocused)
                    CheckTag(tag, item);
                else
                    AddTag(tag, item, null);
            }
            finally
            {
                #region 424
                // Cleared in finally so that an exception in CheckTag or AddTag does not make
                // every later read get skipped.
                lock (this.syncRoot)
                    this.processing = false;
                #endregion
            }
        }
        /// <summary>
        /// With checkMode and a product, the read is compared against the database and the list.
        /// Otherwise, including check mode with productId 0, a listed tag is located and an
        /// unlisted one is offered for adding; in register mode nothing happens.
        /// </summary>
        private void CheckTag(string tag, TagRFID item)
        {
            if (this.checkMode && this.productId > 0)
            {
                // The branches depend on whether the tag is in the database and in the list. A tag
                // that is listed but absent from the database matches no branch and changes
                // nothing.
                RFID registered = GlobalEntities.Modelo.RFID.FirstOrDefault(r => r.tag == tag);
                /// El tag no está registrado en DB.
                if (registered == null && item == null)
                {
                    /// Y el tag no está en la lista.
                    if (Util.ShowQuestion("OK", "El tag RFID no está registrado en la base de datos, ¿Desea agregarlo?"))
                    {
                        // AddTag queries the database again, finds nothing and adds the tag
                        // without a second prompt.
                        this.okCount++;
                        AddTag(tag, item, "Agregado en DB3!");
                    }
                }
                else if (registered != null && item != null)
                {
                    /// El tag está registrado en DB.
                    /// Y el tag está en la lista.
                    if (registered.idProducto == productId && item.Stock != 1)
                    {
                        // Only a tag of this product that is not yet confirmed is counted, so
                        // reading the same tag twice raises okCount once.
                        item.Estado = "OK";
                        item.Stock = 1;
                        this.okCount++;

                        // Set directly because the grid is not rebuilt on this path.
                        this.CountText.Text = string.Format(" + {0} - {1} = {2}", this.Tags.Count, this.okCount, this.okCount - this.Tags.Count);
                    }
                }
                else if (registered != null && item == null)
                {
                    /// El tag está registrado en DB.
                    /// Y el tag no está en la lista.
                    if (Util.ShowQuestion("OK", string.Format("El tag RFID se encuentra registrado, " +
                        "pero no corresponde al Producto {0} , ¿Desea actualizarlo?",
                        Cache.GetProducto(registered.idProducto).NombreCompleto)))
                    {
                        // Handlers are told about the tag before it is added here. AddTag then
                        // finds the tag in the database and asks a second question; if that is
                        // declined, the tag stays unlisted even though the event was raised.
                        if (this.tagRemoved != null)
                            tagRemoved(this, new GenericEventArgs<string>(tag));

                        AddTag(registered.tag, item, "Agregado en DB3!");
                    }                        
                }
            }
            else
            {
                /// El tag está en la lista?
                if (item != null && !registerMode)
                {
                    /// Sí está, hago foco y guardo su ultimo valor para filtro.
                    this.SearchBox.Text = tag;
                    ((this.TagsGrid.ItemsSource as ListCollectionView)).Refresh();
                    // Setting the text filters the grid down to the tag, and focusing the search
                    // box keeps the next reads on the CheckTag path.
                    this.SearchBox.Focus();
                }
                else /// No está, la agrego.
                    if (item == null && !registerMode)
                    {
                        if (Util.ShowQuestion("OK", "El tag RFID no está registrado en la base de datos, ¿Desea agregarlo?"))
                        {
                            AddTag(tag, item, null);
                            // Clearing the search and focusing the grid sends later reads back to
                            // AddTag.
                            this.SearchBox.Clear();
                            this.TagsGrid.Focus();
                        }
                        else
                            this.SearchBox.Focus();
                    }
            }
        }

        /// <summary>
        /// Used outside register mode. It removes the first exact match, undoes its confirmation
        /// count, rebuilds the grid and raises tagRemoved; an unknown tag is ignored.
        /// </summary>
        private void RemoveTag(string tag)
        {
            TagRFID item = this.Tags.Where(t => t.Tag == tag).FirstOrDefault();
            if (item != null)
            {
                this.Tags.Remove(item);

                if (this.checkMode && item.Stock == 1)
                    this.okCount--;

                LoadGrid(this.checkMode);

                if (tagRemoved != null)
                    tagRemoved(this, new GenericEventArgs<string>(tag));
            }
        }

        /// <summary>
        /// Nothing happens when existing is non-null. Outside register mode the limit applies:
        /// maxTags 3 with 3 tags listed shows "Limite: 3" and adds nothing.
        /// </summary>
        private void AddTag(string tag, TagRFID existing, string state)
        {
            if (existing != null)
                return;

            if (this.registerMode)
                this.Tags.Add(new TagRFID { Tag = tag, Estado = "Debe registrarlo" });
            else
                if (!this.registerMode)
                    if (this.maxTags == 0 || this.Tags.Count < this.maxTags)
                    {
                        /// Si ya está registrado en la base de datos, se pide confirmación antes de agregarlo.
                        if (GlobalEntities.Modelo.RFID.FirstOrDefault(r => r.tag == tag) != null)
                        {
                            // Declining returns before LoadGrid, which is not needed because
                            // nothing changed.
                            if (!Util.ShowQuestion("OK", "El tag RFID ya existe en la base de datos, " +
                                "pero no se encuentra agregado en la lista, ¿Desea Agregarlo?"))
                                return;
                        }

                        this.Tags.Add(new TagRFID { Tag = tag, Estado = state });
                    }
                    else
                        this.LimitMessage.Text = string.Format("Limite: {0}", maxTags);

            // Also runs after the limit message, where it rebuilds an unchanged grid and count.
            LoadGrid(this.checkMode);
        }
        #endregion

        #region Interfaz
        public void PopupCerrado(object sender, GenericEventArgs<bool> e)
        { }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ((this.TagsGrid.ItemsSource as ListCollectionView)).Refresh();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        private void RemoveLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The link's CommandParameter carries the tag text of its row.
                string tag = (sender as Hyperlink).CommandParameter.ToString();

                // Register mode removes the tag directly, without the okCount update or tagRemoved
                // event that RemoveTag performs.
                if (this.registerMode)
                {
                    TagRFID item = this.Tags.Where(t => t.Tag == tag).FirstOrDefault();

                    if (item != null)
                    {
                        this.Tags.Remove(item);
                        LoadGrid(checkMode);
                    }
                }
                else
                    RemoveTag(tag);

            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void ExcelSearchLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens a modal popup that looks the row's tag up in CSV files.
                ControlTagsRFIDBusquedaExcel search = new ControlTagsRFIDBusquedaExcel((sender as Hyperlink).CommandParameter.ToString());

                Util.CrearPopup("Búsqueda en Excel", 500, 250, search, false, false).ShowDialog();
            }
            catch (Exception ex)
            {
                Util.HandleException(ex);
            }
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Handlers receive the Tags list before the close request is raised.
                if (this.tagsConfirmed != null)
                    this.tagsConfirmed(this, new GenericEventArgs<List<TagRFID>>(Tags));

                if (this.debeCerrar != null)
                    this.debeCerrar(this, new GenericEventArgs<bool>(true));
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }
        #endregion
    }
}
