/*
 * Manages up to six photo slots for a product's MELI listing, plus a shared list of favorite
 * photos. Each slot is a group of XAML controls (image, remove border, view border, label), and a
 * slot counts as empty while its image source still contains default.png; every load and add path
 * fills the first such slot. Photos come from the product's MELIFotos list at construction, from a
 * file the user picks, or from the favorites combo, and each addition or removal is passed on to
 * the product through MELIAddFoto or MELIRemoveFoto. Favorites live in Cache.MELIFotosFavoritas
 * and are toggled by clicking a loaded slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using ElleVex.Modelo.Entities;
using Wpf.Library;
using BaseLibrary;
using ElleVex.Entities;
using BaseLibrary.MELI;
using ElleVex.Modelo;

namespace PuntoDeVenta
{
    /// <summary>
    /// Interaction logic for MELIFotos.xaml
    /// </summary>
    public sealed partial class MELIFotos : UserControl, IPopupChild, IPopupChildClose
    {
        /// <summary>
        /// Product whose MELI photo list is shown and edited; every photo added to or removed from
        /// a slot is passed on to it.
        /// </summary>
        private ProductoVO prodFotos;

        /// <summary>
        /// The product is stored before the loads because CargarFotos reads its photo list, and the
        /// loads follow InitializeComponent because the slot controls and the favorites combo come
        /// from the XAML.
        /// </summary>
        public MELIFotos(ProductoVO prod)
        {
            prodFotos = prod;
            this.InitializeComponent();
            CargarFotosFavoritas();
            CargarFotos();
        }

        /// <summary>
        /// Raised with true from button1_Click and after nothing else, so the hosting popup can
        /// close this control.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        /// <summary>
        /// Resets all six slots to the placeholder, then gives each product photo the first empty
        /// slot through the TryLoad chain. Example: with three photos, slots 1 to 3 get them and
        /// slots 4 to 6 keep default.png; a seventh photo finds no empty slot and is not shown.
        /// </summary>
        private void CargarFotos()
        {
            // Placeholders must be set first because every TryLoad check treats a source
            // containing default.png as a free slot.
            slot1Image.Source = Wpf.Library.Util.GetImage("default.png");
            slot2Image.Source = Wpf.Library.Util.GetImage("default.png");
            slot3Image.Source = Wpf.Library.Util.GetImage("default.png");
            slot4Image.Source = Wpf.Library.Util.GetImage("default.png");
            slot5Image.Source = Wpf.Library.Util.GetImage("default.png");
            slot6Image.Source = Wpf.Library.Util.GetImage("default.png");

            foreach (Picture item in prodFotos.MELIFotos)
            {
                Boolean load = false;
                load = TryLoad1(item);
                if (!load) load = TryLoad2(item);
                if (!load) load = TryLoad3(item);
                if (!load) load = TryLoad4(item);
                if (!load) load = TryLoad5(item);
                if (!load) load = TryLoad6(item);
            }
        }

        /// <summary>
        /// Fills slot 1 only while it still shows the placeholder; returns false when it is taken
        /// so CargarFotos moves on to slot 2.
        /// </summary>
        private Boolean TryLoad1(Picture item)
        {
            if (!slot1Image.Source.ToString().Contains("default.png")) return false;
            Load1(item);
            return true;
        }

        /// <summary>
        /// Shows the photo's uri in slot 1, reveals its remove and view borders and hides the label
        /// shown on an empty slot. Load2 to Load6 do the same for their own slots.
        /// </summary>
        private void Load1(Picture item)
        {
            slot1Image.Source = new BitmapImage(item.uri);
            slot1RemoveBorder.Visibility = System.Windows.Visibility.Visible;
            slot1ViewBorder.Visibility = System.Windows.Visibility.Visible;
            slot1Label.Visibility = System.Windows.Visibility.Hidden;
        }

        private Boolean TryLoad2(Picture item)
        {
            if (!slot2Image.Source.ToString().Contains("default.png")) return false;
            Load2(item);
            return true;
        }

        private void Load2(Picture item)
        {
            slot2Image.Source = new BitmapImage(item.uri);
            slot2RemoveBorder.Visibility = System.Windows.Visibility.Visible;
            slot2ViewBorder.Visibility = System.Windows.Visibility.Visible;
            slot2Label.Visibility = System.Windows.Visibility.Hidden;
        }

        private Boolean TryLoad3(Picture item)
        {
            if (!slot3Image.Source.ToString().Contains("default.png")) return false;
            Load3(item);
            return true;
        }

        private void Load3(Picture item)
        {
            slot3Image.Source = new BitmapImage(item.uri);
            slot3RemoveBorder.Visibility = System.Windows.Visibility.Visible;
            slot3ViewBorder.Visibility = System.Windows.Visibility.Visible;
            slot3Label.Visibility = System.Windows.Visibility.Hidden;
        }

        private Boolean TryLoad4(Picture item)
        {
            if (!slot4Image.Source.ToString().Contains("default.png")) return false;
            Load4(item);
            return true;
        }

        private void Load4(Picture item)
        {
            slot4Image.Source = new BitmapImage(item.uri);
            slot4RemoveBorder.Visibility = System.Windows.Visibility.Visible;
            slot4ViewBorder.Visibility = System.Windows.Visibility.Visible;
            slot4Label.Visibility = System.Windows.Visibility.Hidden;
        }

        private Boolean TryLoad5(Picture item)
        {
            if (!slot5Image.Source.ToString().Contains("default.png")) return false;
            Load5(item);
            return true;
        }

        private void Load5(Picture item)
        {
            slot5Image.Source = new BitmapImage(item.uri);
            slot5RemoveBorder.Visibility = System.Windows.Visibility.Visible;
            slot5ViewBorder.Visibility = System.Windows.Visibility.Visible;
            slot5Label.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Last slot in the chain; when it is also taken the photo stays unshown.
        /// </summary>
        private Boolean TryLoad6(Picture item)
        {
            if (!slot6Image.Source.ToString().Contains("default.png")) return false;
            Load6(item);
            return true;
        }

        private void Load6(Picture item)
        {
            slot6Image.Source = new BitmapImage(item.uri);
            slot6RemoveBorder.Visibility = System.Windows.Visibility.Visible;
            slot6ViewBorder.Visibility = System.Windows.Visibility.Visible;
            slot6Label.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Close button: only asks the host to close through DebeCerrar, since every change was
        /// already passed to the product when it happened.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (DebeCerrar != null) DebeCerrar(this, new GenericEventArgs<bool>(true));
        }

        /// <summary>
        /// Toggles the clicked slot's photo in the favorites list. The slot number is read from the
        /// sender's Name at index 4, so a name beginning slot3 gives 3; a Name without a digit
        /// there throws, and the exception is only logged. The event is marked handled so it goes
        /// no further.
        /// </summary>
        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                String name = (sender as FrameworkElement).Name;
                Int32 id = Int32.Parse(name.Substring(4, 1));

                switch (id)
                {
                    // The slot's source is cast to BitmapImage to reach its UriSource, which
                    // AgFavorito compares against the stored favorites.
                    case 1: AgFavorito(((BitmapImage)slot1Image.Source).UriSource); break;
                    case 2: AgFavorito(((BitmapImage)slot2Image.Source).UriSource); break;
                    case 3: AgFavorito(((BitmapImage)slot3Image.Source).UriSource); break;
                    case 4: AgFavorito(((BitmapImage)slot4Image.Source).UriSource); break;
                    case 5: AgFavorito(((BitmapImage)slot5Image.Source).UriSource); break;
                    case 6: AgFavorito(((BitmapImage)slot6Image.Source).UriSource); break;
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }        

        /// <summary>
        /// ItemsSource is set to null first so the combo re-reads the list, because assigning the
        /// same List instance again is not seen as a change and a List raises no change
        /// notifications.
        /// </summary>
        private void CargarFotosFavoritas()
        {
            favoritesCombo.ItemsSource = null;
            favoritesCombo.ItemsSource = Cache.MELIFotosFavoritas;
        }

        /// <summary>
        /// Adds the photo to the shared favorites when no favorite has an equal Uri, otherwise
        /// removes that favorite, so a second click on the same slot undoes the first. The list is
        /// created on first use, OrquestadorMELI is asked to save it after every toggle, and the
        /// combo is rebound to show the change.
        /// </summary>
        private void AgFavorito(Uri imgSource)
        {
            if (Cache.MELIFotosFavoritas == null) Cache.MELIFotosFavoritas = new List<Picture>();
            Picture foto = Cache.MELIFotosFavoritas.Where(f => f.uri == imgSource).FirstOrDefault();
            if (foto == null)
            {
                Cache.MELIFotosFavoritas.Add(new Picture(imgSource));
                Util.ShowInfo("Fotos Favoritas", "Foto guardada como favorita");
            }
            else
            {
                Cache.MELIFotosFavoritas.Remove(foto);
                Util.ShowInfo("Fotos Favoritas", "Foto eliminada de favoritas");
            }
            new OrquestadorMELI().GuardarFotosFavoritas();
            CargarFotosFavoritas();
        }

        /// <summary>
        /// Removes the clicked slot's photo: the product is told to drop the photo named by the
        /// slot's source text, and the slot returns to the placeholder with its borders hidden and
        /// its label shown, which frees it for the next add. The slot number comes from the
        /// sender's Name as in Img_MouseDown.
        /// </summary>
        private void Img_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                String name = (sender as FrameworkElement).Name;
                Int32 id = Int32.Parse(name.Substring(4, 1));
                switch (id)
                {
                    case 1:
                        // The product is told first, while the slot still holds the photo's
                        // source; the placeholder then overwrites it.
                        prodFotos.MELIRemoveFoto(slot1Image.Source.ToString());
                        slot1Image.Source = Wpf.Library.Util.GetImage("default.png");
                        slot1RemoveBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot1ViewBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot1Label.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 2:
                        prodFotos.MELIRemoveFoto(slot2Image.Source.ToString());
                        slot2Image.Source = Wpf.Library.Util.GetImage("default.png");
                        slot2RemoveBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot2ViewBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot2Label.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 3:
                        prodFotos.MELIRemoveFoto(slot3Image.Source.ToString());
                        slot3Image.Source = Wpf.Library.Util.GetImage("default.png");
                        slot3RemoveBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot3ViewBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot3Label.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 4:
                        prodFotos.MELIRemoveFoto(slot4Image.Source.ToString());
                        slot4Image.Source = Wpf.Library.Util.GetImage("default.png");
                        slot4RemoveBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot4ViewBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot4Label.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 5:
                        prodFotos.MELIRemoveFoto(slot5Image.Source.ToString());
                        slot5Image.Source = Wpf.Library.Util.GetImage("default.png");
                        slot5RemoveBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot5ViewBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot5Label.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 6:
                        prodFotos.MELIRemoveFoto(slot6Image.Source.ToString());
                        slot6Image.Source = Wpf.Library.Util.GetImage("default.png");
                        slot6RemoveBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot6ViewBorder.Visibility = System.Windows.Visibility.Hidden;
                        slot6Label.Visibility = System.Windows.Visibility.Visible;
                        break;
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Lets the user pick a JPEG or PNG file and returns its path, or null when the dialog is
        /// cancelled or the file fails a check. 204800 bytes is 200 × 1024, the 200 kB named in the
        /// warning, so a 250 kB file is rejected. A file within the size is read whole and passed
        /// to Picture.IsRGB, and a false result rejects it too.
        /// </summary>
        private String AgImagen()
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "Imágenes JPEG|*.jpg|Imágenes PNG|*.png";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FileInfo fi = new FileInfo(ofd.FileName);
                if (fi.Length > 204800)
                {
                    //Max file length 200 kB
                    Util.ShowWarning("Información", string.Format("Imagen no válida, el tamaño máximo debe ser de {0}kb. Se recomienda 400x300px.", 200));
                    return null;
                }
                else if (!Picture.IsRGB(File.ReadAllBytes(ofd.FileName)))
                {
                    Util.ShowWarning("Información", "La imagen no se encuentra en el formato requerido (24bit RGB). Por favor, modifíquela en algún programa de edición de imágenes antes de cargarla.");
                    return null;
                }
                return ofd.FileName;
            }
            return null;
        }

        /// <summary>
        /// Adds a photo from disk into the clicked slot. A taken slot returns at once without
        /// opening the dialog, and a null path from AgImagen returns before anything changes, so
        /// the product is updated only after the slot has been loaded.
        /// </summary>
        private void Img_MouseDown_2(object sender, MouseButtonEventArgs e)
        {
            try
            {
                String name = (sender as FrameworkElement).Name;
                Int32 id = Int32.Parse(name.Substring(4, 1));

                String source = null;

                switch (id)
                {
                    case 1:
                        if (!slot1Image.Source.ToString().Contains("default.png")) return;

                        source = AgImagen();
                        if (string.IsNullOrEmpty(source)) return;

                        Load1(new Picture(source));
                        break;
                    case 2:
                        if (!slot2Image.Source.ToString().Contains("default.png")) return;

                        source = AgImagen();
                        if (string.IsNullOrEmpty(source)) return;

                        Load2(new Picture(source));
                        break;
                    case 3:
                        if (!slot3Image.Source.ToString().Contains("default.png")) return;

                        source = AgImagen();
                        if (string.IsNullOrEmpty(source)) return;

                        Load3(new Picture(source));
                        break;
                    case 4:
                        if (!slot4Image.Source.ToString().Contains("default.png")) return;

                        source = AgImagen();
                        if (string.IsNullOrEmpty(source)) return;

                        Load4(new Picture(source));
                        break;
                    case 5:
                        if (!slot5Image.Source.ToString().Contains("default.png")) return;

                        source = AgImagen();
                        if (string.IsNullOrEmpty(source)) return;

                        Load5(new Picture(source));
                        break;
                    case 6:
                        if (!slot6Image.Source.ToString().Contains("default.png")) return;

                        source = AgImagen();
                        if (string.IsNullOrEmpty(source)) return;

                        Load6(new Picture(source));
                        break;
                }

                // Reached after one of the cases has loaded the slot; the product receives its own
                // Picture built from the same path.
                prodFotos.MELIAddFoto(new Picture(source));
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Button route for adding the favorite selected in the combo; errors are logged, not
        /// shown.
        /// </summary>
        private void btCargaFotosFavoritas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AgregarFotoFav();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }

        /// <summary>
        /// Puts the favorite selected in the combo into the first empty slot and adds it to the
        /// product; with all six slots taken it warns and adds nothing. A null selection returns at
        /// once.
        /// </summary>
        private void AgregarFotoFav()
        {
            Picture sel = favoritesCombo.SelectedValue as Picture;
            if (sel == null) return;

            if (slot1Image.Source.ToString().Contains("default.png"))
            {
                Load1(sel);
                prodFotos.MELIAddFoto(sel);
            }
            else if (slot2Image.Source.ToString().Contains("default.png"))
            {
                Load2(sel);
                prodFotos.MELIAddFoto(sel);
            }
            else if (slot3Image.Source.ToString().Contains("default.png"))
            {
                Load3(sel);
                prodFotos.MELIAddFoto(sel);
            }
            else if (slot4Image.Source.ToString().Contains("default.png"))
            {
                Load4(sel);
                prodFotos.MELIAddFoto(sel);
            }
            else if (slot5Image.Source.ToString().Contains("default.png"))
            {
                Load5(sel);
                prodFotos.MELIAddFoto(sel);
            }
            else if (slot6Image.Source.ToString().Contains("default.png"))
            {
                Load6(sel);
                prodFotos.MELIAddFoto(sel);
            }
            else
            {
                Util.ShowWarning("Fotos", "No se pueden cargar más de 6 fotos");
            }

            // Clearing the selection lets the same favorite be chosen again; it also raises
            // Fotos_SelectionChanged, whose call finds no selection and returns.
            favoritesCombo.SelectedIndex = -1;
        }

        /// <summary>
        /// Adds a favorite as soon as one is chosen in the combo, the same work as
        /// btCargaFotosFavoritas_Click.
        /// </summary>
        private void Fotos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                AgregarFotoFav();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }
    }
}
