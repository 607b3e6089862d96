/*
 * Lists the signed-in customer's orders page by page. The constructor sets IsBusy, builds an
 * InfiniteScrollCollection whose OnLoadMore fetches later pages, and starts DownloadDataAsync for
 * page 1. Both paths read the email from Application.Current.Properties["UserEmail"] and add
 * MyOrders copies with button_visible false for canceled orders. Both also report failures as a
 * short alert through IMessage and clear IsBusy in finally.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using CalmeTo.CustomControls;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace CalmeTo.ViewModels
{
    public class MyOrderViewModel : INotifyPropertyChanged
    {
        private const int PageSize = 10;

        private readonly DataServiceAPI _dataServiceAPI = new DataServiceAPI();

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

        private bool _isNotFound;
        public bool IsNotFound
        {
            get { return _isNotFound; }
            set
            {
                _isNotFound = value;
                OnPropertyChanged("IsNotFound");
            }
        }

        public InfiniteScrollCollection<MyOrders> Items { get; }
        /// <summary>
        /// Stays empty until a "UserEmail" property is found; an empty value is still sent with the
        /// request.
        /// </summary>
        public string cusEmail = "";

        public Command PlusBtn { get; }
        public Command MinusBnt { get; }

        private readonly LoginDatabase _loginDatabase = new LoginDatabase();
        public MyOrderViewModel()
        {
            // Set before the first request so the page shows it as busy from the start;
            // DownloadDataAsync clears it.
            IsBusy = true;
            IsNotFound = false; 
            Items = new InfiniteScrollCollection<MyOrders>
            {
                OnLoadMore = async () =>
                {
                    IsBusy = true;
                    try
                    {
                        if (Application.Current.Properties.ContainsKey("UserEmail"))
                        {
                            cusEmail = Application.Current.Properties["UserEmail"].ToString();
                        }
                        int page;
                        // The page after the ones already shown (pages start at 1): 10 shown gives 2.
                        if (Items.Count > PageSize)
                        {
                            // For example, 20 orders already shown gives 20 / 10 + 1 = page 3.
                            page = (Items.Count / PageSize) + 1;
                        }
                        else
                        {
                            page = (Items.Count / PageSize) + 1;
                        }
                        // Always requests the same customer email and page size as
                        // DownloadDataAsync, so pages line up.
                        var items = await _dataServiceAPI.GetCustomersOrderAsync(cusEmail, page, PageSize);
                        // An empty page sets IsNotFound only when no order is listed.
                        if (items.Count == 0)
                        {
                            IsNotFound = Items.Count == 0;
                        }
                        else
                        {
                            foreach (var myOrders in items)
                            {
                                bool btnvisible = true;

                                // Only the exact lowercase status "canceled" hides the button.
                                if (myOrders.status == "canceled")
                                {
                                    btnvisible = false;
                                }

                                Items.Add(new MyOrders
                                {
                                    base_currency_code = myOrders.base_currency_code,
                                    base_grand_total = myOrders.base_grand_total,
                                    base_subtotal = myOrders.base_subtotal,
                                    base_total_due = myOrders.base_total_due,
                                    button_visible = btnvisible,
                                    created_at = myOrders.created_at,
                                    customer_email = myOrders.customer_email,
                                    customer_firstname = myOrders.customer_firstname,
                                    customer_lastname = myOrders.customer_lastname,
                                    entity_id = myOrders.entity_id,
                                    grand_total = myOrders.grand_total,
                                    increment_id = myOrders.increment_id,
                                    shipping_description = myOrders.shipping_description,
                                    state = myOrders.state,
                                    status = myOrders.status,
                                    updated_at = myOrders.updated_at
                                });


                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error text is shown to the user, and the items already in the list
                        // are kept.
                        DependencyService.Get<IMessage>().ShortAlert("Error:" + ex.Message);
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                    // The rows are added above; the collection appends what is returned.
                    return new MyOrders[0];
                },
                // Only a full last page can have more after it.
                OnCanLoadMore = () => Items.Count % PageSize == 0
            };

            // Not awaited: DownloadDataAsync clears IsBusy once the first page has come or failed.
            DownloadDataAsync();

        }

        /// <summary>
        /// Adds page 1 to Items. It clears IsNotFound first and sets it again when that page comes
        /// back empty.
        /// </summary>
        private async Task DownloadDataAsync()
        {
            try
            {
                IsNotFound = false;
                if (Application.Current.Properties.ContainsKey("UserEmail"))
                {
                    cusEmail = Application.Current.Properties["UserEmail"].ToString();
                }
                // A missing "UserEmail" leaves cusEmail as it was before, which is empty on first
                // use.
                var items = await _dataServiceAPI.GetCustomersOrderAsync(cusEmail, 1, PageSize);
                if (items.Count == 0)
                {
                    IsNotFound = true;
                }
                else
                {
                    foreach (var myOrders in items)
                    {
                        bool btnvisible = true;

                        if (myOrders.status == "canceled")
                        {
                            btnvisible = false;
                        }
                        Items.Add(new MyOrders
                        {
                            base_currency_code = myOrders.base_currency_code,
                            base_grand_total = myOrders.base_grand_total,
                            base_subtotal = myOrders.base_subtotal,
                            base_total_due = myOrders.base_total_due,
                            button_visible = btnvisible,
                            created_at = myOrders.created_at,
                            customer_email = myOrders.customer_email,
                            customer_firstname = myOrders.customer_firstname,
                            customer_lastname = myOrders.customer_lastname,
                            entity_id = myOrders.entity_id,
                            grand_total = myOrders.grand_total,
                            increment_id = myOrders.increment_id,
                            shipping_description = myOrders.shipping_description,
                            state = myOrders.state,
                            status = myOrders.status, 
                            updated_at = myOrders.updated_at
                        });
                    }
                }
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
        /// <summary>
        /// Uses the null-conditional invoke, so raising an event with no subscribers does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
