/*
 * A bindable product card with three tier switches and a derived ShowAll switch that both reports
 * and drives all three at once.
 */
using Newtonsoft.Json;
using Prism.Mvvm;

namespace Garvanex.Mobile.Models.FuelSites
{
    public class Product : BindableBase
    {
        private bool tier1;
        private bool tier2;
        private bool tier3;

        public Product(string id, string name, string imageUri, bool hasTiers)
        {
            Id = id;
            Name = name;
            ImageUri = imageUri;
            HasTiers = hasTiers;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string ImageUri { get; set; }

        /// <summary>
        /// Tells whether the tier switches mean anything for this card.
        /// </summary>
        public bool HasTiers { get; set; }

        public bool Tier1
        {
            get => tier1;
            set
            {
                SetProperty(ref tier1, value);
                // ShowAll has no field of its own, so its change is raised by hand here after
                // every set, even when SetProperty found the value unchanged.
                RaisePropertyChanged(nameof(ShowAll));
            }
        }

        public bool Tier2
        {
            get => tier2;
            set
            {
                SetProperty(ref tier2, value);
                RaisePropertyChanged(nameof(ShowAll));
            }
        }

        public bool Tier3
        {
            get => tier3;
            set
            {
                SetProperty(ref tier3, value);
                RaisePropertyChanged(nameof(ShowAll));
            }
        }

        /// <summary>
        /// On when all three tiers are; switching it turns the three on or off together.
        /// </summary>
        [JsonIgnore]
        public bool ShowAll
        {
            // If any one tier is off, this is false; true, true, false gives false.
            get => Tier1 && Tier2 && Tier3;
            set
            {
                // Goes through the Tier setters rather than the fields, so each tier and ShowAll
                // raise their own change events; setting it raises ShowAll three times.
                Tier1 = value;
                Tier2 = value;
                Tier3 = value;
            }
        }
    }
}
