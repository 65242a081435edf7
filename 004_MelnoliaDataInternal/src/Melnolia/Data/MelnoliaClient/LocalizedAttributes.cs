using System;
using System.ComponentModel;
using Melnolia.Data.Properties;

namespace Melnolia.Data.MelnoliaClient
{
    /// <summary>
    /// Looks up the texts of the localized attributes; a key without a text shows as itself.
    /// </summary>
    internal static class LocalizedText
    {
        internal static string Get(string key)
        {
            string text = Resources.ResourceManager.GetString(key, Resources.Culture);
            return text ?? key;
        }
    }

    /// <summary>
    /// A <see cref="CategoryAttribute"/> whose category name is a resource key.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string resourceKey)
            : base(resourceKey)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return LocalizedText.Get(value);
        }
    }

    /// <summary>
    /// A <see cref="DisplayNameAttribute"/> whose display name is a resource key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    internal sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string resourceKey)
            : base(resourceKey)
        {
        }

        public override string DisplayName
        {
            get { return LocalizedText.Get(DisplayNameValue); }
        }
    }

    /// <summary>
    /// A <see cref="DescriptionAttribute"/> whose description is a resource key.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string resourceKey)
            : base(resourceKey)
        {
        }

        public override string Description
        {
            get { return LocalizedText.Get(DescriptionValue); }
        }
    }
}
