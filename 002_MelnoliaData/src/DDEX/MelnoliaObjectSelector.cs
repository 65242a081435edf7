/*
 * Provides the DDEX object selector by passing each selection request, with its type name,
 * restrictions, properties and parameters, to SDataObjectSelector and returning that reader.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;

using Melnolia.Data.Internal.ADO.Net.DDEX;

namespace Melnolia.Data.DDEX
{
   public class MelnoliaObjectSelector : SDataObjectSelector
   {
      protected override IVsDataReader SelectObjects(string typeName, object[] restrictions, string[] properties, object[] parameters)
      {
         try
         { 
            return base.SelectObjects(typeName, restrictions, properties, parameters);
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }
   }
}
