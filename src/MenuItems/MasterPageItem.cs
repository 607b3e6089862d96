/*
 * Holds one entry of a menu: its numeric ID, title, icon name, a target Type and an optional
 * argument array. MenuImg turns ItemID into an image file name through a fixed table of IDs, large
 * ones such as 848 or 2060 and small ones from 1 to 8, with empty_item.png for anything else. The
 * getter computes that name afresh on every read, while the setter throws away the assigned value
 * and writes the same derived name into _menuimg, so the two chains must list the same IDs.
 */
using System;

namespace CalmeTo.MenuItems
{
    public class MasterPageItem
    {
        /// <summary>
        /// The only input MenuImg uses; its default of 0 matches no entry and gives empty_item.png.
        /// </summary>
        public long ItemID { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
        /// <summary>
        /// Starts as null rather than an empty array when no arguments are supplied.
        /// </summary>
        public object[] args { get; set; } = null;
        /// <summary>
        /// Written only by the MenuImg setter; the MenuImg getter does not read it.
        /// </summary>
        public string _menuimg { get; set; }

        public string MenuImg
        {

            // Tests ItemID against each listed ID in turn and returns at the first equal one; for
            // ItemID 861 it returns BEVERAGE_milk.png without checking the later IDs.
            get
            {
                // Convert.ToInt64 on a long returns the same value, so each test is a plain
                // equality check on ItemID.
                if (Convert.ToInt64(ItemID) == 848)
                {
                    return "grocery.png";
                }
                else if (Convert.ToInt64(ItemID) == 855)
                {
                    return "baby.png";
                }
                else if (Convert.ToInt64(ItemID) == 858)
                {
                    return "snacks.png";
                }
                else if (Convert.ToInt64(ItemID) == 861)
                {
                    return "BEVERAGE_milk.png";
                }
                else if (Convert.ToInt64(ItemID) == 864)
                {
                    return "toiletries.png";
                }
                else if (Convert.ToInt64(ItemID) == 871)
                {
                    return "cleaning_item.png";
                }
                else if (Convert.ToInt64(ItemID) == 883)
                {
                    return "APPLIANCE_lamp.png";
                }
                else if (Convert.ToInt64(ItemID) == 889)
                {
                    return "food.png";
                }
                else if (Convert.ToInt64(ItemID) == 894)
                {
                    return "stationery.png";
                }
                else if (Convert.ToInt64(ItemID) == 902)
                {
                    return "household.png";
                }
                else if (Convert.ToInt64(ItemID) == 983)
                {
                    return "SPICES_seasoning.png";
                }
                else if (Convert.ToInt64(ItemID) == 1011)
                {
                    return "cooking_oil.png";
                }
                else if (Convert.ToInt64(ItemID) == 1173)
                {
                    return "life_styles.png";
                }
                else if (Convert.ToInt64(ItemID) == 1228)
                {
                    return "meat_1.png";
                }
                else if (Convert.ToInt64(ItemID) == 1231)
                {
                    return "Produce_diet.png";
                }
                else if (Convert.ToInt64(ItemID) == 1246)
                {
                    return "fish.png";
                }
                else if (Convert.ToInt64(ItemID) == 1555) //Frozen Food Top Item
                {
                    return "FROZEN_FOOD_yoghurt.png";
                }
                else if (Convert.ToInt64(ItemID) == 1618) //Bakery Toast)Top Item
                {
                    return "bakery.png";
                }
                else if (Convert.ToInt64(ItemID) == 1711) //Pet Food Top Item
                {
                    return "pet_food.png";
                }
                else if (Convert.ToInt64(ItemID) == 1937) //Toys Top Item
                {
                    return "toys.png";
                }
                else if (Convert.ToInt64(ItemID) == 1989) //Discount Top Item
                {
                    return "discount_1.png";
                }
                else if (Convert.ToInt64(ItemID) == 2017) //Food Basket Top Item
                {
                    return "Food_Basket.png";
                }
                else if (Convert.ToInt64(ItemID) == 2028) //Garements Top Item
                {
                    return "garments.png";
                }
                else if (Convert.ToInt64(ItemID) == 2031)
                {
                    return "spots_item.png";
                }
                else if (Convert.ToInt64(ItemID) == 2060) //Gift Item Top Item
                {
                    return "gift_item.png";
                }
                // Static Page
                else if (Convert.ToInt64(ItemID) == 8)
                {
                    return "contact_us.png";
                }
                else if (Convert.ToInt64(ItemID) == 7)
                {
                    return "aboutus2.png";
                }
                else if (Convert.ToInt64(ItemID) == 6)
                {
                    return "Privacypolicy.png";
                }
                else if (Convert.ToInt64(ItemID) == 5)
                {
                    return "refundpolicy.png";
                }
                else if (Convert.ToInt64(ItemID) == 4)
                {
                    return "termsandconditions.png";
                }
                else if (Convert.ToInt64(ItemID) == 3)
                {
                    return "deliverylocation.png";
                }
                else if (Convert.ToInt64(ItemID) == 2)
                {
                    return "wishlist.png";
                }
                else if (Convert.ToInt64(ItemID) == 1)
                {
                    // Last test before the fallback: any ItemID not listed, such as 0 on a new
                    // item or 849, returns empty_item.png.
                    return "Popular.png";
                }

                // Normal Item

                return "empty_item.png";
            }

            // Ignores the assigned value and stores the name derived from the current ItemID in
            // _menuimg, so the result depends on when it runs; assigning MenuImg while ItemID is
            // still 0 stores empty_item.png even if ItemID is later set to 848.
            set
            {

                // Same ID-to-file table as the getter; adding an icon to only one chain would make
                // the getter and _menuimg give different names for that ID.
                if (Convert.ToInt64(ItemID) == 848)
                {
                    _menuimg = "grocery.png";
                }
                else if (Convert.ToInt64(ItemID) == 855)
                {
                    _menuimg = "baby.png";
                }
                else if (Convert.ToInt64(ItemID) == 858)
                {
                    _menuimg = "snacks.png";
                }
                else if (Convert.ToInt64(ItemID) == 861)
                {
                    _menuimg = "BEVERAGE_milk.png";
                }
                else if (Convert.ToInt64(ItemID) == 864)
                {
                    _menuimg = "toiletries.png";
                }
                else if (Convert.ToInt64(ItemID) == 871)
                {
                    _menuimg = "cleaning_item.png";
                }
                else if (Convert.ToInt64(ItemID) == 883)
                {
                    _menuimg = "APPLIANCE_lamp.png";
                }
                else if (Convert.ToInt64(ItemID) == 889)
                {
                    _menuimg = "food.png";
                }
                else if (Convert.ToInt64(ItemID) == 894)
                {
                    _menuimg = "stationery.png";
                }
                else if (Convert.ToInt64(ItemID) == 902)
                {
                    _menuimg = "household.png";
                }
                else if (Convert.ToInt64(ItemID) == 983)
                {
                    _menuimg = "SPICES_seasoning.png";
                }
                else if (Convert.ToInt64(ItemID) == 1011)
                {
                    _menuimg = "cooking_oil.png";
                }
                else if (Convert.ToInt64(ItemID) == 1173)
                {
                    _menuimg = "life_styles.png";
                }
                else if (Convert.ToInt64(ItemID) == 1228)
                {
                    _menuimg = "meat_1.png";
                }
                else if (Convert.ToInt64(ItemID) == 1231)
                {
                    _menuimg = "Produce_diet.png";
                }
                else if (Convert.ToInt64(ItemID) == 1246)
                {
                    _menuimg = "fish.png";
                }
                else if (Convert.ToInt64(ItemID) == 1555) //Frozen Food Top Item
                {
                    _menuimg = "FROZEN_FOOD_yoghurt.png";
                }
                else if (Convert.ToInt64(ItemID) == 1618) //Bakery Toast)Top Item
                {
                    _menuimg = "bakery.png";
                }
                else if (Convert.ToInt64(ItemID) == 1711) //Pet Food Top Item
                {
                    _menuimg = "pet_food.png";
                }
                else if (Convert.ToInt64(ItemID) == 1937) //Toys Top Item
                {
                    _menuimg = "toys.png";
                }
                else if (Convert.ToInt64(ItemID) == 1989) //Discount Top Item
                {
                    _menuimg = "discount_1.png";
                }
                else if (Convert.ToInt64(ItemID) == 2017) //Food Basket Top Item
                {
                    _menuimg = "Food_Basket.png";
                }
                else if (Convert.ToInt64(ItemID) == 2028) //Garements Top Item
                {
                    _menuimg = "garments.png";
                }
                else if (Convert.ToInt64(ItemID) == 2031)
                {
                    _menuimg = "spots_item.png";
                }
                else if (Convert.ToInt64(ItemID) == 2060) //Gift Item Top Item
                {
                    _menuimg = "gift_item.png";
                }
                // Static Page
                else if (Convert.ToInt64(ItemID) == 8)
                {
                    // The static page IDs 1 to 8 map to the same files here as in the getter, so
                    // _menuimg matches what MenuImg returns for them.
                    _menuimg = "contact_us.png";
                }
                else if (Convert.ToInt64(ItemID) == 7)
                {
                    _menuimg = "aboutus2.png";
                }
                else if (Convert.ToInt64(ItemID) == 6)
                {
                    _menuimg = "Privacypolicy.png";
                }
                else if (Convert.ToInt64(ItemID) == 5)
                {
                    _menuimg = "refundpolicy.png";
                }
                else if (Convert.ToInt64(ItemID) == 4)
                {
                    _menuimg = "termsandconditions.png";
                }
                else if (Convert.ToInt64(ItemID) == 3)
                {
                    _menuimg = "deliverylocation.png";
                }
                else if (Convert.ToInt64(ItemID) == 2)
                {
                    _menuimg = "wishlist.png";
                }
                else if (Convert.ToInt64(ItemID) == 1)
                {
                    // IDs not matched by any test reach the final else, which stores the same
                    // fallback the getter returns.
                    _menuimg = "Popular.png";
                }
                else
                {
                    // Normal Item

                    _menuimg = "empty_item.png";
                }
            }
        }




    }
}
