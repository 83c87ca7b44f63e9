// The host's command line: what the Android head gets from its install (the data folder), from the
// network (the server) and from a tapped notification's intent.
using System;
using System.IO;

namespace Skeleton.Mobile.Fenrilor.Host
{
    public class HostOptions
    {
        public const string Usage = "Options: --data FOLDER  --server URL  --notification MessageType ObjectId EventType";

        public string Data { get; set; } = Path.Combine(AppContext.BaseDirectory, "data");

        public Uri Server { get; set; } = new Uri("http://127.0.0.1:5080/");

        /// <summary>
        /// The tapped notification's MessageType, ObjectId and EventType, as the intent's extras; null when
        /// the app is started without one.
        /// </summary>
        public string[] Notification { get; set; }

        public static HostOptions Parse(string[] args)
        {
            var options = new HostOptions();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data":
                        options.Data = Value(args, ref i);
                        break;
                    case "--server":
                        options.Server = new Uri(Value(args, ref i));
                        break;
                    case "--notification":
                        options.Notification = new[] { Value(args, ref i), Value(args, ref i), Value(args, ref i) };
                        break;
                    default:
                        throw new ArgumentException("Unknown option " + args[i]);
                }
            }
            return options;
        }

        private static string Value(string[] args, ref int i)
        {
            if (++i >= args.Length)
            {
                throw new ArgumentException(args[args.Length - 1] + " needs a value");
            }
            return args[i];
        }
    }
}
