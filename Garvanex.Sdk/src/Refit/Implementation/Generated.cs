/*
 * Implements the four client interfaces on top of Refit. Each method works the same way. It packs
 * its arguments into an object array in parameter order, then asks the stored IRequestBuilder for
 * the request function matching the interface method's name and parameter types. It invokes that
 * function with the stored HttpClient and the arguments. The function builds the URL from the
 * interface's attributes, sends the request and yields a task of the deserialised response, which
 * is cast to the declared task type. The only state is the client and builder passed to each
 * constructor. The namespace at the end defines the marker attribute placed on every class here.
 */
using System.Net.Http;
#pragma warning disable
namespace Refit.Implementation {
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Garvanex.SdkRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    static partial class Generated {
        /// <summary>
        /// Sends fuel site listing requests. The attributes keep the class out of coverage reports,
        /// make the debugger step over it and hide it from editor completion. The builder must
        /// describe IFuelSitesClient, since methods are looked up by name and parameter types.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Garvanex.SdkRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class GarvanexSdkFuelSitesIFuelSitesClient : global::Garvanex.Sdk.FuelSites.IFuelSitesClient {
            /// <summary>
            /// Turns an interface method description into a callable request function; both
            /// ListAsync bodies use it.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// Carries every request this instance sends; relative paths such as "/sites/list" are
            /// resolved against it.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }

            /// <summary>
            /// Stores both dependencies without checks; nothing is built or sent until a method is
            /// called.
            /// </summary>
            public GarvanexSdkFuelSitesIFuelSitesClient(HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Runs when the instance is typed as this class. The arguments must sit in the same
            /// order as the Type array (request, productId, tier, token), because the request
            /// function reads element i as parameter i.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Garvanex.Sdk.FuelSites.List.ListFuelSitesResponse> ListAsync(global::Garvanex.Sdk.FuelSites.List.ListFuelSitesRequest request, string[] productId, string[] tier, global::System.Threading.CancellationToken cancellationToken)
            {
                // The token travels in the array like any argument; the request function uses it
                // to cancel the send, not to build the URL.
                var arguments = new object[] { request, productId, tier, cancellationToken };
                // The name and the Type array together pick the interface method. The returned
                // delegate runs at once with Client and the arguments, and its object result is
                // cast to the declared task type.
                return (global::System.Threading.Tasks.Task<global::Garvanex.Sdk.FuelSites.List.ListFuelSitesResponse>)requestBuilder.BuildRestResultFuncForMethod("ListAsync", new global::System.Type[] { typeof(global::Garvanex.Sdk.FuelSites.List.ListFuelSitesRequest), typeof(string[]), typeof(string[]), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Explicit interface implementation, reached by calls made through IFuelSitesClient.
            /// Its body matches the public method, so any change must be made in both places.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Garvanex.Sdk.FuelSites.List.ListFuelSitesResponse> global::Garvanex.Sdk.FuelSites.IFuelSitesClient.ListAsync(global::Garvanex.Sdk.FuelSites.List.ListFuelSitesRequest request, string[] productId, string[] tier, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { request, productId, tier, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Garvanex.Sdk.FuelSites.List.ListFuelSitesResponse>)requestBuilder.BuildRestResultFuncForMethod("ListAsync", new global::System.Type[] { typeof(global::Garvanex.Sdk.FuelSites.List.ListFuelSitesRequest), typeof(string[]), typeof(string[]), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
        }
        /// <summary>
        /// Sends the image listing request; it is built from a client and builder just as the fuel
        /// site client is.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Garvanex.SdkRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class GarvanexSdkImagesIImagesClient : global::Garvanex.Sdk.Images.IImagesClient {
            /// <summary>
            /// Resolves ListImagesAsync into its request function on every call.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// Target of the "/images/list" request; the relative path is resolved against this
            /// client.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }

            /// <summary>
            /// Keeps both dependencies as passed; no request happens here.
            /// </summary>
            public GarvanexSdkImagesIImagesClient(HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Only the token is packed. With no other parameters, the URL is just "/images/list".
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Images.FindImagesResponse> ListImagesAsync(global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Images.FindImagesResponse>)requestBuilder.BuildRestResultFuncForMethod("ListImagesAsync", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Explicit implementation for calls through IImagesClient; it repeats the public body,
            /// so the two must change together.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Images.FindImagesResponse> global::Garvanex.Sdk.Images.IImagesClient.ListImagesAsync(global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Images.FindImagesResponse>)requestBuilder.BuildRestResultFuncForMethod("ListImagesAsync", new global::System.Type[] { typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
        }
        /// <summary>
        /// Sends product listing requests using the same lookup-and-invoke pattern.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Garvanex.SdkRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class GarvanexSdkProductsIProductsClient : global::Garvanex.Sdk.Products.IProductsClient {
            /// <summary>
            /// Supplies the request function for ListAsync by name and the int, int, token
            /// signature.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// The relative path "/products/list" is resolved against this client.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }

            /// <summary>
            /// Stores both dependencies without checks.
            /// </summary>
            public GarvanexSdkProductsIProductsClient(HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// skip and take are boxed into the array, and the request function writes them into
            /// the query string; skip 20 and take 10 give ?skip=20&amp;take=10.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Products.List.ListProductsResponse> ListAsync(int skip, int take, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { skip, take, cancellationToken };
                // The Type array lists int twice; it must match the interface signature exactly,
                // or the lookup finds no method.
                return (global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Products.List.ListProductsResponse>)requestBuilder.BuildRestResultFuncForMethod("ListAsync", new global::System.Type[] { typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Explicit implementation for calls through IProductsClient, with the same body as the
            /// public method.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Products.List.ListProductsResponse> global::Garvanex.Sdk.Products.IProductsClient.ListAsync(int skip, int take, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { skip, take, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Products.List.ListProductsResponse>)requestBuilder.BuildRestResultFuncForMethod("ListAsync", new global::System.Type[] { typeof(int), typeof(int), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
        }
        /// <summary>
        /// Sends route and geocoding requests; each of its two methods is looked up separately by
        /// its own name and types.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Garvanex.SdkRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class GarvanexSdkRouteIRouteClient : global::Garvanex.Sdk.Route.IRouteClient {
            /// <summary>
            /// Shared by all four method bodies below; each call asks it for the function of the
            /// named method.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;
            /// <summary>
            /// Both "/directions/find" and "/locations/find" are resolved against this client.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }

            /// <summary>
            /// Stores both dependencies without checks.
            /// </summary>
            public GarvanexSdkRouteIRouteClient(HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Packs five values in parameter order. The request's properties become query
            /// parameters, and each of the three arrays repeats its key per element, so waypoint
            /// {"A","B"} gives waypoint=A&amp;waypoint=B.
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Route.FindRouteDirectionsResponse> FindRouteDirectionsAsync(global::Garvanex.Sdk.Route.FindRouteDirections.FindRouteDirectionsRequest request, string[] productId, string[] tier, string[] waypoint, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { request, productId, tier, waypoint, cancellationToken };
                // The Type array has three string[] entries, matching productId, tier and waypoint
                // in that order.
                return (global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Route.FindRouteDirectionsResponse>)requestBuilder.BuildRestResultFuncForMethod("FindRouteDirectionsAsync", new global::System.Type[] { typeof(global::Garvanex.Sdk.Route.FindRouteDirections.FindRouteDirectionsRequest), typeof(string[]), typeof(string[]), typeof(string[]), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }

            /// <summary>
            /// query has no placeholder in "/locations/find", so the request function sends it as
            /// the query parameter named "query".
            /// </summary>
            public global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Route.GeocodeLocationResponse> GeocodeLocationNameAsync(string query, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { query, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Route.GeocodeLocationResponse>)requestBuilder.BuildRestResultFuncForMethod("GeocodeLocationNameAsync", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Explicit implementation for calls through IRouteClient; its body repeats the public
            /// FindRouteDirectionsAsync, so edit both.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Route.FindRouteDirectionsResponse> global::Garvanex.Sdk.Route.IRouteClient.FindRouteDirectionsAsync(global::Garvanex.Sdk.Route.FindRouteDirections.FindRouteDirectionsRequest request, string[] productId, string[] tier, string[] waypoint, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { request, productId, tier, waypoint, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Route.FindRouteDirectionsResponse>)requestBuilder.BuildRestResultFuncForMethod("FindRouteDirectionsAsync", new global::System.Type[] { typeof(global::Garvanex.Sdk.Route.FindRouteDirections.FindRouteDirectionsRequest), typeof(string[]), typeof(string[]), typeof(string[]), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
            /// <summary>
            /// Explicit counterpart of GeocodeLocationNameAsync, with the same packing and lookup.
            /// </summary>
            global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Route.GeocodeLocationResponse> global::Garvanex.Sdk.Route.IRouteClient.GeocodeLocationNameAsync(string query, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object[] { query, cancellationToken };
                return (global::System.Threading.Tasks.Task<global::Garvanex.Sdk.Route.GeocodeLocationResponse>)requestBuilder.BuildRestResultFuncForMethod("GeocodeLocationNameAsync", new global::System.Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) })(Client, arguments);
            }
        }
    }
}
namespace Garvanex.SdkRefitInternalGenerated
{
    /// <summary>
    /// Marker attribute placed on each client class above. It can target classes, structs,
    /// interfaces, members, enums and delegates, and has no behaviour of its own.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.AttributeUsage(System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event | System.AttributeTargets.Interface | System.AttributeTargets.Delegate | System.AttributeTargets.Class)]
    sealed class PreserveAttribute : global::System.Attribute
    {
        /// <summary>
        /// Both flags are plain public fields. They stay false where the attribute is applied
        /// without arguments, as it is on every class here.
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}
#pragma warning restore
