using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.CloudView;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using CloudObject.Model;
using ToolHelper.Common;

namespace AnyTrans_for_Cloud.View.CustomControl
{
    /// <summary>
    /// Search box of the top bar: searches the chosen drives by name, type and time and shows the results on the right
    /// </summary>
    public partial class SearchControl : UserControl
    {
        /// <summary>
        /// Kept so that a new search can stop the one still running.
        /// </summary>
        private SearchResultViewModel searchViewModel;

        /// <summary>
        /// The list the results are shown in
        /// </summary>
        public CloudDetailControl _searchDataControl;

        public SearchControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ResetCloudCheckState();
        }

        /// <summary>
        /// Lists the account's drives (iCloud has no search) and checks them all
        /// </summary>
        public void ResetCloudCheckState()
        {
            LeftMenuControlViewModel menuViewModel = ProgramCaches.getInstence().MenuControlVM;
            // When the menu view model is not cached yet, the list is empty and SelectAll checks
            // nothing.
            cloudList.ItemsSource = menuViewModel?.MyCloudList.Where(c => c.CloudType != CloudEnum.iCloud).ToList();
            cloudList.SelectAll();
        }

        private void searchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Search_Click(null, null);
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            string keyword = searchBox.Text.Trim();
            // the account's drives as they are now; a drive the user unchecked stays unchecked
            List<string> uncheckedIds = cloudList.Items.OfType<MenuCloudDataMode>().Where(c => !cloudList.SelectedItems.Contains(c)).Select(c => c.CloudGuid).ToList();
            // Rebuilding drops drives removed since the last load and adds new drives checked. The
            // loop then unchecks the ones the user had unchecked, matched by CloudGuid rather than
            // by reference.
            ResetCloudCheckState();
            foreach (MenuCloudDataMode cloud in cloudList.Items.OfType<MenuCloudDataMode>().Where(c => uncheckedIds.Contains(c.CloudGuid)).ToList())
            {
                cloudList.SelectedItems.Remove(cloud);
            }
            List<MenuCloudDataMode> clouds = cloudList.SelectedItems.OfType<MenuCloudDataMode>().ToList();
            MainCloudViewModel mainViewModel = ProgramCaches.getInstence().MainCloudViewModel;
            // With an empty keyword or no drive checked, nothing is searched and the current page
            // stays.
            if (string.IsNullOrEmpty(keyword) || clouds.Count == 0 || mainViewModel == null)
            {
                return;
            }
            // Each ComboBoxItem's Tag must be an enum member name. With no selection or a bad tag,
            // this line throws.
            SearchTypeEnum searchType = (SearchTypeEnum)Enum.Parse(typeof(SearchTypeEnum), (string)((ComboBoxItem)typeBox.SelectedItem).Tag);
            SearchTimeEnum searchTime = (SearchTimeEnum)Enum.Parse(typeof(SearchTimeEnum), (string)((ComboBoxItem)timeBox.SelectedItem).Tag);
            SearchCloudModel searchCloud = new SearchCloudModel
            {
                SearchClouds = clouds.Select(c => new SearchCloudDrive { CloudId = c.CloudGuid, SearchText = keyword, SearchType = searchType, SearchTime = searchTime, Limit = 100 }).ToList()
            };
            // The previous search is stopped before a new view model and page replace it.
            searchViewModel?.StopSearchData();
            searchViewModel = new SearchResultViewModel { SearchControlView = this };
            _searchDataControl = new CloudDetailControl { DataContext = searchViewModel };
            mainViewModel.CloudDisplayName = LanguageResManager.GetResourceValue("Menu_SearchData_Tips");
            mainViewModel.RightControl = _searchDataControl;
            _searchDataControl.AnimationSearchOperation(true);
            searchViewModel.SearchCloudData(searchCloud);
        }
    }
}
