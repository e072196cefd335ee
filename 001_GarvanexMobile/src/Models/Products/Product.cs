namespace Garvanex.Mobile.Models.Products
{
    /// <summary>
    /// Uses reference equality, so hash-based product comparisons in the filter depend on the same
    /// Product instances.
    /// </summary>
    public class Product
    {
        public Product(string id, string name, string imageUri)
        {
            Id = id;
            Name = name;
            ImageUri = imageUri;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string ImageUri { get; set; }
    }
}
