/*
 * Holds the user's fuel-site filter choices as bindable flags plus a list of selectable products.
 * Equality and hashing look only at the HGV, LCV and 24-hour flags and the set of selected
 * products, so filters that differ only in flags such as ATM or Shop count as equal. ToString
 * gives the whole filter as JSON. ClearProducts only raises the Clear flag for whatever observes
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvanex.Mobile.Models.FuelSites;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace Garvanex.Mobile.ViewModels.Shared
{
    public class FuelSiteFilter : BindableBase, IEquatable<FuelSiteFilter>
    {
        private bool atm;
        private bool autoWash;
        private bool carFriendly;
        private bool hgvFriedly;
        private bool hotDrinks;
        private bool hotFood;
        private bool jetWash;
        private bool lcvFriendly;
        private bool lPG;
        private bool microwave;
        private bool open24Hours;
        private List<SelectableItemWrapper<Product>> products;
        private bool redDiesel;
        private bool shop;
        /// <summary>
        /// ClearProducts sets this to true; nothing in this class sets it back to false.
        /// </summary>
        private bool clear;

        public bool Clear
        {
            get => clear;
            set => SetProperty(ref clear, value);
        }

        public bool Open24Hours
        {
            get => open24Hours;
            set => SetProperty(ref open24Hours, value);
        }

        public bool HgvFriedly
        {
            get => hgvFriedly;
            set => SetProperty(ref hgvFriedly, value);
        }

        public bool LcvFriendly
        {
            get => lcvFriendly;
            set => SetProperty(ref lcvFriendly, value);
        }

        public List<SelectableItemWrapper<Product>> Products
        {
            get => products;
            set => SetProperty(ref products, value);
        }

        public bool ATM
        {
            get => atm;
            set => SetProperty(ref atm, value);
        }

        public bool AutoWash
        {
            get => autoWash;
            set => SetProperty(ref autoWash, value);
        }

        public bool CarFriendly
        {
            get => carFriendly;
            set => SetProperty(ref carFriendly, value);
        }

        public bool HotFood
        {
            get => hotFood;
            set => SetProperty(ref hotFood, value);
        }

        public bool HotDrinks
        {
            get => hotDrinks;
            set => SetProperty(ref hotDrinks, value);
        }

        public bool JetWash
        {
            get => jetWash;
            set => SetProperty(ref jetWash, value);
        }

        public bool LPG
        {
            get => lPG;
            set => SetProperty(ref lPG, value);
        }

        public bool Microwave
        {
            get => microwave;
            set => SetProperty(ref microwave, value);
        }

        public bool RedDiesel
        {
            get => redDiesel;
            set => SetProperty(ref redDiesel, value);
        }

        public bool Shop
        {
            get => shop;
            set => SetProperty(ref shop, value);
        }

        public FuelSiteFilter()
        {
            // Starts as an empty list, so Products is not null unless a caller sets it that way.
            Products = new List<SelectableItemWrapper<Product>>();
            Open24Hours = false;
            ATM = false;
            AutoWash = false;
            CarFriendly = false;
            // This is the only flag whose starting value is not a fixed false; it comes from the
            // Api call.
            HgvFriedly = Api.IsHGVFriendlyDefaultValue();
            LcvFriendly = false;
            HotFood = false;
            hotDrinks = false;
            JetWash = false;
            LPG = false;
            Microwave = false;
            RedDiesel = false;
            Shop = false;
        }

        /// <summary>
        /// Only sets Clear to true; the items in Products keep their IsSelected values here.
        /// </summary>
        public void ClearProducts()
        {
            Clear = true;
        }

        public override string ToString()
        {
            // Serializes every public property through Newtonsoft.Json, including Clear and the
            // Products list with each wrapper's Item, IsSelected and Order; Product.ShowAll is
            // left out because of its JsonIgnore.
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Items match by Product equality. Product defines no Equals of its own, so two wrappers
        /// holding distinct Product objects with the same Id count as different.
        /// </summary>
        public bool Equals(FuelSiteFilter other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Products are compared as the sets of selected items, whatever their order; a null
            // list counts as none selected.
            return
                hgvFriedly == other.hgvFriedly && lcvFriendly == other.lcvFriendly && open24Hours == other.open24Hours &&
                new HashSet<Product>(products?.Where(x => x.IsSelected).Select(x => x.Item) ?? Enumerable.Empty<Product>())
                    .SetEquals(other.Products?.Where(x => x.IsSelected).Select(x => x.Item) ?? Enumerable.Empty<Product>());
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires an exact type match, so an instance of a derived type never equals a
            // FuelSiteFilter.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((FuelSiteFilter)obj);
        }

        /// <summary>
        /// With HGV true, the other two flags false and no products selected: 1*397 = 397, then
        /// 397*397 = 157609, then 157609*397 = 62570773, and XOR 0 gives 62570773. Multiplication
        /// binds tighter than ^, and in an unchecked context larger products wrap around instead of
        /// throwing.
        /// </summary>
        public override int GetHashCode()
        {
            // The ?? 0 binds to the whole XOR expression, so a null Products list makes the hash 0
            // regardless of the flags. Selected items are combined by XOR, so their order does not
            // count, as in Equals.
            return
                (
                    (
                        (hgvFriedly.GetHashCode() * 397) ^
                        lcvFriendly.GetHashCode()
                    ) * 397 ^ open24Hours.GetHashCode()
                ) * 397 ^ products?.Where(x => x.IsSelected).Aggregate(0, (hash, x) => hash ^ x.Item.GetHashCode()) ?? 0;
        }
    }
}
