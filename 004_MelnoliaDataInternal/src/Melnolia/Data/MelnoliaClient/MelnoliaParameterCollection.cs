using System.Data.Common;
using Melnolia.Data.Internal.ADO.Net;

namespace Melnolia.Data.MelnoliaClient {
/// <summary>
/// MelnoliaParameterCollection manages all parameter object for a specific <see cref="MelnoliaCommand"/>.
/// </summary>
public sealed class MelnoliaParameterCollection : SParameterCollection {

    /// <summary>
    /// Gets or sets the MelnoliaParameter at a specified index.
    /// </summary>
    public new MelnoliaParameter this[int index] {
        get { return base[index] as MelnoliaParameter; }
        set { base[index] = value; }
    }

    /// <summary>
    /// Gets the parameter with a specified name.
    /// </summary>
    public new MelnoliaParameter this[string name] {
        // Names are normalized the same way the parameter normalizes its own name, so "@id" finds
        // "id".
        get { return base[MelnoliaParameter.NormalizeParameterName(name)] as MelnoliaParameter; }
        set { base[MelnoliaParameter.NormalizeParameterName(name)] = value; }
    }

    public int Add(MelnoliaParameter value) {
        return base.Add(value);
    }

    public void AddRange(MelnoliaParameter[] values) {
        base.AddRange(values);
    }

    public void Remove(MelnoliaParameter value) {
        base.Remove(value);
    }

    public void Insert(int index, MelnoliaParameter value) {
        base.Insert(index, value);
    }

    public bool Contains(MelnoliaParameter value) {
        return base.Contains(value);
    }

    public void CopyTo(MelnoliaParameter[] array, int index) {
        base.CopyTo(array, index);
    }

    public int IndexOf(MelnoliaParameter value) {
        return base.IndexOf(value);
    }

    /// <summary>
    /// Performs a deep copy of this MelnoliaParameterCollection
    /// </summary>
    /// <returns>A deep copy of this MelnoliaParameterCollection</returns>
    public override SParameterCollection Clone() {
        // Each parameter is cloned through its copy constructor, so changes to the copy leave the
        // original untouched.
        SParameterCollection clonedCollection = new MelnoliaParameterCollection();
        foreach (MelnoliaParameter param in this) {
            ((DbParameterCollection)clonedCollection).Add(param.Clone());
        }
        return clonedCollection;
    }
}
}
