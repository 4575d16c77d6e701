using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using BaseLibrary;
using BaseLibrary.MELI;
using ElleVex.Modelo;
using Wpf.Library;

namespace PuntoDeVenta
{
    /// <summary>
    /// MELICategorias
    /// </summary>
    public sealed partial class MELICategorias : UserControl, IPopupChild, IPopupChildClose
    {
        private EventHandler<GenericEventArgs<Category>> categorySelected;
        private Category selectedCategory;
        private Button selectButton;
        private Button favoriteButton;
        private int auxValue;
        private Dictionary<int, ListBox> childLists = new Dictionary<int, ListBox>();
        private Dictionary<int, string> selectedIds = new Dictionary<int, string>();

        public MELICategorias(int aux)
        {
            InitializeComponent();
            auxValue = aux;
            Loaded += OnLoaded;
        }

        public event EventHandler<GenericEventArgs<bool>> DebeCerrar;

        public void AddCategorySelectedHandler(EventHandler<GenericEventArgs<Category>> handler)
        {
            categorySelected += handler;
        }

        public void RemoveCategorySelectedHandler(EventHandler<GenericEventArgs<Category>> handler)
        {
            categorySelected -= handler;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadRootCategories();
            selectButton = CreateSelectButton();
            favoriteButton = CreateFavoriteButton();
            LoadFavorites();
        }

        private void LoadFavorites()
        {
            CategoryComboBox.ItemsSource = null;
            CategoryComboBox.ItemsSource = Cache.MELICategoriasFavoritas;
        }

        private void LoadRootCategories()
        {
            try
            {
                Util.Wait();
                RootCategoryList.ItemsSource = Category.GetSiteCategories(Cache.MELIUser.site_id);
                Util.StopWait();
            }
            catch (Exception ex)
            {
                Util.StopWait();
                Util.HandleException(ex);
            }
        }

        private ListBox CreateCategoryListBox(int level)
        {
            ListBox listBox = new ListBox { Name = string.Format(global::StringTable.Lookup(-210870463), level) };
            listBox.SelectionChanged += CategoryList_SelectionChanged;
            listBox.DisplayMemberPath = global::StringTable.Lookup(-210870437);
            listBox.SelectedValuePath = global::StringTable.Lookup(-210876345);
            listBox.MaxHeight = 200;
            listBox.Height = 200;
            listBox.Width = 250;
            listBox.Margin = new Thickness(5);
            return listBox;
        }

        private void CategoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListBox listBox = sender as ListBox;
                Category category = listBox.SelectedItem as Category;
                if (category == null)
                {
                    return;
                }
                int level = listBox == RootCategoryList ? 1 : int.Parse(listBox.Name.Substring(16, 1)) + 1;
                if (childLists.ContainsKey(level))
                {
                    RemoveListsFrom(level);
                }
                LoadChildren(category, level);
                CategoryScroller.ScrollToRightEnd();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
                Util.StopWait();
            }
        }

        private void LoadChildren(Category category, int level)
        {
            Util.Wait();
            ColumnsPanel.Children.Remove(selectButton);
            ColumnsPanel.Children.Remove(favoriteButton);
            Category loaded = Category.GetCategoryWithChildren(category.id);
            if (loaded.children_categories != null && loaded.children_categories.Count > 0)
            {
                ListBox listBox = CreateCategoryListBox(level);
                listBox.ItemsSource = loaded.children_categories;
                ColumnsPanel.Children.Add(listBox);
                selectedIds[level - 1] = category.id;
                childLists.Add(level, listBox);
            }
            else
            {
                selectedCategory = loaded;
                selectedCategory.aux = auxValue;
                ColumnsPanel.Children.Add(selectButton);
                ColumnsPanel.Children.Add(favoriteButton);
            }
            Util.StopWait();
        }

        private void RemoveListsFrom(int level)
        {
            for (int current = level; childLists.ContainsKey(current); current++)
            {
                ListBox listBox = childLists[current];
                listBox.ItemsSource = null;
                ColumnsPanel.Children.Remove(listBox);
                childLists.Remove(current);
            }
            ColumnsPanel.Children.Remove(selectButton);
            ColumnsPanel.Children.Remove(favoriteButton);
        }

        private Button CreateSelectButton()
        {
            Button button = new Button
            {
                Content = global::StringTable.Lookup(-210870426),
                VerticalAlignment = VerticalAlignment.Center
            };
            button.Click += SelectButton_Click;
            return button;
        }

        private Button CreateFavoriteButton()
        {
            WrapPanel content = new WrapPanel();
            content.Children.Add(new Rectangle
            {
                Height = 18,
                Width = 18,
                Margin = new Thickness(3),
                Fill = new ImageBrush
                {
                    ImageSource = Util.GetImage(global::StringTable.Lookup(-210870410)),
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Viewbox = new Rect(0, 197, 18, 18)
                }
            });
            content.Children.Add(new TextBlock
            {
                Text = global::StringTable.Lookup(-210870388),
                VerticalAlignment = VerticalAlignment.Center
            });
            Button button = new Button { Content = content, VerticalAlignment = VerticalAlignment.Center };
            button.Click += FavoriteButton_Click;
            return button;
        }

        private void FavoriteButton_Click(object sender, RoutedEventArgs e)
        {
            Category favorite = Cache.MELICategoriasFavoritas
                .Where(category => category.id == selectedCategory.id)
                .FirstOrDefault();
            if (favorite == null)
            {
                Cache.MELICategoriasFavoritas.Add(selectedCategory);
                Util.ShowInfo(global::StringTable.Lookup(-210870373), global::StringTable.Lookup(-210870357));
            }
            else
            {
                Cache.MELICategoriasFavoritas.Remove(favorite);
                Util.ShowInfo(global::StringTable.Lookup(-210870373), global::StringTable.Lookup(-210870309));
            }
            new OrquestadorMELI().GuardarCategoriasFavoritas();
            ConfirmSelection();
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            ConfirmSelection();
        }

        private void ConfirmSelection()
        {
            selectedCategory.aux = auxValue;
            if (selectedCategory.attributes == null || selectedCategory.attributes.Count == 0)
            {
                selectedCategory.LoadAttributes();
            }
            if (selectedCategory.attributes
                .Where(attribute => attribute.tags.required
                    && attribute.tags.allow_variations
                    && attribute.type != global::StringTable.Lookup(-210870486)
                    && attribute.type != global::StringTable.Lookup(-210870475))
                .Any())
            {
                Util.ShowWarning(global::StringTable.Lookup(-210788370), global::StringTable.Lookup(-210872305));
                return;
            }
            if (categorySelected != null && selectedCategory != null)
            {
                categorySelected(this, new GenericEventArgs<Category>(selectedCategory));
            }
            if (DebeCerrar != null)
            {
                DebeCerrar(this, new GenericEventArgs<bool>(true));
            }
        }

        private void CategoryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (CategoryComboBox.SelectedItem == null)
                {
                    if (CategoryComboBox.Items.Count == 0)
                    {
                        Util.ShowWarning(global::StringTable.Lookup(-210788370), global::StringTable.Lookup(-210872258));
                    }
                    else
                    {
                        Util.ShowWarning(global::StringTable.Lookup(-210788370), global::StringTable.Lookup(-210872213));
                    }
                    return;
                }
                selectedCategory = CategoryComboBox.SelectedItem as Category;
                ConfirmSelection();
            }
            catch (Exception ex)
            {
                BaseUtil.LogException(ex);
            }
        }
    }
}
