using System;
using System.Reflection;
using System.Resources;

namespace Dravevio.LogicController.Gui.Plugin.Download
{
    /// <summary>
    /// A download that cannot be done; the message is the text <c>resourceKey</c> of the resource class
    /// <c>resourceType</c>, formatted with <c>args</c>.
    /// </summary>
    public class DownloadException : Exception
    {
        public DownloadException(Type resourceType, string resourceKey, params object[] args)
            : base(string.Format(GetResourceManager(resourceType).GetString(resourceKey), args))
        {
        }

        /// <summary>
        /// resourceType needs a static ResourceManager property, public or not, as generated
        /// resource classes have. GetString(resourceKey) supplies the format string.
        /// </summary>
        private static ResourceManager GetResourceManager(Type resourceType)
        {
            return (ResourceManager)resourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null, null);
        }
    }
}
