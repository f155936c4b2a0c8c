/*
 * Converts any object to an int or float through its string form, returning the default for null
 * or empty text.
 */
namespace DomainArchive.Utils
{
    public static class NumericExtention
    {
        public static int ToInt(this object value, int defaultValue = 0)
        {
            if (value == null)
            {
                return defaultValue;
            }
            var str = value.ToString();
            if (string.IsNullOrEmpty(str))
            {
                return defaultValue;
            }
            // int.Parse uses the current culture and throws on text that is not a whole number,
            // such as "1.5".
            return int.Parse(str);
        }

        /// <summary>
        /// The default is an int widened to float, and float.Parse uses the current culture's
        /// separators.
        /// </summary>
        public static float ToFloat(this object value, int defaultValue = 0)
        {
            if (value == null)
            {
                return defaultValue;
            }
            var str = value.ToString();
            if (string.IsNullOrEmpty(str))
            {
                return defaultValue;
            }
            return float.Parse(str);
        }
    }
}
