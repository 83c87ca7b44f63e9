/*
 * Serves as the platform-neutral access point to device services. A platform subclass implements
 * the abstract Create methods and the display, stack trace and file-manager members, and an
 * instance of it is stored through the static Instance setter. Each service property calls its
 * factory on first read and caches the result in a private field, so one object per service lives
 * as long as that Device instance. Reading Instance before it is assigned throws
 * DeviceNotInitializeException, and static helpers that touch Instance, such as FindTool, need the
 * same prior setup. SimplifyStackTrace trims raw traces to a few relevant lines for the StackTrace
 * property.
 */
using System;
using System.Reflection;
using System.Text;
using Skeleton.Mobile.Framework.Device.Data;
using Skeleton.Mobile.Framework.Device.Exceptions;
using Skeleton.Mobile.Framework.Device.Files;
using Skeleton.Mobile.Framework.Device.Localization;
using Skeleton.Mobile.Framework.Device.Location;
using Skeleton.Mobile.Framework.Device.Network;
using Skeleton.Mobile.Framework.Device.Notifications;
using Skeleton.Mobile.Framework.Device.Permissions;
using Skeleton.Mobile.Framework.Device.Picture;
using Skeleton.Mobile.Framework.Device.Security;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Framework.Device
{
    /// <summary>
    /// Subclasses supply the platform implementations; this base class only adds lazy caching, the
    /// static instance slot, and the reflection and trace helpers.
    /// </summary>
    public abstract class Device
    {
        /// <summary>
        /// Process-wide slot shared by all static members; it stays null until the setter runs, and
        /// until then Instance throws and IsDeviceInitialized is false.
        /// </summary>
        private static Device instance;

        /// <summary>
        /// Backing caches for the lazy properties below; each stays null until its property is
        /// first read.
        /// </summary>
        private AbsLocationManager locationManager;
        private AbsGeocoderManager geocoderManager;
        private IOnlineNavigationManager onlineNavigationManager;
        private AbsNetworkManager networkManager;
        private AbsSQLiteManager sqliteManager;
        private AbsAuthentication authentication;
        private ISettings settings;
        private AbsDebugLog debugLog;
        private AbsPictureManager pictureManager;
        private AbsNotificationsManager notificationsManager;
        private AbsLanguageManager languageManager;
        private AbsInAppFileManager inAppFileManager;
        private AbsCurrentDeviceManager currentDeviceManager;
        private AbsCurrentAppManager currentAppManager;
        private CoreExceptionsHandler exceptionsHandler;
        private IDialogs dialogs;
        private AbsDisplayMeasures displayMeasures;
        private AbsPermissionsManager permissionsManager;
        
        /// <summary>
        /// Unlike the service properties, this base class caches nothing per path, so each call
        /// goes straight to the platform implementation.
        /// </summary>
        public abstract AbsInternalFileManager GetInternalFileManager(string filePath);

        protected abstract string GetStackTrace();

        [Obsolete("Přesunuto do Skeleton.Mobile.Framework.Device.Tools.DisplayMeasures")]
        public abstract int DisplayWidth { get; }

        [Obsolete("Přesunuto do Skeleton.Mobile.Framework.Device.Tools.DisplayMeasures")]
        public abstract int DisplayHeight { get; }

        [Obsolete("Přesunuto do Skeleton.Mobile.Framework.Device.Tools.DisplayMeasures")]
        public abstract int DpToPx(int dp);

        [Obsolete("Přesunuto do Skeleton.Mobile.Framework.Device.Tools.DisplayMeasures")]
        public abstract int PxToDp(int px);

        public abstract RuntimePlatform RuntimePlatform { get; }

        /// <summary>
        /// Computed on each read by passing the platform trace through SimplifyStackTrace, so it is
        /// null when GetStackTrace returns null or an empty string.
        /// </summary>
        public string StackTrace => SimplifyStackTrace(GetStackTrace());

        /// <summary>
        /// The factories are called only from their matching property, once per cached value, and
        /// never during construction.
        /// </summary>
        protected abstract AbsGeocoderManager CreateGeocoderManager();
        
        protected abstract IOnlineNavigationManager CreateOnlineNavigationManager();

        protected abstract AbsNetworkManager CreateNetworkManager();

        protected abstract AbsSQLiteManager CreateSQLiteManager();

        protected abstract AbsAuthentication CreateAuthentication();

        protected abstract ISettings CreateSettings();

        protected abstract AbsDebugLog CreateDebugLog();

        protected abstract AbsPictureManager CreatePictureManager();

        protected abstract AbsNotificationsManager CreateNotificationsManager();

        protected abstract AbsLanguageManager CreateLanguageManager();

        protected abstract AbsLocationManager CreateLocationManager();

        protected abstract AbsInAppFileManager CreateInAppFileManager();

        protected abstract AbsCurrentDeviceManager CreateCurrentDeviceManager();

        protected abstract AbsCurrentAppManager CreateCurrentAppManager();

        protected abstract IDialogs CreateDialogs();

        protected abstract AbsDisplayMeasures CreateDisplayMeasures();

        protected abstract AbsPermissionsManager CreatePermissionsManager();

        /// <summary>
        /// Creates the object on first read and returns the cached one afterwards; if the factory
        /// returns null, the field stays null and the factory runs again on the next read. The
        /// other service properties follow the same pattern.
        /// </summary>
        public AbsLocationManager LocationManager
        {
            get
            {
                if (locationManager == null)
                {
                    locationManager = CreateLocationManager();
                }

                return locationManager;
            }
        }

        public AbsGeocoderManager GeocoderManager
        {
            get
            {
                if (geocoderManager == null)
                {
                    geocoderManager = CreateGeocoderManager();
                }

                return geocoderManager;
            }
        }
        
        public IOnlineNavigationManager OnlineNavigationManager
        {
            get
            {
                if (onlineNavigationManager == null)
                {
                    onlineNavigationManager = CreateOnlineNavigationManager();
                }

                return onlineNavigationManager;
            }
        }

        public AbsNetworkManager NetworkManager
        {
            get
            {
                if (networkManager == null)
                {
                    networkManager = CreateNetworkManager();
                }

                return networkManager;
            }
        }

        public AbsSQLiteManager SQLiteManager
        {
            get
            {
                if (sqliteManager == null)
                {
                    sqliteManager = CreateSQLiteManager();
                }

                return sqliteManager;
            }
        }

        public AbsAuthentication Authentication
        {
            get
            {
                if (authentication == null)
                {
                    authentication = CreateAuthentication();
                }

                return authentication;
            }
        }

        public ISettings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = CreateSettings();
                }

                return settings;
            }
        }

        public AbsDebugLog DebugLog
        {
            get
            {
                if (debugLog == null)
                {
                    debugLog = CreateDebugLog();
                }

                return debugLog;
            }
        }

        public AbsPictureManager PictureManager
        {
            get
            {
                if (pictureManager == null)
                {
                    pictureManager = CreatePictureManager();
                }

                return pictureManager;
            }
        }

        public AbsNotificationsManager NotificationsManager
        {
            get
            {
                if (notificationsManager == null)
                {
                    notificationsManager = CreateNotificationsManager();
                }

                return notificationsManager;
            }
        }

        public AbsLanguageManager LanguageManager
        {
            get
            {
                if (languageManager == null)
                {
                    languageManager = CreateLanguageManager();
                }

                return languageManager;
            }
        }

        public AbsInAppFileManager InAppFileManager
        {
            get
            {
                if (inAppFileManager == null)
                {
                    inAppFileManager = CreateInAppFileManager();
                }

                return inAppFileManager;
            }
        }

        public AbsCurrentDeviceManager CurrentDeviceManager
        {
            get
            {
                if (currentDeviceManager == null)
                {
                    currentDeviceManager = CreateCurrentDeviceManager();
                }

                return currentDeviceManager;
            }
        }

        public AbsCurrentAppManager CurrentAppManager
        {
            get
            {
                if (currentAppManager == null)
                {
                    currentAppManager = CreateCurrentAppManager();
                }

                return currentAppManager;
            }
        }

        /// <summary>
        /// Unlike the other services, this factory is virtual with a default, so a platform
        /// subclass need not override it.
        /// </summary>
        public CoreExceptionsHandler ExceptionsHandler
        {
            get
            {
                if (exceptionsHandler == null)
                {
                    exceptionsHandler = CreateExceptionsHandler();
                }

                return exceptionsHandler;
            }
        }

        public IDialogs Dialogs
        {
            get
            {
                if (dialogs == null)
                {
                    dialogs = CreateDialogs();
                }

                return dialogs;
            }
        }

        public AbsDisplayMeasures DisplayMeasures
        {
            get
            {
                if (displayMeasures == null)
                {
                    displayMeasures = CreateDisplayMeasures();
                }

                return displayMeasures;
            }
        }

        public AbsPermissionsManager PermissionsManager
        {
            get
            {
                if (permissionsManager == null)
                {
                    permissionsManager = CreatePermissionsManager();
                }

                return permissionsManager;
            }
        }

        /// <summary>
        /// Returns the base handler, whose network check walks the inner-exception chain; override
        /// it to return a subclass with extra rules.
        /// </summary>
        protected virtual CoreExceptionsHandler CreateExceptionsHandler()
        {
            return new CoreExceptionsHandler();
        }

        /// <summary>
        /// Keeps at most six lines that contain Skeleton and do not contain ErrorLog, each followed
        /// by a newline; null or empty input gives null rather than an empty string.
        /// </summary>
        public static string SimplifyStackTrace(string trace)
        {
            if (!string.IsNullOrEmpty(trace))
            {
                // Splitting on '\n' alone leaves any trailing '\r' inside the kept lines.
                string[] traces = trace.Split('\n');
                StringBuilder builder = new StringBuilder();
                // Budget of kept lines. With ten matching lines, the loop appends six and stops
                // right after the sixth, because count then reaches zero.
                int count = 6;
                foreach (string localTrace in traces)
                {
                    // Lines from other namespaces and ErrorLog lines are skipped without using up
                    // the budget.
                    if (localTrace.Contains("Skeleton") && !localTrace.Contains("ErrorLog"))
                    {
                        builder.Append(localTrace);
                        builder.Append('\n');
                        count--;
                    }

                    if (count <= 0)
                    {
                        break;
                    }
                }

                // If no line matches, this returns an empty string, not null.
                return builder.ToString();
            }

            return null;
        }
        
        /// <summary>
        /// Tries the assembly names in order and takes the first one that CurrentAppManager finds
        /// among the loaded assemblies. It then instantiates a type from that assembly that is
        /// assignable to toolType, passing parameters to the matching constructor. Device.Instance
        /// must already be set.
        /// </summary>
        public static object FindTool(Type toolType, string[] toolAssemblyName, params object[] parameters)
        {
            Assembly assembly = null;
            foreach (string app in toolAssemblyName)
            {
                assembly = Instance.CurrentAppManager.TryLoadAssembly(app);
                if (assembly != null)
                {
                    break;
                }
            }

            if (assembly != null)
            {
                TypeInfo typeTool = null;
                TypeInfo info = toolType.GetTypeInfo();
                // Scans every defined type and keeps the last one assignable to toolType, so when
                // several match, the one latest in DefinedTypes order is created.
                foreach (var type in assembly.DefinedTypes)
                {
                    if (info.IsAssignableFrom(type))
                    {
                        typeTool = type;
                    }
                }

                // Activator picks the constructor whose signature fits parameters; a null array
                // selects the parameterless constructor.
                return Activator.CreateInstance(typeTool.AsType(), parameters);
            }
            else
            {
                // Reached only when none of the names matched a loaded assembly; the message lists
                // every name that was tried.
                throw new MissingMemberException("You have to add one of " + string.Join(", ", toolAssemblyName) + " dll, because you are using function from that library");
            }
        }

        public static object FindTool(Type toolType, params string[] toolAssemblyName)
        {
            // Passes a null constructor-argument array, so the found type is created through its
            // parameterless constructor.
            return Device.FindTool(toolType, toolAssemblyName, null);
        }

        /// <summary>
        /// Lets callers check for setup without triggering the exception that Instance throws.
        /// </summary>
        public static bool IsDeviceInitialized => instance != null;

        /// <summary>
        /// Created with each Device object, so assigning a new Instance also brings a fresh
        /// container.
        /// </summary>
        public ServiceContainer ServiceContainer { get; } = new ServiceContainer();

        /// <summary>
        /// Setting replaces the shared instance outright; the old object's cached services are not
        /// carried over, so they are created anew on the new one.
        /// </summary>
        public static Device Instance
        {
            get
            {
                if (instance == null)
                {
                    throw new DeviceNotInitializeException();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
    }
}
