/*
 * Keeps ProductsList in step with a search filter. Each set of Filter, and the search command,
 * starts a request for the first 10 matching products through DataServiceAPI; a blank filter asks
 * for the "UN" term instead. Requests are not serialized, so a result is applied only if the
 * filter still matches the one it was fetched for.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Windows.Input;
using CalmeTo.Helpers;
using CalmeTo.Models;
using Plugin.Connectivity;
using Xamarin.Forms;
using CalmeTo.CustomControls;
using CalmeTo.Services;

namespace CalmeTo.ViewModels
{
    public class SearchViewModel : System.ComponentModel.INotifyPropertyChanged
    {

        private const int PageSize = 10;
        bool _isBusy;

        List<Products> productsList = new List<Products>();
        public List<Products> ProductsList
        {
            get
            {
                return productsList;
            }
            set
            {
                productsList = value;
                OnPropertyChanged(nameof(ProductsList));
            }
        }

        string _filter;
        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
                // Starts the search without awaiting it and raises no change for Filter itself;
                // the list changes later, when the result arrives.
                GetSearchItem();
            }
        }

        public ICommand SearchCommand => new Xamarin.Forms.Command(async () => await GetSearchItem());

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        private readonly DataServiceAPI _dataServiceAPI = new DataServiceAPI();

        public SearchViewModel()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            // _filter is still null here, so this first search takes the blank-filter branch;
            // IsBusy is set false again before the search answers, because it is not awaited.
            GetSearchItem();
            IsBusy = false;
        }

        public async Task GetSearchItem()
        {
            if (!string.IsNullOrWhiteSpace(_filter))
            {
                var filter = _filter;
                var datafetch = await _dataServiceAPI.GetSearchItemAsync(filter, 1, PageSize, false);
                // Results replace the list through its setter, which raises the change, unless the
                // filter changed while they were fetched.
                if (filter == _filter) ProductsList = datafetch;
            }
            else
            {
                var datafetch = await _dataServiceAPI.GetSearchItemAsync("UN", 1, PageSize, false);
                // Results for the blank-filter term are kept only if the filter is still blank
                // when they arrive.
                if (string.IsNullOrWhiteSpace(_filter)) ProductsList = datafetch;

            }



        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string name = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

    }
}
