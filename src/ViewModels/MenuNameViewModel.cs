/*
 * Builds the side-menu entries: a fixed "Popular" entry that opens LandingPage, followed by one
 * entry for each category whose parent_id is 2. The categories are fetched synchronously from
 * GetCategoryJSON while the object is being constructed. Choosing an entry replaces the
 * master-detail page's detail page and closes the menu.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CalmeTo.Models;
using CalmeTo.MenuItems;
using CalmeTo.Services;
using CalmeTo.Views;
using Xamarin.Forms;

namespace CalmeTo.ViewModels
{
    public class MenuNameViewModel : INotifyPropertyChanged
    {
        ObservableCollection<MasterPageItem> menulist;
        public List<ChildrenData> tempdata;
        MasterPageItem _menuSelectedItem;
        /// <summary>
        /// Setting the selection replaces the detail page with a new instance of the item's
        /// TargetType, built from its args (a category's name and id), and closes the menu. The
        /// setter assumes MainPage is a MasterDetailPage.
        /// </summary>
        public MasterPageItem MenuSelectedItem
        {
            get { return _menuSelectedItem; }
            set
            {
                _menuSelectedItem = value;
                (Application.Current.MainPage as MasterDetailPage).Detail = new NavigationPage((Page)Activator.CreateInstance(_menuSelectedItem.TargetType, _menuSelectedItem.args));
                (Application.Current.MainPage as MasterDetailPage).IsPresented = false;
            }
        }
        public MenuNameViewModel()
        {
            menulist = new ObservableCollection<MasterPageItem>();
            populateMenuList();
        }

        DataServiceAPI _apiCategory = new DataServiceAPI();

        void populateMenuList()
        {
            // Blocks the constructor until the category JSON arrives. A failed request surfaces
            // here as an AggregateException from Result.
            tempdata = Task.Run
                 (() => _apiCategory.GetCategoryJSON()).Result; 

                menulist.Add(
                    new MasterPageItem
                    {
                        Title = "Popular",
                        Icon = "Popular.png",
                        TargetType = typeof(LandingPage)
                    }
               );
           
            // When tempdata is null, the list holds only the "Popular" entry.
            if (tempdata != null)  
            foreach(var x in  (tempdata.Where(x => x.parent_id ==2)).ToList())
               { 
                    // Activator.CreateInstance matches the args to a constructor, so the target
                    // page must accept the category name and the id text as two strings.
                    menulist.Add(
          new MasterPageItem
            {
                ItemID = x.id,
                Title = x.name,
                Icon = "todo16.png",
                TargetType = getpage(x.children),
                args = new object[] { x.name, x.id.ToString() }
            });
            Console.WriteLine(x.children);
                }
        }
        public async Task GrabMenuName()
        { 
        }

        /// <summary>
        /// Returns SearchPage when children is null, and CategoryPage for any other value, even an
        /// empty string.
        /// </summary>
        public static Type getpage(string children)
        {
            var GetPage = typeof(LandingPage);

            if (children == null)
            { 
                GetPage = typeof(SearchPage);
                }else
                { 
                GetPage = typeof(CategoryPage);
            }
            return GetPage;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
