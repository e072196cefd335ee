/*
 * Horizontal strip of product icons for one fuel site. Setting FuelSite rebuilds the children from
 * the Products list, keeping only the products the site offers, in Products order. Setting
 * Products alone redraws nothing, so Products must be set before FuelSite changes. The strip holds
 * a single horizontal ScrollView, so a long product list scrolls sideways instead of stretching
 * the layout.
 */
using System.Collections.Generic;
using System.Linq;
using Garvanex.Mobile.Infrastructure.Extensions;
using Garvanex.Mobile.Models.FuelSites;
using Xamarin.Forms;

namespace Garvanex.Mobile.Controls
{
    public class ProductImageStack : StackLayout
    {
        /// <summary>
        /// The full product catalogue to filter against, bound one way and read only when FuelSite
        /// changes.
        /// </summary>
        public static readonly BindableProperty ProductsProperty =
            BindableProperty.Create(nameof(Products), typeof(List<Product>), typeof(ProductImageStack), null, BindingMode.OneWay);

        public List<Product> Products
        {
            get
            {
                return (List<Product>)GetValue(ProductsProperty);
            }
            set
            {
                SetValue(ProductsProperty, value);
            }
        }

        /// <summary>
        /// The site whose products are shown; its change callback drives the whole rebuild.
        /// </summary>
        public static readonly BindableProperty FuelSiteProperty =
            BindableProperty.Create(nameof(FuelSite), typeof(FuelSite), typeof(ProductImageStack), null, BindingMode.OneWay, propertyChanged: FuelSiteChanged);

        public FuelSite FuelSite
        {
            get
            {
                return (FuelSite)GetValue(FuelSiteProperty);
            }
            set
            {
                SetValue(FuelSiteProperty, value);
            }
        }


        private static void FuelSiteChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var productImageStack = (ProductImageStack)bindable;

            // Clearing first means a null site, or a site without product Ids, leaves the strip
            // empty instead of showing the previous site's products.
            productImageStack.Children.Clear();

            if (productImageStack.FuelSite?.ProductIds == null)
            {
                return;
            }

            productImageStack.Orientation = StackOrientation.Horizontal;
            productImageStack.HorizontalOptions = LayoutOptions.StartAndExpand;
            // Clipping keeps the scrolled content from drawing outside the strip's bounds.
            productImageStack.IsClippedToBounds = true;

            productImageStack.Spacing = 0;
            var scrollStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            // Products must be non-null here once the site has ProductIds, or the loop throws a
            // NullReferenceException.
            foreach (var product in productImageStack.Products)
            {
                // A product is skipped unless its Id appears in the site's ProductIds; e.g.
                // ProductIds [1,3] keeps products 1 and 3 and drops product 2.
                if (productImageStack.FuelSite.ProductIds.All(x => x != product.Id))
                {
                    continue;
                }

                // A tiered product at a site whose Tier is not blank gets the tier card instead of
                // the plain icon.
                if (product.HasTiers && !productImageStack.FuelSite.Tier.IsNullOrWhiteSpace())
                {
                    scrollStack.Children.Add(RenderTierCard(product, productImageStack.FuelSite));
                    continue;
                }

                // The plain card is a 25-unit-high icon above a wrapped 9-point name that is 72
                // units wide.
                scrollStack.Children.Add(new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        new Image
                        {
                            Source = product.ImageUri,
                            HeightRequest = 25
                        },
                        new Label
                        {
                            FontSize = 9,
                            Text = product.Name,
                            HorizontalTextAlignment = TextAlignment.Center,
                            LineBreakMode = LineBreakMode.WordWrap,
                            WidthRequest = 72
                        }
                    }
                });
            }

            // Only the scroll view is added to the strip itself, so the inner stack can grow wider
            // than the strip.
            productImageStack.Children.Add(new ScrollView
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = ScrollOrientation.Horizontal,
                Content = scrollStack
            });
        }

        /// <summary>
        /// The card stacks the product image (50 wide on Android, 70 elsewhere), the product name,
        /// and a "Tier X" label built from the site's Tier; both labels are 70 wide at 10 points.
        /// </summary>
        private static StackLayout RenderTierCard(Product product, FuelSite fuelSite)
        {
            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                    {
                        new Image
                        {
                            Source = product.ImageUri,
                            WidthRequest = Device.RuntimePlatform == Device.Android ? 50 : 70
                        },
                        new Label
                        {
                            FontSize = 10,
                            Text = product.Name,
                            HorizontalTextAlignment = TextAlignment.Center,
                            LineBreakMode = LineBreakMode.WordWrap,
                            WidthRequest = 70
                        },
                        new Label
                        {
                            FontSize = 10,
                            Text = "Tier " + fuelSite.Tier,
                            HorizontalTextAlignment = TextAlignment.Center,
                            LineBreakMode = LineBreakMode.WordWrap,
                            WidthRequest = 70
                        }
                    }
            };
        }
    }
}
