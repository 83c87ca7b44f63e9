namespace Skeleton.Mobile.Framework.Device.Tools
{
    /// <summary>
    /// DebugLog class used as debuging tool for developers.
    /// Even in error messages, to get more important informations
    /// </summary>
    public abstract class AbsDebugLog
    {
        /// <summary>
        /// Add custom text to logfile
        /// </summary>
        /// <param name="text"></param>
        public abstract void AddMessage(string text);

        /// <summary>
        /// Add record to logfile
        /// </summary>
        /// <param name="type"></param>
        /// <param name="data"></param>
        /// <param name="description"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public virtual string AddRecord(string type, string data, string description, string message)
        {
            // The type is always included, with a leading space. Sections follow the order Data,
            // Message, Description, not the parameter order. A section is skipped only for an
            // exact empty string, so null still prints its label. Example: ("Err", "", "d", "m")
            // gives " Err Message: m Description: d ".
            string msg = $" {type} ";
            if (data != string.Empty)
            {
                msg += $"Data: {data} ";
            }

            if (message != string.Empty)
            {
                msg += $"Message: {message} ";
            }

            if (description != string.Empty)
            {
                msg += $"Description: {description} ";
            }

            AddMessage(msg);

            return msg;
        }
    }
}
