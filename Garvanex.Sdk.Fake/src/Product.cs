namespace Garvanex.Sdk.Fake
{
    /// <summary>
    /// A sample card as Context lists it.
    /// </summary>
    public class Product
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
    }
}
