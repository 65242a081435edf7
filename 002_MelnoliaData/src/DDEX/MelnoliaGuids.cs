/*
 * Holds the unbraced GUID strings used as registry key names for each supported Visual Studio
 * version, one provider GUID and one data source GUID per version, plus the ADO.NET technology
 * GUID. It also braces them for the registry.
 */
namespace Melnolia.Data.DDEX
{
   internal static class MelnoliaGuids
   {
      public const string DATA_PROVIDER_REGKEY_GUID_2008 =
           "440766d8-6ec8-42d1-800b-edb680e30ccd";

      public const string DATA_SOURCE_REGKEY_GUID_2008 =
           "d93bba2a-64b9-426c-9783-2a2cde6b2573";

      public const string DATA_PROVIDER_REGKEY_GUID_2010 =
           "18b23dbd-9def-4601-87ac-7437ad4810bb";

      public const string DATA_SOURCE_REGKEY_GUID_2010 =
           "bd5a2121-2b91-4b07-83df-9db29554b380";


      public const string DATA_PROVIDER_REGKEY_GUID_2012 =
           "5B2E6C89-2D6C-44FD-AC6B-2F2B69161FEC";

      public const string DATA_SOURCE_REGKEY_GUID_2012 =
           "4B0C860A-E4D2-43A4-BB3D-C13A8DCDEA73";

      public const string DATA_PROVIDER_REGKEY_GUID_2015 =
           "6CED81E2-A77E-400D-9555-B9F60628C11C";

      public const string DATA_SOURCE_REGKEY_GUID_2015 =
           "3C74D402-B448-4664-ACC6-C98A408080C8";

      // ADO.NET technology GUID
      public const string ADO_TECHNOLOGY_GUID =
            "77AB9A9D-78B9-4ba7-91AC-873F5338F1D2";

      /// <summary>
      /// Formats a guid for use a Registry Key, e.g. 57d9c8ff-bde1-4179-9052 will
      /// become "{57d9c8ff-bde1-4179-9052}"
      /// </summary>
      public static string ToRegistryString(string guid)
      {
         // The text is neither checked nor reformatted, so its case is kept, and the mixed
         // lowercase and uppercase constants reach the registry as written.
         return "{" + guid + "}";
      }
   }
}
