/*
 * Takes all connection support from the ADO.NET base class of the Visual Studio data framework and
 * adds nothing.
 */
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;

using Microsoft.VisualStudio.Data.Framework.AdoDotNet;
using System.Data.Common;


namespace Melnolia.Data.DDEX
{
   public class MelnoliaConnectionSupport : AdoDotNetConnectionSupport
   {
   }
}
