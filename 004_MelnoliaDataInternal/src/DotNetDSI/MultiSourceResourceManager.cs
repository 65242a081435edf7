using System;
using System.Collections.Generic;
using System.Resources;
using System.Globalization;
using System.Runtime.InteropServices;

using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.DotNetDSI
{
  /// <summary>   <para>Specialization of <see cref="T:ResourceManager"/> to allow offering a fallback on multiple sources to find a resource.</para> </summary> 
  [ComVisible(false)]
  public class MultiSourceResourceManager : ResourceManager
  {
    IList<ResourceManager> m_fallbackSources = new List<ResourceManager>();

    Dictionary<CultureInfo, ResourceSet> m_resourceSets = new Dictionary<CultureInfo, ResourceSet>();

    /// <summary>   <para>Initializes a new instance of the MultiSourceResourceManager class. </para> </summary>
    /// <param name="baseName">     The base name of the resource file without its extension,
    ///  but including any fully qualified namespace name. </param>
    /// <param name="assembly">   Assembly to search for resource files. </param>
    public MultiSourceResourceManager(string baseName, System.Reflection.Assembly assembly)
      : base(baseName, assembly)
    {
    }

    /// <summary>   <para>Add a ResourceManager as a source of resources.</para> </summary> 
    /// <param name="resourceManager"> ResourceManager to add to fallback sources. Must not be a MultiSourceResourceManager.</param> 
    public void AddResourceManager(ResourceManager resourceManager)
    {
      if (resourceManager == null)
        throw new ArgumentNullException("resourceManager");
      // A nested MultiSourceResourceManager would bring its own cache and fallbacks, so only plain
      // managers are accepted.
      if (resourceManager is MultiSourceResourceManager)
        throw new ArgumentException("Can't add MultiSourceResourceManager as an extra source.", "resourceManager"); // Because we don't expose asking from a specific resource manager at the moment.
      // Reference equality through Contains keeps each source searched at most once per lookup.
      if (!m_fallbackSources.Contains(resourceManager)) // Avoid adding the same source over and over (could be traversed more than once).
      {
        // Newest sources are searched first, so a newly added manager wins over older ones that
        // hold the same names.
        m_fallbackSources.Insert(0, resourceManager); // Add the newest first, so that the still-waiting-for-GC resources of an an unloading library don't override the newer resources.
        // Cached sets may have come from an older source; clearing them makes the next lookup see
        // the new source order.
        m_resourceSets.Clear(); // Invalidate resource set caches.
      }
    }

    /// <summary>   <para>Whether resource lookup ignores case; also applied to all fallback sources.</para> </summary>
    public override bool IgnoreCase
    {
      set
      {
        // Kept on the base too, so the base lookup in GetObject matches case the same way as the
        // fallbacks.
        base.IgnoreCase = value; // Set it for others even if we don't use it as the default sources.
        foreach (ResourceManager source in m_fallbackSources)
        {
          if (source != null)
            source.IgnoreCase = value;
        }
      }

    }

    /// <summary>   <para>Gets a value of any type using the current UI culture.</para> </summary> 
    /// <param name="name">   ID of the resource to get. </param>
    /// <returns>   Requested resource. </returns>
    public override object GetObject(string name)
    {
      return GetObject(name, System.Globalization.CultureInfo.CurrentUICulture); // This is how it's done in ResourceManager.GetObject.

    }

    /// <summary>   <para>Gets a value of any type using a specified culture.</para> </summary>
    /// <param name="name">     ID of the resource to get. </param>
    /// <param name="culture">   Culture specified by user. </param>
    /// <returns>   Requested resource. </returns>
    public override object GetObject(string name, System.Globalization.CultureInfo culture)
    {
      // The base lookup runs first; it calls the overridden InternalGetResourceSet, so fallbacks
      // are already searched here.
      object resource = base.GetObject(name, culture);
      if (resource == null)
      {
        // Second attempt asking for parent cultures explicitly, in case the first pass returned
        // null without walking them.
        var resourceSet = base.InternalGetResourceSet(culture, createIfNotExists: true, tryParents: /*parent resource sets*/true);
        if (resourceSet != null)
        {
          resource = resourceSet.GetObject(name);
        }
      }
      return resource;
    }

    /// <summary>   <para>Gets the string value for a resource name for the current UI culture, or searches the other sources as well.</para> </summary> 
    /// <param name="name">   Name of the resource. </param>
    /// <returns>   The resource string. </returns>
    public override string GetString(string name)
    {
      // A cast rather than as, so a non-string resource under this name throws
      // InvalidCastException instead of returning null.
      return (string)GetObject(name);
    }

    /// <summary>   <para>Gets the string value for a resource name for the specified culture, or searches the other sources as well.</para> </summary> 
    /// <param name="name">     Name of the resource. </param>
    /// <param name="culture">   The culture from the list to look in. </param>
    /// <returns>   The resource string. </returns>
    public override string GetString(string name, System.Globalization.CultureInfo culture)
    {
      return (string)GetObject(name, culture);
    }

    /// <summary>   <para>Get resources for a specific culture from the fallback instances, or from the default source.</para> </summary> 
    /// <param name="culture">   Culture requested. </param>
    /// <returns>   The resource set found, or null. </returns>
    protected override ResourceSet InternalGetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
    {
      ResourceSet sourceResourceSet;
      // Results are cached per culture regardless of the createIfNotExists and tryParents flags
      // used on the first call.
      lock (m_resourceSets)
      {
        if (m_resourceSets.TryGetValue(culture, out sourceResourceSet))
          return sourceResourceSet;
      }

      // The first source that yields a set wins; later sources and the default one are not
      // consulted for this culture.
      foreach (ResourceManager fallback in m_fallbackSources)
      {
        // A failing source is skipped silently so one broken assembly can't block message lookup
        // from the others.
        try
        {
          sourceResourceSet = fallback.GetResourceSet(culture, createIfNotExists, tryParents);
          if (sourceResourceSet != null)
          {
            // Another thread may have cached this culture meanwhile; the indexer overwrites it
            // instead of throwing.
            lock (m_resourceSets)
              m_resourceSets[culture] = sourceResourceSet;
            return sourceResourceSet;
          }
            
        }
        catch 
        {
          // Can't display or message log here.
        }
      }

      // The default assembly is only used when no fallback produced a set for this culture.
      ResourceSet resourceSet = base.InternalGetResourceSet(culture, createIfNotExists, tryParents);
      // A null result is not cached, so a missing culture is looked up again on every call.
      if (resourceSet != null)
      {
        lock (m_resourceSets)
          m_resourceSets[culture] = resourceSet;
      }

      return resourceSet;
    }
  }
}
