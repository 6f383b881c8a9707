/*
 * Turns a byte count into text with one decimal place and a unit from B up to GB.
 */
namespace Client.util
{
    class Formatter
    {
        /// <summary>
        /// 文件大小，保留一位小数，如 0.0B、1.5KB、10.0MB
        /// </summary>
        public static string sizeFormat(long size)
        {
            string[] units = { "B", "KB", "MB", "GB" };
            double value = size;
            int unit = 0;
            // The value is divided by 1024 until it is below 1024 or the unit reaches GB. For
            // example, 1536 gives 1.5 then "1.5KB", and 2 TB stays at "2048.0GB".
            while (value >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            // The "0.0" format uses the current culture's decimal separator.
            return value.ToString("0.0") + units[unit];
        }
    }
}
