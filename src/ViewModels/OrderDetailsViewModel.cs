/*
 * Loads one order's header and line items for a detail page. The MyOrders constructor sets IsBusy
 * and starts GrabData with the order's entity_id. GrabData copies the increment id, creation time,
 * grand total and status into strings and replaces Items with a new collection built from the
 * response. A failure is shown as a short alert through IMessage, and IsBusy is cleared in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CalmeTo.CustomControls;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Forms;

namespace CalmeTo.ViewModels
{
    public  class OrderDetailsViewModel : INotifyPropertyChanged
    {
        private const int PageSize = 10;
        private readonly DataServiceAPI _dataServiceAPI = new DataServiceAPI();
        /// <summary>
        /// Starts as an empty collection, so bindings have a list before GrabData answers.
        /// </summary>
        private ObservableCollection<OrderItem> _items = new ObservableCollection<OrderItem>();
        public ObservableCollection<OrderItem> Items
        {
            get
            {
                return _items;
            }
            set
            {
                // Notifies bindings only when a different instance is assigned.
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged(nameof(Items));
                }
            }
        }
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        private string _orderID;
        public string OrderID
        {
            get { return _orderID; }
            set
            {
                _orderID = value;
                OnPropertyChanged("OrderID");
            }
        }
        private string _orderStatus;
        public string OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                _orderStatus = value;
                OnPropertyChanged("OrderStatus");
            }
        }

        private string _orderDate;
        public string OrderDate
        {
            get { return _orderDate; }
            set
            {
                _orderDate = value;
                OnPropertyChanged("OrderDate");
            }
        }

        private string _orderAmount;
        public string OrderAmount
        {
            get { return _orderAmount; }
            set
            {
                _orderAmount = value;
                OnPropertyChanged("OrderAmount");
            }
        }

        /// <summary>
        /// Leaves every field at its default, with IsBusy false and no request made.
        /// </summary>
        public OrderDetailsViewModel()
        {
        }

        public OrderDetailsViewModel(MyOrders myOrders) {

            IsBusy = true;
            var Orderid = myOrders.entity_id.ToString();
            // GrabData is not awaited: it clears IsBusy once the order has come or failed.
            GrabData(Orderid);

        }
        /// <summary>
        /// Each call replaces Items as a whole. A null Status or other missing part of the response
        /// throws, which leads to the alert and leaves the earlier values in place.
        /// </summary>
        public async System.Threading.Tasks.Task GrabData(string myorderid)
        { 
            try
            {
                var result = await _dataServiceAPI.GetCustomersOrderDetailsAsync(myorderid);

                OrderID = result.IncrementId;
                OrderDate = result.CreatedAt.ToString();
                OrderAmount = result.GrandTotal.ToString();
                OrderStatus = result.Status.ToString();
                List<OrderItem> ITempItmes = new List<OrderItem>();
                ITempItmes = result.Items;
                // A new ObservableCollection goes through the Items setter, which raises
                // PropertyChanged so the list rebinds.
                Items = new ObservableCollection<OrderItem>(ITempItmes);
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().ShortAlert("Error:" + ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
