/*
 * Registers the Melnolia DDEX provider with one Visual Studio version when installed, and removes
 * it on uninstall or rollback. The version is worked out from the name of the folder holding this
 * assembly. getCurrentInstallerVersion stores it with the matching provider and data source GUIDs
 * in three fields, which InstallPlugin and CleanupRegistry then read, so it must run first.
 * Install writes keys under HKLM\SOFTWARE\Microsoft\VisualStudio\<version>\DataProviders and
 * DataSources, and cleanup deletes those same two subtrees. A missing Visual Studio key fails the
 * install with InstallException but is only logged during cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Configuration.Install;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using System.Reflection;
using System.IO;

namespace Melnolia.Data.DDEX
{
   /// <summary>
   /// Marks the class for installer tools such as InstallUtil, which create it and call Install,
   /// Uninstall and Rollback.
   /// </summary>
   [RunInstaller(true)]
   public class MelnoliaDDEXInstaller : Installer
   {
      /// <summary>
      /// Ends in a separator so the version appends directly, e.g. "14.0" gives
      /// SOFTWARE\Microsoft\VisualStudio\14.0.
      /// </summary>
      private static readonly string VisualStudioRegKeyPath =
            @"SOFTWARE\Microsoft\VisualStudio\";

      /// <summary>
      /// Empty until getCurrentInstallerVersion sets all three together.
      /// </summary>
      private string curVersion = string.Empty;
      private string curProviderGuid = string.Empty;
      private string curSourceGuid = string.Empty;

      /// <summary>
      /// Detects the version, then writes the registry keys. A ReflectionTypeLoadException is
      /// logged with every loader message and is not rethrown. InstallException from detection or
      /// registration passes on to the installer.
      /// </summary>
      public override void Install(System.Collections.IDictionary stateSaver)
      {
         try
         {
            base.Install(stateSaver);

            // determine what the current installation version is.
            getCurrentInstallerVersion();
            // install or uninstall the plugin for Visual Studio
            Context.LogMessage("Plugin install/uninstall for Visual Studio " + curVersion);
            InstallPlugin();

         }
         catch (ReflectionTypeLoadException ex)
         {
            // Collects one block per loader exception, each followed by a blank line, into a
            // single log message.
            StringBuilder sb = new StringBuilder();
            foreach (Exception exSub in ex.LoaderExceptions)
            {
               sb.AppendLine(exSub.Message);
               if (exSub is FileNotFoundException)
               {
                  FileNotFoundException exFileNotFound = exSub as FileNotFoundException;
                  // Fusion logs are only added for files that could not be found, and only when
                  // non-empty.
                  if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                  {
                     sb.AppendLine("Fusion Log:");
                     sb.AppendLine(exFileNotFound.FusionLog);
                  }
               }
               sb.AppendLine();
            }
            string errorMessage = sb.ToString();
            Context.LogMessage("Reflection type load error: " + errorMessage);
         }

      }

      /// <summary>
      /// The version comes from the name of the folder that holds this assembly, e.g.
      /// "C:\x\VS2015\Melnolia.Data.DDEX.dll" gives "VS2015", which gives 14.0. Years are tested in
      /// the order 2008, 2010, 2012, 2015 and the first match wins. A folder naming none of them
      /// throws InstallException.
      /// </summary>
      private void getCurrentInstallerVersion()
      {
         // What SDK version is this DDEX plugin installer?
         string path = Assembly.GetAssembly(typeof(MelnoliaDDEXInstaller)).Location;

         string rootpath = Path.GetFullPath(path).ToString();
         rootpath = Path.GetDirectoryName(path);
         // Trimming a trailing separator keeps Split from returning an empty last part, so Last
         // yields the folder name.
         rootpath = rootpath.TrimEnd(Path.DirectorySeparatorChar);
         rootpath = rootpath.Split(Path.DirectorySeparatorChar).Last();

         // 2008 = 9.0
         // 2010 = 10.0
         // 2012 = 11.0
         // 2015 = 14.0
         if (rootpath.IndexOf("2008") >= 0)
         {
            // IndexOf tests for a substring, so any folder name containing "2008", like "VS2008",
            // picks this branch.
            curVersion = "9.0";
            curProviderGuid = MelnoliaGuids.DATA_PROVIDER_REGKEY_GUID_2008;
            curSourceGuid = MelnoliaGuids.DATA_SOURCE_REGKEY_GUID_2008;
         }
         else if (rootpath.IndexOf("2010") >= 0)
         {
            curVersion = "10.0";
            curProviderGuid = MelnoliaGuids.DATA_PROVIDER_REGKEY_GUID_2010;
            curSourceGuid = MelnoliaGuids.DATA_SOURCE_REGKEY_GUID_2010;
         }
         else if (rootpath.IndexOf("2012") >= 0)
         {
            curVersion = "11.0";
            curProviderGuid = MelnoliaGuids.DATA_PROVIDER_REGKEY_GUID_2012;
            curSourceGuid = MelnoliaGuids.DATA_SOURCE_REGKEY_GUID_2012;
         }
         else if (rootpath.IndexOf("2015") >= 0)
         {
            curVersion = "14.0";
            curProviderGuid = MelnoliaGuids.DATA_PROVIDER_REGKEY_GUID_2015;
            curSourceGuid = MelnoliaGuids.DATA_SOURCE_REGKEY_GUID_2015;
         }
         else
         {
            // Install and cleanup both stop here when the folder names no known year.
            throw new InstallException("No supported Visual Studio installations detected.");
         }

         Context.LogMessage("Installing version:" + curVersion);
      }

      /// <summary>
      /// Opens the version key for writing. The provider is registered before the data source,
      /// whose DefaultProvider names the provider GUID.
      /// </summary>
      private void InstallPlugin()
      {
         bool installed = false;

         // See if the VS # version registry key is present.
         using (RegistryKey vsKey = Registry.LocalMachine.OpenSubKey(
               VisualStudioRegKeyPath + curVersion, true))
         {
            // Without the version key nothing is written and the method throws, e.g. for a VS2012
            // folder on a machine without the 11.0 key.
            if (vsKey != null)
            {
               Context.LogMessage("Install DataProvider registry key:" + curProviderGuid);
               RegisterDataProvider(vsKey, curProviderGuid);
               Context.LogMessage("Install DataSource registry key:" + curSourceGuid);
               RegisterDataSource(vsKey, curSourceGuid, curProviderGuid);

               vsKey.Close();
               // installed is only true on this path; the check below throws otherwise.
               installed = true;
               Context.LogMessage("Plugin installed for Visual Studio " + curVersion);
            }
            else
            {
               installed = false;
               Context.LogMessage("Visual Studio " + curVersion + " registry key not present.");
            }
         }

         if (!installed)
         {
            // Not installed to any VS
            throw new InstallException("Visual Studio Plugin installations failed for:" + curVersion);
         }
      }

      /// <summary>
      /// Writes the provider key with its description values and one SupportedObjects subkey per
      /// DDEX interface. CreateSubKey opens a key that already exists, so a repeat install
      /// overwrites the same values.
      /// </summary>
      private void RegisterDataProvider(RegistryKey vsKey, string guid)
      {
         // DataProvider key path: HKLM\SOFTWARE\Microsoft\VisualStudio\14.0\DataProviders\{guid}
         using (RegistryKey dataProviders = vsKey.OpenSubKey("DataProviders", true))
         {
            // A missing DataProviders key aborts the install with InstallException.
            if (dataProviders != null)
            {
               // CodeBase points at this installer assembly, so the Melnolia.Data.DDEX types named
               // below must live in the same file.
               string path = Assembly.GetExecutingAssembly().Location;
               // Key names are the GUID wrapped in braces by ToRegistryString.
               RegistryKey dataProvider = dataProviders.CreateSubKey(MelnoliaGuids.ToRegistryString(guid));
               dataProvider.SetValue("", "Melnolia Data Provider");
               dataProvider.SetValue("CodeBase", path);
               dataProvider.SetValue("Description", ".NET Framework Data Provider for Melnolia");
               dataProvider.SetValue("DisplayName", "Melnolia Data Provider");
               dataProvider.SetValue("ShortDisplayName", "Melnolia");
               // Technology holds the braced ADO.NET technology GUID, stored as a string value.
               dataProvider.SetValue("Technology", MelnoliaGuids.ToRegistryString(MelnoliaGuids.ADO_TECHNOLOGY_GUID), RegistryValueKind.String);
               dataProvider.SetValue("InvariantName", "Melnolia.Data.MelnoliaClient", RegistryValueKind.String);
               // InvariantName matches the client namespace Melnolia.Data.MelnoliaClient that the
               // connection properties use.
               dataProvider.SetValue("PlatformVersion", "2.0", RegistryValueKind.String);

               // Supported Objects
               RegistryKey supportedObjects = dataProvider.CreateSubKey("SupportedObjects");

               // Each entry's default value names the implementing type; entries given only an
               // interface name get an empty key.
               AddSupportedObject(supportedObjects, "IVsDataConnectionSupport", "Melnolia.Data.DDEX.MelnoliaConnectionSupport");
               AddSupportedObject(supportedObjects, "IVsDataAsyncCommand");
               AddSupportedObject(supportedObjects, "IVsDataCommand");
               // One class serves both the connection properties and the UI properties interfaces.
               AddSupportedObject(supportedObjects, "IVsDataConnectionProperties", "Melnolia.Data.DDEX.MelnoliaConnectionProperties");
               AddSupportedObject(supportedObjects, "IVsDataConnectionUIProperties", "Melnolia.Data.DDEX.MelnoliaConnectionProperties");
               AddSupportedObject(supportedObjects, "IVsDataConnectionUIControl", "Melnolia.Data.DDEX.MelnoliaConnectionUIControl");
               AddSupportedObject(supportedObjects, "IVsDataObjectSelector", "Melnolia.Data.DDEX.MelnoliaObjectSelector");
               AddSupportedObject(supportedObjects, "IVsObjectIdentifierConverter", "Melnolia.Data.Internal.ADO.Net.DDEX.SDataObjectIdentifierConverter");
               AddSupportedObject(supportedObjects, "IVsObjectIdentifierResolver", "Melnolia.Data.Internal.ADO.Net.DDEX.SDataObjectIdentifierResolver");
               AddSupportedObject(supportedObjects, "IVsDataViewCommandProvider", "Melnolia.Data.Internal.ADO.Net.DDEX.SViewCommandProvider");
               
               // IVsDataSourceInformation
               RegistryKey dataSourceInformation = AddSupportedObject(supportedObjects, "IVsDataSourceInformation", "Melnolia.Data.Internal.ADO.Net.DDEX.SDataSourceInformation", null, false);
               // This key is kept open so extra values can be written before closing it.
               dataSourceInformation.SetValue("CatalogSupportedInDml", "true");
               dataSourceInformation.SetValue("SchemaSupportedInDml", "true");
               dataSourceInformation.Close();

               // The framework assembly version follows the detected version, e.g. "14.0" gives
               // Version=14.0.0.0.
               string frameworkPath = String.Format("Microsoft.VisualStudio.Data.Framework, Version={0}.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", curVersion);

               // IVsDataObjectSupport
               RegistryKey objSupport = AddSupportedObject(supportedObjects, "IVsDataObjectSupport", "Microsoft.VisualStudio.Data.Framework.DataObjectSupport", null, false);
               objSupport.SetValue("Assembly", frameworkPath);
               objSupport.SetValue("XmlResource", "Melnolia.Data.DDEX.MelnoliaDataObjectSupport.xml");
               objSupport.Close();
               
               // IVsDataViewSupport
               RegistryKey viewSupport = AddSupportedObject(supportedObjects, "IVsDataViewSupport", "Microsoft.VisualStudio.Data.Framework.DataViewSupport", null, false);
               viewSupport.SetValue("Assembly", frameworkPath);
               viewSupport.SetValue("XmlResource", "Melnolia.Data.DDEX.MelnoliaDataViewSupport.xml");
               viewSupport.Close();

               dataProviders.Close();
            }
            else
               throw KeyLookupFailure(vsKey.Name + @"\DataProviders");
         }
      }

      /// <summary>
      /// Creates the data source key with DefaultProvider set to the braced provider GUID, plus an
      /// empty SupportingProviders\{provider} subkey listing the same provider.
      /// </summary>
      private void RegisterDataSource(RegistryKey vsKey, string sourceGuid, string providerGuid)
      {
         // DataSource key path: HKLM\SOFTWARE\Microsoft\VisualStudio\14.0\DataSources\{guid}
         using (RegistryKey dataSources = vsKey.OpenSubKey("DataSources", true))
         {
            if (dataSources != null)
            {
               // Like the provider key, this is created or reopened, so repeat installs reuse it.
               RegistryKey dataSource = dataSources.CreateSubKey(MelnoliaGuids.ToRegistryString(sourceGuid));
               dataSource.SetValue("", "Melnolia Data Source");
               dataSource.SetValue("DefaultProvider", MelnoliaGuids.ToRegistryString(providerGuid));

               RegistryKey supportingProviders = dataSource.CreateSubKey("SupportingProviders");
               // By default, the Melnolia DDEX Data provider Guid
               RegistryKey dataProvider = supportingProviders.CreateSubKey(MelnoliaGuids.ToRegistryString(providerGuid));

               dataSources.Close();
            }
            else
               throw KeyLookupFailure(VisualStudioRegKeyPath + @"\DataSources");
         }
      }

      /// <summary>
      /// Creates or opens iface under supportedObjectsKey, and sets the default value to
      /// implementation and CodeBase to codeBase only when each is given. With close left true the
      /// returned key is already closed; callers passing false must close it themselves.
      /// </summary>
      private RegistryKey AddSupportedObject(RegistryKey supportedObjectsKey, string iface, string implementation = null, string codeBase = null, bool close = true)
      {
         RegistryKey key = supportedObjectsKey.CreateSubKey(iface);
         if (implementation != null)
            key.SetValue("", implementation);

         if (codeBase != null)
            key.SetValue("CodeBase", codeBase);

         if (close)
            key.Close();

         return key;
      }

      /// <summary>
      /// Base uninstall runs first, then the registry keys for the detected version are removed.
      /// </summary>
      public override void Uninstall(System.Collections.IDictionary savedState)
      {
         base.Uninstall(savedState);
         CleanupRegistry();
      }

      public override void Rollback(System.Collections.IDictionary savedState)
      {
         // If there was an install, a rollback results in an uninstall
         base.Rollback(savedState);
         CleanupRegistry();
      }

      /// <summary>
      /// Recomputes the version fields itself, so it does not depend on Install having run on this
      /// object.
      /// </summary>
      private void CleanupRegistry()
      {
         // determine what the current installation version is.
         getCurrentInstallerVersion();

         // See if the VS # version registry key is present.
         using (RegistryKey vsKey = Registry.LocalMachine.OpenSubKey(
                VisualStudioRegKeyPath + curVersion, true))
         {
            // A missing version key is logged, and cleanup ends without error.
            if (vsKey == null)
            {
               // Not installed to any VS
               Context.LogMessage("Visual Studio " + curVersion + " registry key not found.");
               return;
            }

            // Remove the DataSources registry key containing the Melnolia.Data.Connector DDEX.
            using (RegistryKey dataSourcesKey = vsKey.OpenSubKey("DataSources", true))
            {
               string vsKeyName = MelnoliaGuids.ToRegistryString(curSourceGuid);
               // Checking first avoids DeleteSubKeyTree throwing on a missing key. Key names are
               // matched ignoring case, as the registry does (Mono's registry lowercases them).
               if ((dataSourcesKey != null) &&
                   (dataSourcesKey.GetSubKeyNames().Contains(vsKeyName, StringComparer.OrdinalIgnoreCase)))
               {
                  // DeleteSubKeyTree removes the key together with every subkey under it.
                  dataSourcesKey.DeleteSubKeyTree(vsKeyName);
               }
               // The key is null when DataSources is absent, so it is only closed when it was
               // opened.
               if (dataSourcesKey != null)
                  dataSourcesKey.Close();
            }

            // Remove the DataProviders registry key containing the Melnolia.Data.Connector DDEX.
            using (RegistryKey dataProvidersKey = vsKey.OpenSubKey("DataProviders", true))
            {
               string vsKeyName = MelnoliaGuids.ToRegistryString(curProviderGuid);
               // Same existence check as for the data source key.
               if ((dataProvidersKey != null) &&
                    (dataProvidersKey.GetSubKeyNames().Contains(vsKeyName, StringComparer.OrdinalIgnoreCase)))
               {
                  dataProvidersKey.DeleteSubKeyTree(vsKeyName);
               }
               if (dataProvidersKey != null)
                  dataProvidersKey.Close();
            }

            vsKey.Close();
         }
      }

      /// <summary>
      /// Returns rather than throws, so callers write throw. The message starts with the hive name
      /// HKEY_LOCAL_MACHINE, followed by key.
      /// </summary>
      private InstallException KeyLookupFailure(string key)
      {
         return new InstallException(
             string.Format(@"Failed to find registry key {0}\{1}",
             Registry.LocalMachine.Name, key));
      }
   }
}
