/*
 * Runs an action once per value of an enum type, and holds the x64 and x86 package slots that
 * ContextData keeps per package type.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GardeLix.Model
{
    public class EnumHelper
    {
        public static void Each<T>(Action<T> action) where T: struct, IConvertible
        {
            // The generic constraint cannot require an enum, so non-enum structs are rejected at
            // run time.
            if (!typeof(T).IsEnum) throw new ArgumentException("Must use this method with Enumerated type");
            foreach (T e in Enum.GetValues(typeof(T)))
            {
                action(e);
            }
        }
    }

    public class PackagePair
    {
        public BundlePackage X64
        {
            get;
            set;
        }

        public BundlePackage X86
        {
            get;
            set;
        }

    }

}
