// Stands in for the Android current app manager: the version is the head assembly's (on a phone, the
// package's version name).
using System;
using System.Collections.Generic;
using System.Reflection;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    public class CurrentAppManager : AbsCurrentAppManager
    {
        public CurrentAppManager(Assembly assembly) : base(assembly)
        {
        }

        public override string Version => assembly.GetName().Version.ToString(3);

        protected override List<Assembly> GetAllAssemblies() => new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
    }
}
