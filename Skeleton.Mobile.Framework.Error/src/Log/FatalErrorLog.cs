using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Skeleton.Mobile.Framework.Device.Files;

namespace Skeleton.Mobile.Framework.Error.Log
{
    /// <summary>
    /// Keeps the exception that ended the app, so that the next start can offer to report it.
    /// Loading takes the saved error away, so it is offered only once.
    /// </summary>
    public class FatalErrorLog
    {
        private const string ErrorFile = "logs/FatalError.txt";
        private const string ExceptionFile = "logs/FatalException.xml";

        private static FatalErrorLog instance;

        /// <summary>
        /// The exception taken by the last <see cref="LoadException"/>.
        /// </summary>
        private BaseException loadedException;

        private FatalErrorLog()
        {
        }

        public static FatalErrorLog Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FatalErrorLog();
                }

                return instance;
            }
        }

        /// <summary>
        /// Saves an unhandled exception and records it in the <see cref="ErrorLog"/>.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="onlyMessage">Keep only the message of the exception, not the exception itself.</param>
        public async Task HandleException(Exception exception, bool onlyMessage)
        {
            await ErrorLog.Instance.AddRecord(ErrorTypes.Fatal, "Unhandled exception", false);
            await ErrorLog.Instance.AddExceptionRecord(true, exception);

            if (onlyMessage)
            {
                AbsInternalFileManager file = GetFile(ErrorFile);
                file.CreateDirectory();
                await file.CreateAndWriteBytes(System.Text.Encoding.UTF8.GetBytes(exception.Message ?? string.Empty));
            }
            else
            {
                AbsInternalFileManager file = GetFile(ExceptionFile);
                file.CreateDirectory();
                using (StringWriter writer = new StringWriter())
                {
                    new XmlSerializer(typeof(BaseException)).Serialize(writer, new BaseException(exception));
                    await file.CreateAndWriteBytes(System.Text.Encoding.UTF8.GetBytes(writer.ToString()));
                }
            }
        }

        /// <summary>
        /// The saved message of the last run's unhandled exception, or null.
        /// </summary>
        public string LoadError()
        {
            AbsInternalFileManager file = GetFile(ErrorFile);
            if (!file.Exists())
            {
                return null;
            }

            string error = file.ReadAllText().GetAwaiter().GetResult();
            file.Delete().GetAwaiter().GetResult();
            return error;
        }

        /// <summary>
        /// The saved unhandled exception of the last run, or null.
        /// </summary>
        public BaseException LoadException()
        {
            AbsInternalFileManager file = GetFile(ExceptionFile);
            if (!file.Exists())
            {
                return null;
            }

            string xml = file.ReadAllText().GetAwaiter().GetResult();
            file.Delete().GetAwaiter().GetResult();
            using (StringReader reader = new StringReader(xml))
            {
                this.loadedException = (BaseException)new XmlSerializer(typeof(BaseException)).Deserialize(reader);
            }

            return this.loadedException;
        }

        /// <summary>
        /// The inner exceptions of an exception, from the given depth on (1 = its direct inner exception).
        /// </summary>
        /// <param name="exception">The exception; null for the one taken by <see cref="LoadException"/>.</param>
        /// <param name="level">Depth of the first inner exception returned.</param>
        public IEnumerable<BaseException> LoadInnerException(BaseException exception, int level)
        {
            BaseException current = exception ?? this.loadedException;
            for (int i = 0; i < level && current != null; i++)
            {
                current = current.InnerException;
            }

            List<BaseException> result = new List<BaseException>();
            while (current != null)
            {
                result.Add(current);
                current = current.InnerException;
            }

            return result;
        }

        private static AbsInternalFileManager GetFile(string path)
        {
            return Device.Device.Instance.GetInternalFileManager(path);
        }
    }
}
