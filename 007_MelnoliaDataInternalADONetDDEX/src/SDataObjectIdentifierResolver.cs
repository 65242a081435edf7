using System;
using Microsoft.VisualStudio.Data.Framework;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
    /// <summary>
    /// Class to resolve data object identifier.
    /// </summary>
    [ComVisible(true)]
    public class SDataObjectIdentifierResolver : DataObjectIdentifierResolver
    {
        /// <summary>
        /// Contract part of identifier, which can be inferred from the
        /// the context of another part of the identifer.
        /// </summary>
        /// <param name="typeName">
        ///     The type name of the identifier.
        /// </param>
        /// <param name="fullIdentifier">
        ///     The identifier value.
        /// </param>
        /// <returns>
        ///     Contracted data object identifier value.
        /// </returns>
        public override object[] ContractIdentifier(string typeName, object[] fullIdentifier)
        {
            
            // Without a type name the number of parts is unknown, so the base behaviour is used.
            if (String.IsNullOrEmpty(typeName))
            {
                return base.ContractIdentifier(typeName, fullIdentifier);
            }

            IVsDataObjectSupportModel sptModel = this.Site.GetService(typeof(IVsDataObjectSupportModel)) as IVsDataObjectSupportModel;
            IVsDataObjectType objectType = null;

            if (!sptModel.Types.TryGetValue(typeName, out objectType))
            {
                throw new ArgumentException();
            }

            // As in splitting, the given parts are right-aligned into an array sized to the type's
            // identifier, so a short identifier keeps its last parts and leaves the leading slots
            // null.
            object[] identifier = new object[objectType.Identifier.Count];

            if (fullIdentifier != null)
            {
                if(fullIdentifier.Length > identifier.Length)
                {
                    throw new FormatException();
                }

                fullIdentifier.CopyTo(identifier, identifier.Length - fullIdentifier.Length);
            }

            IVsDataSourceInformation srcInfo = this.Site.GetService(typeof(IVsDataSourceInformation)) as IVsDataSourceInformation;
            IVsDataObjectMemberComparer memberComparer = this.Site.GetService(typeof(IVsDataObjectMemberComparer)) as IVsDataObjectMemberComparer;

            // Slot 0 is treated as the catalog and slot 1 as the schema; each is cleared when it
            // matches the source default, so contracted names omit defaults.
            if (identifier.Length > 0 && !String.IsNullOrEmpty(identifier[0] as string))
            {   // Get default database resource from site service
                string database = srcInfo["DefaultCatalog"] as string;

                // The member comparer decides equality, so any case or quoting rules of the source
                // apply rather than plain string equality.
                if (memberComparer.Compare("", identifier, 0, database) == 0)
                {
                    identifier[0] = null;
                }
            }

            if (1 < identifier.Length && !String.IsNullOrEmpty(identifier[1] as string))
            {   // Get default schema resource from site service
                string schema = srcInfo["DefaultSchema"] as string;

                if (memberComparer.Compare("", identifier, 1, schema) == 0)
                {
                    identifier[1] = null;
                }
            }

            return identifier;
        }

        /// <summary>
        /// Expands the specified identifier part to its full identifier.
        /// </summary>
        /// <param name="typeName">The type name of the identifier.</param>
        /// <param name="partialIdentifier">The identifier value.</param>
        /// <returns>Expanded full identifier value.</returns>
        public override object[] ExpandIdentifier(string typeName, object[] partialIdentifier)
        {

            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }

            IVsDataObjectSupportModel sptModel = this.Site.GetService(typeof(IVsDataObjectSupportModel)) as IVsDataObjectSupportModel;
            IVsDataObjectType objectType = null;

            if (!sptModel.Types.TryGetValue(typeName, out objectType))
            {
                throw new ArgumentException();
            }

            object[] identifier = new object[objectType.Identifier.Count];

            // If the given partial identifier is not null...
            if (partialIdentifier != null)
            {
                // If its lenght is bigger than the identifier lenght... 
                if (partialIdentifier.Length > identifier.Length)
                {
                    throw new FormatException();
                }

                //... copy the partial identifier into the full identifier
                partialIdentifier.CopyTo(identifier, identifier.Length - partialIdentifier.Length);
            }

            IVsDataSourceInformation srcInfo = this.Site.GetService(typeof(IVsDataSourceInformation)) as IVsDataSourceInformation;

            //Retrive the default database and schema from the site service
            if (identifier.Length > 0 && String.IsNullOrEmpty(identifier[0] as string))
            {
                identifier[0] = srcInfo["DefaultCatalog"] as string;
            }

            if (1 < identifier.Length && String.IsNullOrEmpty(identifier[1] as string))
            {
                identifier[1] = srcInfo["DefaultSchema"] as string;
            }

            return identifier;
        }
        
    }
}
