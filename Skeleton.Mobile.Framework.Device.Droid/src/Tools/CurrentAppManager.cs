/*
 * Supplies the app's version name and the loaded assemblies to the shared base app manager on
 * Android. The package manager and package name are captured from a Context in the constructor and
 * captured again by RefreshContext. Version looks them up on every read instead of caching the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Skeleton.Mobile.Framework.Device.Droid.ContextTools;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Framework.Device.Droid.Tools
{
    class CurrentAppManager : AbsCurrentAppManager, IContextTool
    {
        PackageManager packageManager;
        string packageName;

        public CurrentAppManager(Assembly assembly, Context context) : base(assembly)
        {
            packageManager = context.PackageManager;
            packageName = context.PackageName;
        }

		public void RefreshContext(Context context)
		{
			packageManager = context.PackageManager;
			packageName = context.PackageName;
		}

		public override string Version
        {
            // Flags 0 asks for no optional package details; only the version name is read.
            get { return packageManager.GetPackageInfo(packageName, 0).VersionName; }
        }

        protected override List<Assembly> GetAllAssemblies()
        {
            List<Assembly> result = new List<Assembly>();
            // Copies the current domain's assemblies into a new list that the base class receives.
            result.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            return result;
        }
    }
}
