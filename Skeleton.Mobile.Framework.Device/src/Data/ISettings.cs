using System;
using System.Globalization;

namespace Skeleton.Mobile.Framework.Device.Data
{
	/// <summary>
	/// Typed key-value settings; DateTime and decimal are layered on the string and float stores.
	/// </summary>
	public abstract class ISettings
	{
        /// <summary>
        /// Must match the pattern used by DateTimeToString, or ParseExact will fail on stored
        /// values.
        /// </summary>
        private const string DateTimeFormat = "yyyy/MM/dd/HH/mm/ss/FFF/K";

		public abstract void ClearVariable(string key);

		public abstract void SetVariable(string value, string key);
        public abstract string GetVariable(string key, string defaultValue);
        
		public abstract void SetVariable(bool value, string key);
        public abstract bool GetVariable(string key, bool defaultValue);

		public abstract void SetVariable(int value, string key);
        public abstract int GetVariable(string key, int defaultValue);
        
		public abstract void SetVariable(long value, string key);
        public abstract long GetVariable(string key, long defaultValue);

		public abstract void SetVariable(float value, string key);
        public abstract float GetVariable(string key, float defaultValue);

        public abstract void ClearSettings();

        /// <summary>
        /// Gets a variable through the typed overload that fits T.
        /// </summary>
        public T GetVariable<T>(string key, T defaultValue)
        {
            switch ((object)defaultValue)
            {
                case bool boolValue: return (T)(object)GetVariable(key, boolValue);
                case int intValue: return (T)(object)GetVariable(key, intValue);
                case long longValue: return (T)(object)GetVariable(key, longValue);
                case float floatValue: return (T)(object)GetVariable(key, floatValue);
                case decimal decimalValue: return (T)(object)GetVariable(key, decimalValue);
                case DateTime dateValue: return (T)(object)GetVariable(key, dateValue);
                default: return (T)(object)GetVariable(key, (string)(object)defaultValue);
            }
        }

        /// <summary>
        /// Sets value of variable type DateTime stored as formatted string
        /// Hint: use GetVariable(string key, DateTime defaut);
        /// </summary>
		/// <param name = "value" >Value.</param>
        /// <param name="key">Variable Key</param>
		public virtual void SetVariable(DateTime value, string key)
		{
            SetVariable(DateTimeToString(value), key);
		}

        private string DateTimeToString(DateTime value)
        {
            const string format = "{0:yyyy/MM/dd/HH/mm/ss/FFF/K}";
            // Invariant culture keeps the stored text the same on any device locale; K keeps the
            // offset or kind marker.
            return string.Format(CultureInfo.InvariantCulture, format, value);
        }

		/// <summary>
        /// Gets the value of variable of type DateTime.
        /// Hint: use SetVariable(DateTime value, string key);
        /// </summary>
        /// <returns>The variable.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public virtual DateTime GetVariable(string key, DateTime defaultValue)
		{
            try
            {
                // When the key is missing, the formatted default is parsed back, so the default
                // comes back through a string round trip.
                return DateTime.ParseExact(GetVariable(key, DateTimeToString(defaultValue)), DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            catch (Exception)
            {
                long ticks = GetVariable(key, -1L);
                // -1 marks a missing or unreadable long; any non-negative tick count is accepted.
                if (ticks > -1)
                {
                    return new DateTime(ticks, DateTimeKind.Utc);
                }
                return defaultValue;
            }
		}

        /// <summary>
        /// Sets the variable of type decimal. Value is stored as float.
        /// backOperation is method GetVariable(string key, decimal defaultValue); that transform float back to decimal.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="key">Key.</param>
        public void SetVariable(decimal value, string key)
        {
            // Stored as float, so precision is lost; for example 0.1m can read back as
            // 0.1000000015m.
            SetVariable((float)value, key);
        }

        /// <summary>
        /// Gets the variable with type decimal
        /// </summary>
        /// <returns>The variable.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public decimal GetVariable(string key, decimal defaultValue)
        {
            // The cast back to decimal throws OverflowException for values outside the decimal
            // range.
            return (decimal)GetVariable(key, (float)defaultValue);
        }
	}
}
