/*
 * Describes the running app from its main assembly and the platform's list of loaded assemblies.
 * Name is the first dot-separated part of the assembly's simple name, so Foo.Android gives Foo.
 * AppSignature combines Name with Version and OS data read through Device.Instance, which must
 * already be set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Skeleton.Mobile.Framework.Device.Tools
{
    public abstract class AbsCurrentAppManager
    {
        protected Assembly assembly;
        private List<Assembly> allAssemblies;

        public AbsCurrentAppManager(Assembly assembly)
        {
            this.assembly = assembly;
        }
        
        public string AppSignature
        {
            get
            {
                return $"{Name} {Version} - {Device.Instance.CurrentDeviceManager.OS} {Device.Instance.CurrentDeviceManager.OSVersion}";                    
            }
        }

        public Assembly TryLoadAssembly(string name)
        {
            // Calls GetAllAssemblies afresh on every lookup instead of using the AllAssemblies
            // cache; the first exact simple-name match wins, and no match returns null.
            List<Assembly> assemblies = GetAllAssemblies();
            Assembly assemblyLoaded = null;
            foreach (Assembly assembly in assemblies)
            {
                if (assembly.GetName().Name == name)
                {
                    assemblyLoaded = assembly;
                    break;
                }
            }

            return assemblyLoaded;
        }

        protected abstract List<Assembly> GetAllAssemblies();

        public List<Assembly> AllAssemblies
        {
            get
            {
                if (allAssemblies == null)
                {
                    allAssemblies = GetAllAssemblies();
                }

                return allAssemblies;
            }
        }

        public string Name
        {
            get
            {
                return assembly.GetName().Name.Split('.')[0];
            }
        }

        public abstract string Version { get; }
    }
}
