namespace Garvanex.Mobile.Infrastructure.Extensions
{
    public static class StringExtensions
    {
        /// <summary>string.IsNullOrWhiteSpace as an extension, so it can be called on a null string.</summary>
        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);
    }
}
